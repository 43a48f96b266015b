/*
 * Draws the label's text, image and tooltip, or its tile sprite, in translucent black, then
 * restores the previous GUI color.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ShadowLabel:Label
{
	public override int Draw()
	{
		if (! visible) {
			return 0;
		}

		if (! IsPaint())
		{
			return 0;
		}
		
		prot_calcScreenRect();
		
		Color oldColor = GUI.color;
		
		GUI.color = new Color(0,0,0 , 0.54f);
		
		if (useTile && tile.spt!=null){
			tile.rect = rect;
			tile.Draw(rect , drawTileByGraphics);
		}else{
			GUI.Label(rect , new GUIContent(txt , image , tips) , mystyle);
		}

		GUI.color = oldColor;
				
		// Returns -1 after drawing, and 0 when hidden or not painting.
		return -1;
	}
}
