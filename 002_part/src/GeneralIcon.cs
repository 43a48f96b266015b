/*
 * Draws a knight portrait made of an icon label, a frame label and a star row. InitKnightData
 * works from either a Knight object or raw values. It turns the knight's name into a number to
 * choose the portrait tile. For legendary or starred knights it keeps the name modulo 1000, then
 * sets the frame style and star count. Names above newKnight take their texture by
 * newKnightCityOrder instead of the knight's own city order. The GenFrame and DrawTileByGraphics
 * setters apply a bool to the child labels. OnPopOver releases the children and then the icon
 * itself.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class GeneralIcon : UIObject
{
	public Label icon;
	public Label frame;
	public KnightStar star;
	private int totalStar = 5;

	private int newKnight =16;  // knights which id more than this id are new
	private int newKnightCityOrder;  // new knights's cityOrder

	public override void Init()
	{
		if(icon != null)
		{
			icon.useTile = true;
			icon.tile.spt = (TextureMgr.instance().GeneralSpt());
			icon.tile.SetSpriteEdge(0);
		}
	}
	
	public override int Draw()
	{
		// An invisible icon draws nothing and returns 0.
		if(!visible){
			return 0;
		}
		GUI.BeginGroup(rect);
		
		// Icon, frame and star are drawn in that order, so the frame sits over the portrait.
		if(icon != null)
			icon.Draw();
		if(frame != null)
			frame.Draw();
		if(star != null)
			star.Draw();
		
		GUI.EndGroup();
		return 0;
	}
	
	public virtual void InitKnightData(Knight knight)
	{
		if(knight != null)
		{
			string knightName = knight.Name;

			int cityOrder =GameMain.instance().getCityOrderWithCityId(knight.CityID);

			// For example, a legendary name "1017" becomes "17". That is above newKnight (16), so
			// the portrait uses newKnightCityOrder.
			if(knight.IsLegendaryHero())
			     knightName = (fortress.Global.INT32(knightName) % 1000) + "";
			
			if(fortress.Global.INT32(knightName) > newKnight)
				GenIconPath(knightName, newKnightCityOrder);
			else
				GenIconPath(knightName, cityOrder);
			
			GenFrame = knight.IsLegendaryHero();
			// Degree is shown as that many stars out of totalStar (5). A degree of 0 hides the
			// star row.
			if(knight.Degree != 0)
			{
				star.SetVisible(true);
				star.InitData(knight.Degree, totalStar);
			}
			else
			{
				star.SetVisible(false);
			}
		}
	}
	
	public virtual void InitKnightData(string knightName, int cityOrder, int race, int degree)
	{
		if(degree > 0)
		{
			knightName = string.Empty + (fortress.Global.INT32(knightName) % 1000);
			star.SetVisible(true);
			star.InitData(degree, totalStar);
		}
		else
			star.SetVisible(false);
		
		GenFrame = degree>0;
		
		if(fortress.Global.INT32(knightName) > newKnight)
			icon.tile.name = TextureConfig.instance().InitTileName(GeneralHelper.getGeneralTextureName(knightName, newKnightCityOrder), race);
		else
			icon.tile.name = TextureConfig.instance().InitTileName(GeneralHelper.getGeneralTextureName(knightName, cityOrder), race);
	}
	
	public virtual void GenIconPath(string KnightName, int cityOrder)
	{
		string imgName = GeneralHelper.getGeneralTextureName(KnightName, cityOrder);
		if(icon != null)
			icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting(imgName, TextureType.GENERAL);
	}
	
	public virtual object DrawTileByGraphics
	{
		set
		{
			// value must be a bool, since the cast throws otherwise.
			if(icon != null)
				icon.drawTileByGraphics = (bool)value;
			if(frame != null)
				frame.drawTileByGraphics = (bool)value;
			if(star != null)
				star.drawTileByGraphics = (bool)value;
		}
	}
	
	public virtual object GenFrame
	{
		set
		{
			// With a frame present, icon must also be non-null. The golden frame insets the icon
			// by 5 on each side: a 100x100 frame at (0,0) gives a 90x90 icon at (5,5).
			if(frame != null)
				if((bool)value)
				{
					frame.Background = TextureConfig.instance().LoadTextureByKey("frame_golden_square", TextureType.DECORATION);
					
					icon.rect.x = frame.rect.x + 5;
					icon.rect.y = frame.rect.y + 5;
					icon.rect.width = frame.rect.width - 10;
					icon.rect.height = frame.rect.height - 10;
				}
				else
				{
					frame.Background = TextureConfig.instance().LoadTextureByKey("frame_knight", TextureType.DECORATION);
					
					icon.rect.x = frame.rect.x;
					icon.rect.y = frame.rect.y;
					icon.rect.width = frame.rect.width;
					icon.rect.height = frame.rect.height;
				}
		}
	}
	
	public override void OnPopOver()
	{
		if(star != null)
			star.OnPopOver();
		if(frame != null)
			frame.OnPopOver();
		if(icon != null)
			icon.OnPopOver();
		// Children are released before TryDestroy removes this icon.
		TryDestroy(this);
	}
}
