/*
 * Fills the object's height by stacking one paper-bottom texture vertically. Init loads the
 * texture, then calls rectReseted to work out how many tiles are needed. Draw paints that many
 * tiles from bgStartY downward. Call rectReseted again whenever rect.height changes, or the tile
 * count goes stale.
 */
using UnityEngine;

using UnityScript.Lang;
using Boo.Lang;

[System.Serializable]
public class BottomPaper : UIObject {
		public Tile bgMiddleBodyPic;
		public int bgStartY = 0;
		
		protected int repeatTimes;
		protected int i;
		
		public BottomPaper () {
		}
		
		public override void  Init () {
			bgStartY = 0;
			Texture2D itemBgMiddleBodyTexture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
			bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(itemBgMiddleBodyTexture, null);
			bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
			bgMiddleBodyPic.name = "ui_paper_bottom";
			
			rectReseted();

		}
		
		public virtual void  rectReseted () {
			// Rounds the tile count up with float math and truncation. For tile height 100, a
			// height of 250 gives 2.49+1, which is 3 tiles, and a height of 200 gives 1.99+1,
			// which is 2.
			repeatTimes = (int)(((rect.height - 1) / (bgMiddleBodyPic.rect.height)) + 1);
		}

		/// <summary>
	/// Execute this instance.绘制对象
	/// </summary>
		public override int Draw () {
			GUI.BeginGroup(rect);
			DrawMiddleBg((int)rect.width);
			GUI.EndGroup();
			
			return 0;
		}
		
		protected virtual void  DrawMiddleBg (int width) {
			// Draws every tile except the last at full tile height; the loop reuses the field i as
			// its counter.
			for(i = 0;i < (repeatTimes-1);i++){ //绘制中间
				bgMiddleBodyPic.rect = new Rect((0),bgStartY + (i * bgMiddleBodyPic.rect.height),width,bgMiddleBodyPic.rect.height);
				bgMiddleBodyPic.Draw(new Rect((0),bgStartY + (i * bgMiddleBodyPic.rect.height),width,bgMiddleBodyPic.rect.height), true); 
			}
			// The final tile is drawn one pixel higher and with the flag false, unlike the loop's
			// tiles.
			bgMiddleBodyPic.Draw(new Rect((0),bgStartY + (((repeatTimes - 1)) * (bgMiddleBodyPic.rect.height)) - 1,width,bgMiddleBodyPic.rect.height),false);  
		}
}
