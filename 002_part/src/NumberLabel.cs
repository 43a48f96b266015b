/*
 * The digit textures load once into a static array shared by every instance. Init must run before
 * Draw, or the array is still null.
 */
using UnityEngine;


/// <summary>
/// draws a number with digit images
/// </summary>
[System.Serializable]
public class NumberLabel : SimpleUIObj
{
	static Texture2D[] numberImgs;

	public override void Init ()
	{
		if (numberImgs == null) {
			numberImgs = new Texture2D[10];
			for (int i = 0; i < numberImgs.Length; i++)
				numberImgs [i] = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/icon/" + i);
		}
	}
	
	public override void Start ()
	{
	}
	
	public override void Update ()
	{

	}
	
	public override int Draw ()
	{
		if (!visible) {
			return 0;
		}
		drawText ();
		return 0;
	}
	
	void drawText ()
	{
		// Each digit takes a 16 px slot offset 5 px from the rect's corner. Any other character is
		// skipped but still uses up its slot, so "1,0" leaves a gap in the middle.
		if (string.IsNullOrEmpty (txt)) {
			return;
		}
		int orderNumber;
		for (int i = 0; i < txt.Length; i++) {
			char character = txt [i];
			
			if (int.TryParse (character.ToString (),out orderNumber)) {
				int x = (int)(rect.x + i * 16 + 5);
				int y = (int)(rect.y + 5);
				
				GUI.DrawTexture (new Rect (x, y, 16, 16), numberImgs [orderNumber]);
			}
		}
	}
}
