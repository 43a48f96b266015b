using System;
using UnityEngine;

/// <summary>
/// Text or a picture: draws txt (with image and tips) in mystyle, or, with useTile, the tile of a
/// sprite sheet; honours visible, alpha (alphaEnable) and a material (Mat) for grey or tinted
/// tiles.
/// </summary>
[Serializable]
public class Label : SimpleUIObj
{
	public Texture image;
	public string tips = string.Empty;
	public bool useTile;
	public Tile tile = new Tile();
	// Tiles are drawn with Graphics (UV coordinates) instead of a GUI group when set.
	public bool drawTileByGraphics;
	// Tiles and textures drawn with this material when set (grey, tinted).
	public Material Mat;
	public Texture2D texture;
	public int maxChar;
	public FontColor normalTxtColor = FontColor.Description_Light;

	// The colours and layer names of a colourable (jewel) icon; drawn when m_bLabelWithColor.
	public bool m_bLabelWithColor;
	protected ColorStruct changedColor = new ColorStruct();
	protected Rect m_showRect;

	public virtual Texture2D Background
	{
		get
		{
			return mystyle.normal.background;
		}
		set
		{
			mystyle.normal.background = value;
		}
	}

	public virtual SELSARENSprite Sprite
	{
		get
		{
			return tile.spt;
		}
		set
		{
			tile.spt = value;
		}
	}

	public virtual string TileName
	{
		get
		{
			return tile.name;
		}
		set
		{
			tile.name = value;
		}
	}

	public override Rect Region
	{
		get
		{
			return rect;
		}
		set
		{
			rect = value;
		}
	}

	public virtual int Left
	{
		get
		{
			return (int)rect.x;
		}
		set
		{
			rect.x = value;
		}
	}

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		prot_calcScreenRect();
		Color old = BeginAlpha();
		FontMgr.SetStyleFont(mystyle, font);
		if (useTile && tile.spt != null)
		{
			tile.rect = rect;
			if (m_bLabelWithColor)
			{
				DrawColorable();
			}
			else if (Mat != null)
			{
				tile.Draw(rect, Mat, GUI.color);
			}
			else
			{
				tile.Draw(rect, drawTileByGraphics);
			}
		}
		else if (texture != null && IsPaint())
		{
			if (Mat != null)
			{
				Graphics.DrawTexture(rect, texture, Mat);
			}
			else
			{
				GUI.DrawTexture(rect, texture);
			}
		}
		else
		{
			GUI.Label(rect, new GUIContent(GetShowTxt(), image, tips), mystyle);
		}
		GUI.color = old;
		return -1;
	}

	// The back, middle and front layers of a colourable icon, each in its colour.
	protected virtual void DrawColorable()
	{
		string[] names = new string[] { changedColor.backTexName, changedColor.middleTexName, changedColor.frontTexName };
		Color[] colors = new Color[] { changedColor.backColor, changedColor.middleColor, changedColor.frontColor };
		Color old = GUI.color;
		for (int i = 0; i < names.Length; i++)
		{
			if (string.IsNullOrEmpty(names[i]))
			{
				continue;
			}
			tile.JewelName = names[i];
			GUI.color = colors[i];
			tile.DrawJewel(m_showRect, Mat, colors[i], false);
		}
		GUI.color = old;
	}

	public virtual void SetColorableLabel(ColorStruct color)
	{
		m_bLabelWithColor = true;
		changedColor = color;
		if (color.spt != null)
		{
			tile.spt = color.spt;
		}
		float scale = color.texScale > 0 ? color.texScale : 1f;
		m_showRect = new Rect(rect.x + rect.width * (1 - scale) / 2, rect.y + rect.height * (1 - scale) / 2, rect.width * scale, rect.height * scale);
	}

	/// <summary>
	/// Draws the textureRect part (pixels) of texture over des.
	/// </summary>
	public virtual void DrawTex(Rect des, Texture2D texture, Rect textureRect)
	{
		if (!visible)
		{
			return;
		}
		DrawTexturePart(des, texture, textureRect);
	}

	/// <summary>
	/// Draws texture over des through the material tinted with color (grey or coloured
	/// pictures); without a material, tinted through GUI.color.
	/// </summary>
	public virtual void DrawTex(Rect des, Texture2D texture, Material mat, Color color)
	{
		if (!visible || texture == null || !IsPaint())
		{
			return;
		}
		if (mat != null)
		{
			mat.SetColor("_Color", color);
			Graphics.DrawTexture(des, texture, mat);
		}
		else
		{
			Color old = GUI.color;
			GUI.color = color;
			GUI.DrawTexture(des, texture);
			GUI.color = old;
		}
	}

	public virtual void SetTextColor(Color color)
	{
		mystyle.normal.textColor = color;
	}

	public virtual void SetNormalTxtColor()
	{
		mystyle.normal.textColor = FontMgr.GetColorByType(normalTxtColor);
	}

	public virtual void setBackground(string picPath, TextureType textureType)
	{
		mystyle.normal.background = TextureMgr.instance().LoadTexture(picPath, textureType);
	}

	public virtual void setBackground(string picName, string path)
	{
		mystyle.normal.background = TextureMgr.instance().LoadTexture(picName, path);
	}

	// The rect takes the size of its tile in the sprite sheet.
	public virtual void SetRectWHFromTile()
	{
		if (tile.spt == null)
		{
			return;
		}
		Rect r = tile.spt.GetTileRect(tile.name);
		rect.width = r.width;
		rect.height = r.height;
	}

	// The height fits the text at the current width, plus the margin.
	public virtual void AutoHeight(int margin)
	{
		rect.height = GetTxtHeight() + margin;
	}

	// The width fits the text on one line, plus the margin.
	public virtual void AutoWidth(int margin)
	{
		rect.width = GetWidth() + margin;
	}

	public override int GetWidth()
	{
		FontMgr.SetStyleFont(mystyle, font);
		return (int)mystyle.CalcSize(new GUIContent(txt, image, tips)).x;
	}

	// The width of other text in the label's style.
	public virtual int GetWidth(string text)
	{
		FontMgr.SetStyleFont(mystyle, font);
		return (int)mystyle.CalcSize(new GUIContent(text)).x;
	}

	/// <summary>
	/// Takes the look and place of src: rect, style, font, text, picture and tile.
	/// </summary>
	public virtual void Copy(Label src)
	{
		rect = src.rect;
		mystyle = src.mystyle;
		font = src.font;
		txt = src.txt;
		category = src.category;
		content = src.content;
		image = src.image;
		tips = src.tips;
		useTile = src.useTile;
		if (!string.IsNullOrEmpty(src.tile.name))
		{
			tile.name = src.tile.name;
		}
		tile.spt = src.tile.spt;
		tile.rect = src.tile.rect;
		drawTileByGraphics = src.drawTileByGraphics;
		visible = src.visible;
	}
}
