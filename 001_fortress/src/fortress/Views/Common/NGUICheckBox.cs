using System;
using UnityEngine;

namespace fortress.Views.Common
{
	/// <summary>
	/// It's n checkbox with texture.
	/// <para>Used NGUICheckBox must add the other component named UITexture and it's two textures.</para>
	/// </summary>
	[RequireComponent(typeof(UITexture))]
	public class NGUICheckBox : MonoBehaviour
	{
		#region Fields

		/// <summary>
		/// NGUI ui texture component.
		/// </summary>
		[SerializeField]
		private UITexture uiTexture;

		/// <summary>
		/// Texture when not checked.
		/// </summary>
		[SerializeField]
		private Texture unCheckedTex;

		/// <summary>
		/// Texture When checked.
		/// </summary>
		[SerializeField]
		private Texture checkedTex;

		[SerializeField]
		private bool pixelSnap;

		private bool mIsChecked = false;

		private Action<bool> onClick;

		#endregion
		
		#region Properties & methods
		
		/// <summary>
		/// Sets the starting image and stores the callback. No callback runs here; only a click
		/// invokes it.
		/// </summary>
		public void Init(bool isChecked, Action<bool> onClickAction)
		{	
			SetState (isChecked);
			onClick = onClickAction;
		}

		private void SetTexture(Texture tex)
		{
			// The texture is replaced only when it differs, so MakePixelPerfect is not re-run on
			// every click that leaves the image unchanged. With pixelSnap set, the widget is
			// resized to the new texture's pixel size.
			if(uiTexture != null && tex != null && uiTexture.mainTexture != tex)
			{
				uiTexture.mainTexture = tex;
				if (pixelSnap) uiTexture.MakePixelPerfect();
			}
		}

		private void SetState(bool isChecked)
		{
			mIsChecked = isChecked;
			if(uiTexture != null)
			{
				if(mIsChecked)
				{
					SetTexture(checkedTex);
				}
				else
				{
					SetTexture(unCheckedTex);
				}
			}

		}

		void OnClick()
		{
			SetState(!mIsChecked);

			if(onClick != null)
			{
				onClick(!mIsChecked);
			}
		}
		#endregion
	}
}
