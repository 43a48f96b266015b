/*
 * Displays one gear attribute as an icon, a localized type label and a value label, each colored
 * by whether the attribute is enabled. The three property setters only store the new value and
 * raise a dirty flag. Update then redraws at most once per frame, so several changes in one frame
 * cost a single redraw. The attribute type's hash code indexes the enabled or disabled texture and
 * color arrays, and Start saves the value label's authored color for the enabled state.
 */
using fortress.Models.Gear;
using UnityEngine;

namespace fortress.Views.Gear.Views
{
    public class GearAttributeWidget : MonoBehaviour
    {
        [SerializeField]
        protected UILabel typeLabel;

        [SerializeField]
        protected Texture[] texturesEnabled;

        [SerializeField]
        protected Texture[] texturesDisabled;

        [SerializeField]
        protected UITexture typeIcon;

        [SerializeField]
        protected UILabel valueLabel;

        [SerializeField]
        protected GearViewObject.GearAttributeType _attributeType;

        [SerializeField]
        protected string _attributeValue;

        [SerializeField]
        protected Color valueLabelDisabledColor;

        /// <summary>
        /// Not serialized; Start fills it from the value label's own color, and it is used whenever
        /// the attribute is enabled.
        /// </summary>
        protected Color valueLabelColor;

        [SerializeField]
        protected Color[] typeLabelColors;

        [SerializeField]
        protected Color[] typeLabelDisabledColors;

        [SerializeField]
        protected bool _isAttributeEnabled = true;

        public bool isAttributeEnabled
        {
            get { return _isAttributeEnabled; }
            set 
            { 
                _isAttributeEnabled = value;
                refreshView = true; 
            }
        }

        public GearViewObject.GearAttributeType attributeType
        {
            get { return _attributeType; }
            set
            {
                _attributeType = value;
                refreshView = true;
            }
        }

        public string attributeValue
        {
            get { return _attributeValue; }
            set
            {
                _attributeValue = value;
                refreshView = true;
            }
        }

        /// <summary>
        /// Starts true so the serialized type, value and enabled state are drawn on the first
        /// Update, even if no setter is ever called.
        /// </summary>
        private bool refreshView = true;

        private void RefreshView()
        {
            // The same index picks both the icon texture and the label color. If it is not below
            // an array's length, the icon keeps its previous texture and the label falls back to
            // white.
            var typeValue = attributeType.GetHashCode();
            if (typeIcon != null)
            {
                var textureList = isAttributeEnabled ? texturesEnabled : texturesDisabled;
                if (textureList != null && textureList.Length > typeValue)
                {
                    typeIcon.mainTexture = textureList[typeValue];
                }
            }
            if (typeLabel != null)
            {
                // The enum's ToString name becomes the localization key suffix for the type label.
                NGUILocalize.TrySetLocalizeSuffix(typeLabel, attributeType.ToString());
                typeLabel.color = GetColorFromList(isAttributeEnabled ? typeLabelColors : typeLabelDisabledColors, typeValue);
            }
            if (valueLabel != null)
            {
                valueLabel.text = attributeValue;
                valueLabel.color = isAttributeEnabled ? valueLabelColor : valueLabelDisabledColor;
            }
        }

        /// <summary>
        /// Returns white when the list is missing or has no entry at the index; for example, with 3
        /// colors, index 3 yields white.
        /// </summary>
        private Color GetColorFromList(Color[] colorList, int type)
        {
            if (colorList != null && colorList.Length > type) 
            {
                return colorList[type];
            }
            return Color.white;
        }

        /// <summary>
        /// Start runs before the first Update, so the label's authored color is saved before
        /// RefreshView first recolors it.
        /// </summary>
        private void Start()
        {
            valueLabelColor = valueLabel != null ? valueLabel.color : Color.white;
        }

        private void Update()
        {
            if (refreshView)
            {
                RefreshView();
                refreshView = false;
            }
        }
    }
}
