/*
 * Draws a vertical column of images for a knight's rating, with empty spot images on top and
 * filled star images below them.
 */
using UnityEngine;


[System.Serializable]
public class KnightStar : SimpleUIObj
{
	public Texture starImage;
	public Texture spotImage;
	public UIRotation rotation;
		
	public bool useTile = false;
		
	public bool drawTileByGraphics = false;
		
	public Tile tile;
	
	public int starWidth, starHeight;
	/// <summary>
	/// Subtracted from each row step so that neighbouring images can overlap vertically.
	/// </summary>
	public int extraHeight = 0;
	public int starX = 0;
	public int starY = 0;
	
	public override void Start ()
	{
	}
		
	public override void Update ()
	{
	}
	
	int m_star, m_spot;
	
	/// <summary>
	/// Set-only; the value must be a boxed int, because the cast fails for any other type.
	/// </summary>
	public virtual object Star {
		set {
			m_star = (int)value;
		}
	}
	
	public virtual object Spot {
		set {
			m_spot = (int)value;
		}
	}
	
	/// <summary>
	/// Example: InitData(2, 5) gives 2 stars and 3 spots.
	/// </summary>
	public virtual void InitData(int star, int total){
		this.Star = star;
		this.Spot = total - star;
	}
	
	public override int Draw ()
	{
		if (!visible || !IsPaint ()) {
			return 0;
		}
		Rect position = new Rect ();
		for (int i = 0; i < m_spot; i++) {
			// Rows are spaced by starHeight minus extraHeight; stars continue after the last spot,
			// so in the 2-of-5 case the first star is drawn in row 3.
			position = new Rect (rect.x + starX, rect.y + starY + i * (starHeight - extraHeight), starWidth, starHeight);
			GUI.Label (position, spotImage);
		}
		for (int i = 0; i < m_star; i++) {
			position = new Rect (rect.x + starX, rect.y + starY + (i + m_spot) * (starHeight - extraHeight), starWidth, starHeight);
			GUI.Label (position, starImage);
		}
		// Returns -1 after drawing and 0 when hidden.
		return -1;
	}
}
