/*
 * Stores a tile's sprite name, jewel name, rectangle and optional edge override, and draws them
 * through a sprite. Setting the name looks up the sprite from the texture manager. Each draw call
 * returns early when no sprite is set or the sprite reports none. Otherwise it swaps in the
 * override edge around the draw and afterwards restores the sprite's own edge.
 */
using System;
using UnityEngine;

[Serializable]
public class Tile
{
	public void SetSpriteEdge(int edge)
	{
		this.sptedge = edge;
	}

	public string JewelName
	{
		get
		{
			return this._jewelName;
		}
		set
		{
			this._jewelName = value;
		}
	}

	public string name
	{
		get
		{
			return this._name;
		}
		set
		{
			this._name = value;
			// The lookup runs on every assignment, so the sprite follows the latest name;
			// assigning spt directly afterwards replaces it.
			this.spt = fortress.TextureMgrCS.instance().FetchSpriteByImageName(this.name);
		}
	}

	public Rect rect
	{
		get
		{
			return this._rect;
		}
		set
		{
			this._rect = value;
		}
	}

	public SELSARENSprite spt
	{
		get
		{
			return this._spt;
		}
		set
		{
			this._spt = value;
		}
	}

	public void Draw()
	{
		if (this.spt == null || this._spt.IsNone())
		{
			return;
		}
		this.SetDrawSpriteEdge();
		this._spt.Draw(this._name, this._rect);
		this.RestoreSpriteEdge();
	}

	public void DrawJewel(Rect position)
	{
		if (this.spt == null || this._spt.IsNone())
		{
			return;
		}
		this.SetDrawSpriteEdge();
		this._spt.Draw(this._jewelName, position, false);
		this.RestoreSpriteEdge();
	}

	public void Draw(bool useGraphics)
	{
		if (this.spt == null || this._spt.IsNone())
		{
			return;
		}
		this.SetDrawSpriteEdge();
		this._spt.Draw(this._name, this._rect, useGraphics);
		this.RestoreSpriteEdge();
	}

	public void Draw(Rect position)
	{
		if (this.spt == null || this._spt.IsNone())
		{
			return;
		}
		this.SetDrawSpriteEdge();
		this._spt.Draw(this._name, position);
		this.RestoreSpriteEdge();
	}

	public void Draw(Rect position, bool useGraphics)
	{
		if (this.spt == null || this._spt.IsNone())
		{
			return;
		}
		this.SetDrawSpriteEdge();
		this._spt.Draw(this._name, position, useGraphics);
		this.RestoreSpriteEdge();
	}

	public void DrawJewel(Rect des, Material mat, Color _color, bool useGraphics)
	{
		// The tint is applied before the sprite check, so the material changes even when nothing
		// is drawn.
		if (mat != null)
		{
			mat.SetColor("_Color", _color);
		}
		if (this.spt == null || this._spt.IsNone())
		{
			return;
		}
		this.SetDrawSpriteEdge();
		this._spt.Draw(this._jewelName, des, useGraphics, mat);
		this.RestoreSpriteEdge();
	}

	public void Draw(Rect des, Material mat, Color _color)
	{
		Vector4 vector = _color;
		// Components above 1.2 are taken as 0–255 values and scaled to 0–1, e.g. r=255 becomes
		// 1.0; alpha is kept as given.
		if (_color.r > 1.2f || _color.g > 1.2f || _color.b > 1.2f)
		{
			vector = new Vector4(_color.r / 255f, _color.g / 255f, _color.b / 255f, _color.a);
		}
		mat.SetColor("_Color", vector);
		if (this.spt == null || this._spt.IsNone())
		{
			return;
		}
		this.SetDrawSpriteEdge();
		this._spt.Draw(this._name, des, true, mat);
		this.RestoreSpriteEdge();
	}

	private void RestoreSpriteEdge()
	{
		// Relies on SetDrawSpriteEdge having saved the old edge during the same draw.
		this._spt.edge = this._oldsptedge;
	}

	private void SetDrawSpriteEdge()
	{
		this._oldsptedge = this._spt.edge;
		// A negative value, including the default -1, leaves the sprite's own edge unchanged.
		if (this.sptedge >= 0)
		{
			this._spt.edge = this.sptedge;
		}
	}

	[SerializeField]
	protected string _name;

	[SerializeField]
	protected string _jewelName;

	[SerializeField]
	protected SELSARENSprite _spt;

	[SerializeField]
	[HideInInspector]
	protected Rect _rect;

	/// <summary>
	/// Holds the sprite's edge between SetDrawSpriteEdge and RestoreSpriteEdge; it is not
	/// serialized.
	/// </summary>
	protected int _oldsptedge;

	[SerializeField]
	protected int sptedge = -1;
}
