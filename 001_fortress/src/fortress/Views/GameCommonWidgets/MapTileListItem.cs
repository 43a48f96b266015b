/*
 * Scroll list row for a map tile. When its data is set it shows a tile texture and a line with
 * name, level and coordinates. Clicking it passes the tile's data to onClicked.
 */
using fortress.Views.Common;
using fortress.Views.CommonVO;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class MapTileListItem : NGUIScrollViewItem
    {
        [SerializeField]
        private UITexture typeIcon;
        [SerializeField]
        private UILabel description;
        private static readonly string TILE_NAME = "w_{0}_{1}_1";
        private static readonly string ASSET_BUNDLE_NAME = "WorldMap.unity3d";
        private static readonly string TILE_DESC = "{0} Lv.{1}  ({2},{3})";

        public System.Action<MapTileViewObject> onClicked { get; set; }

        protected override void OnDataChanged()
        {
            MapTileViewObject vo = itemData as MapTileViewObject;
            if (vo != null)
            {
                if (typeIcon != null)
                {
                    typeIcon.mainTexture = getTexture(vo.tileType, vo.level);
                }
                if (description != null)
                {
                    description.text = getDescription(vo);
                }
            }
        }

        private static Texture getTexture(int type, int level)
        {
            // Levels 1 to 3 use variant 1, levels 4 to 6 variant 2, and level 7 and up variant 3;
            // e.g. type 2 at level 5 loads w_2_2_1.
            int typeIndex = (level - 1) / 3 + 1;
            typeIndex = typeIndex > 3 ? 3 : typeIndex;
            string tileName = string.Format(TILE_NAME, type, typeIndex);
            GameObject obj = ModelLoaderMgr.Instance().LoadModel(tileName, ASSET_BUNDLE_NAME);
            // A missing model or renderer raises an exception here, which becomes a null texture.
            try
            {
                return obj.renderer.material.mainTexture;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private static string getDescription(MapTileViewObject vo)
        {
            return string.Format(TILE_DESC, vo.tileTypeName, vo.level, vo.coordX, vo.coordY);
        }

        public override int CompareTo(NGUIScrollViewItem other)
        {
            // All rows compare equal, so sorting puts them in no particular order.
            return 0;
        }

        public void OnClick()
        {
            if (onClicked != null)
            {
                onClicked(itemData as MapTileViewObject);
            }
        }
    }
}
