/*
 * Shows a gear-type icon by using the gear type's hash code as an index into a texture array.
 * Unlike GearAttributeWidget, setting gearType redraws at once, and an index past the array's end
 * leaves the previous texture in place.
 */
using UnityEngine;

namespace fortress.Views.Gear.Views
{
    public class GearTypeIconWidget : MonoBehaviour
    {
        [SerializeField]
        protected Texture[] textures;

        [SerializeField]
        protected UITexture typeIcon;

        private Constant.GearType _gearType;

        public Constant.GearType gearType
        { 
            get { return _gearType; }
            set
            {
                _gearType = value;
                RefreshView();
            }
        }

        private void RefreshView()
        {
            var typeValue = gearType.GetHashCode();
            if(typeIcon != null && textures != null && textures.Length > typeValue)
            {
                typeIcon.mainTexture = textures[typeValue];
            }
        }
    }
}
