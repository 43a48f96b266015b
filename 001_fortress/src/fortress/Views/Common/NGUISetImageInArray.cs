/*
 * Shows one image chosen by index, either a texture from textureArray or a sprite name from
 * spriteArray.
 */
using UnityEngine;

namespace fortress.Views.Common
{
	public class NGUISetImageInArray : MonoBehaviour {
		[SerializeField]
		private UITexture texture;
		[SerializeField]
		private Texture[] textureArray;
		[SerializeField]
		private UISprite sprite;
		[SerializeField]
		private string[] spriteArray;

		private int _index;

		public int index {
			get {
				return _index;
			}
			set {
				// Negative or out-of-range values are ignored and leave _index unchanged. The
				// texture path is tried first, and the sprite path only when the texture path does
				// not apply. Example: 2 with a three-element textureArray shows textureArray[2].
				if (value >=0) {
					if (texture != null && textureArray != null && value < textureArray.Length) {
						_index = value;
						texture.mainTexture = textureArray[value];
					} else if (sprite != null && spriteArray != null && value < spriteArray.Length) {
						_index = value;
						sprite.spriteName = spriteArray[value];
					}
				}
			}
		}
	}
}
