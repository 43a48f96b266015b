/*
 * Shows the icon texture for a gear type. Setting gearType picks textures[index], where index is
 * the enum's underlying integer value.
 */
using UnityEngine;
using fortress.MeshMaterialExt;

namespace fortress.Views.Jewel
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
			set
			{
				_gearType = value;
				RefreshView();
			}
			get
			{
				return _gearType;
			}
		}
		
		private void RefreshView()
		{
			// For an enum, GetHashCode returns its underlying value, so the textures must be
			// ordered like the GearType values.
			int index = gearType.GetHashCode();
			if(typeIcon != null && textures != null && textures.Length > index)
			{
				typeIcon.mainTexture = textures[index];
			}
		}
	}
}
