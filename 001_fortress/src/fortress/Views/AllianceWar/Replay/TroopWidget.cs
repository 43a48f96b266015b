/*
 * Shows one troop in the replay. On InitWithData it picks the attack or defend frame by side,
 * writes the general's name cut to a length limit, and clones a general icon. When a mesh is set,
 * it also maps the same icon sprite onto that mesh's second material. Each frame it pushes a
 * changed widgetColor to the icon and both frames, so edits to that color take effect on the next
 * Update.
 */
namespace fortress.Views.AllianceWar.Replay {
    using UnityEngine;
    using Models.AllianceWar.BattleReplay;
    using fortress.Views.Common;
    using fortress.Views.CommonVO;
    using fortress.Views.GameCommonWidgets;

    public class TroopWidget : EntityWidget {

        [SerializeField]
        private UIWidget attackWidget;
        [SerializeField]
        private UIWidget defendWidget;

        [SerializeField]
        private UILabel attackNameLabel;
        [SerializeField]
        private UILabel defendNameLabel;

        [SerializeField]
        private NGUIAutoClonePrefab iconParent;
        [SerializeField]
        private GameObject meshObject;

        [SerializeField]
        private int nameLength;

        [SerializeField]
        private Color widgetColor = Color.white;
        private Color cachedWidgetColor = Color.white;

        private UISprite generalIcon;

        public override void InitWithData (EntityInfoData data) {
            base.InitWithData (data);
            InitGeneral (data);
            NGUITools.SetActive (attackWidget.gameObject, data.attack);
            NGUITools.SetActive (defendWidget.gameObject, !data.attack);
            var nameLabel = data.attack ? attackNameLabel : defendNameLabel;
            if (nameLabel != null) {
                var str = Global.TrimStringByAsciiLength (data.name, nameLength);
                // When the trim shortened the name, its last kept character is replaced by "...",
                // so a trimmed "Knigh" becomes "Knig...". An empty trim result is left empty.
                if (data.name.Length > str.Length && str.Length > 0) {
                    str = str.Substring (0, str.Length - 1) + "...";
                }
                nameLabel.text = str;
            }
        }

        public void ResetLocalPosition () {
            transform.localPosition = Vector3.zero;
        }

        protected override void Update () {
            base.Update ();

            // The cache starts white like the default, so nothing is pushed until widgetColor
            // changes.
            if (widgetColor != cachedWidgetColor) {
                UpdateWidgetColor (widgetColor);
                cachedWidgetColor = widgetColor;
            }
        }

        private void UpdateWidgetColor (Color color) {
            // generalIcon stays null until InitGeneral finds a GeneralIconWidget, so color changes
            // before that reach only the two frames.
            if (generalIcon != null) {
                generalIcon.color = color;
            }
            if (attackWidget != null) {
                attackWidget.color = color;
            }
            if (defendWidget != null) {
                defendWidget.color = color;
            }
        }

        private void InitGeneral (EntityInfoData data) {
            var gvo = new GeneralIconViewObject ();
            gvo.cityId = data.cityOrder;
            gvo.level = data.level;
            gvo.generalId = data.protoId;
            gvo.starLevel = data.starLevel;
            gvo.race = data.race;

            if (iconParent != null) {
                // The icon prefab is cloned here, before its GeneralIconWidget is looked up on
                // clonedObject.
                iconParent.Init ();
                var widget = iconParent.clonedObject.GetComponent<GeneralIconWidget> ();
                if (widget != null) {
                    widget.Init (gvo);

                    generalIcon = widget.GetIconSprite ();
                }
            }

            if (meshObject != null) {
                UpdateMeshIcon (gvo);
            }
        }

        private void UpdateMeshIcon (GeneralIconViewObject gvo) {
            try {
                var name = GeneralIconWidget.GetIconName (gvo);
                var iconMgr = SingletonMonoBehaviour<IconSpriteManager>.Instance;
                var atlas = iconMgr.GetAtlas (TextureType.ICON_GENERAL);
                var texture = atlas.texture;
                var spriteData = atlas.GetSprite (name);
                // The sprite's pixel rectangle in the atlas is turned into 0..1 texture
                // coordinates. These are then used as scale and offset so that material index 1
                // shows just that sprite out of the whole atlas texture.
                var uvRect = new Rect (spriteData.x, spriteData.y, spriteData.width, spriteData.height);
                uvRect = NGUIMath.ConvertToTexCoords (uvRect, texture.width, texture.height);

                var material = meshObject.renderer.materials [1];
                material.mainTexture = texture;
                material.mainTextureScale = new Vector2 (uvRect.width, uvRect.height);
                material.mainTextureOffset = new Vector2 (uvRect.x, uvRect.y);
            } catch (System.Exception ex) {
                Debug.LogWarning (ex.ToString ());
            }
        }
    }
}
