/*
 * Draws a label's text, image and tooltip with its style, or a tile sprite in the label's rect
 * when useTile is set and the tile has a sprite. The font is applied to the style before drawing
 * and before measuring, so GetTxtHeight and GetWidth measure with the same font Draw uses.
 */
using UnityEngine;

[System.Serializable]
public class SimpleLabel : SimpleUIElement
{
	public Rect sourceRect;
	public UIRotation rotation;
	public Texture image;
	
	public bool useTile;
	public Tile tile;
	
	public SimpleLabel() : base()
	{
	}
	
	
	public override void Sys_Constructor()
	{
		base.Sys_Constructor();
		sourceRect = new Rect();		
	}
	
	public override void Update()
	{
	}
	
	/// <summary>
	/// Copies only rect, style, category and content; sourceRect, rotation, image and tile keep
	/// their values.
	/// </summary>
	public virtual void Copy(Label src)
	{
		rect = src.rect;
		mystyle = src.mystyle;
		category = src.category;
		content = src.content;
	}
	
	public virtual void Copy(SimpleLabel src)
	{
		rect = src.rect;
		mystyle = src.mystyle;
		category = src.category;
		content = src.content;
	}
	            
	
	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		
		FontMgr.SetStyleFont(mystyle, font);
        if (useTile && (null != tile.spt))
		{
			tile.rect = rect;
			tile.Draw(rect);
		}
		else
		{
        	GUI.Label(rect, new GUIContent(txt, image, tips), mystyle);	
		}
		return -1;		
	}
	
	public virtual void setBackground(string picPath, TextureType textureType)
	{
		mystyle.normal.background = TextureMgr.instance().LoadTexture(picPath, textureType);
	}
		
	public virtual int GetTxtHeight()
	{
		FontMgr.SetStyleFont(mystyle, font);
		return (int)mystyle.CalcHeight(new GUIContent(txt), rect.width);
	}
	
	public virtual int GetWidth()
	{
		FontMgr.SetStyleFont(mystyle, font);
		return (int)mystyle.CalcSize(new GUIContent(txt, image, tips)).x;
	}
	
}
