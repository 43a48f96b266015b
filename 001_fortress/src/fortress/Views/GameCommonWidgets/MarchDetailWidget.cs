/*
 * Fills a march detail panel. It clones the general icon prefab and draws the general on it, then
 * writes the general's name, the player, the target coordinates, the status, the type and the tile
 * type into labels as suffixes.
 */
using fortress.Views.Common;
using fortress.Views.CommonVO;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class MarchDetailWidget : MonoBehaviour
    {
        [SerializeField]
        private UILabel heroName;
        [SerializeField]
        private UILabel playerName;
        [SerializeField]
        private UILabel fromLocation;
        [SerializeField]
        private UILabel status;
        [SerializeField]
        private UILabel type;
        [SerializeField]
        private UILabel tileType;
        [SerializeField]
        private NGUIAutoClonePrefab iconParent;

        public void Init(MarchViewObject vo)
        {
            if (vo != null)
            {
                if (iconParent != null)
                {
                    // The prefab is cloned before clonedObject is read, so it exists for the check
                    // below.
                    iconParent.Init();
                    if (iconParent.clonedObject != null)
                    {
                        GeneralIconWidget iconScript = iconParent.clonedObject.GetComponent<GeneralIconWidget>();
                        // Unity's bool conversion is false for a missing or destroyed component,
                        // so in that case the general is simply not drawn.
                        if ((bool)iconScript)
                        {
                            iconScript.Init(vo.generalInfo);
                        }
                    }
                }

                NGUILocalize.TrySetContentSuffix(heroName, vo.generalInfo.name);
                NGUILocalize.TrySetContentSuffix(playerName, vo.playerName);
                // The target tile's coordinates appear as x,y, e.g. 12,34.
                NGUILocalize.TrySetContentSuffix(fromLocation, vo.targetTile.coordX + "," + vo.targetTile.coordY);
                NGUILocalize.TrySetContentSuffix(status, vo.statusString);
                NGUILocalize.TrySetContentSuffix(type, vo.typeString);
                NGUILocalize.TrySetContentSuffix(tileType, vo.targetTile.tileTypeName);
            }
        }
    }
}
