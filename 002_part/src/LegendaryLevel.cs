/*
 * Draws a frame around a gear image and a vertical column of stars that shows a legendary level.
 * CreateInstance builds one from a Resources prefab only for gear ids whose tens digit is 3, and
 * it takes the level from the ones digit. SetRect sizes the frame, the stars and the star spacing
 * from the image width. Draw then lays the stars down the frame's left edge and fills the lowest
 * ones.
 */
using System;
using UnityEngine;
using fortress;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class LegendaryLevel : UIObject
{
	private int level;

	public float pointHeight;

	public Label fullStar;

	public Label emptyStar;

	public Label frame;

	public virtual int Level
	{
		get
		{
			return level;
		}
		set
		{
			level = value;
		}
	}

	public static LegendaryLevel CreateInstance(int gearId, Rect imageRect)
	{
		LegendaryLevel legendaryLevel = null;
		// For example, gearId 1234 gives 34 / 10 = 3, so it is legendary with level 1234 % 10 = 4.
		// Any other tens digit returns null.
		if (gearId % 100 / 10 == 3)
		{
			legendaryLevel = (LegendaryLevel)((GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)Resources.Load<GameObject>("Prefabs/menu/Gear/LegendaryLevel"))).GetComponent(typeof(LegendaryLevel));
			legendaryLevel.Level = gearId % 10;
			if (!RuntimeServices.EqualityOperator((object)imageRect, (object)null))
			{
				legendaryLevel.SetRect(imageRect);
			}
		}
		return legendaryLevel;
	}

	public override void SetRect(Rect imageRect)
	{
		// For an image width of 120, border is 4 and the frame is 128 by 128 at (x-4, y-4). Its
		// height uses the width too, so the frame is always square. Stars are 30 wide and spaced
		// 120/7 ≈ 17.1 apart.
		int border = (int)(imageRect.width / (float)30);
		frame.rect = new Rect(imageRect.x - (float)border, imageRect.y - (float)border, imageRect.width + (float)(2 * border), imageRect.width + (float)(2 * border));
		int starSize = (int)(imageRect.width / (float)4);
		fullStar.rect.width = starSize;
		fullStar.rect.height = starSize;
		emptyStar.rect.width = starSize;
		emptyStar.rect.height = starSize;
		pointHeight = imageRect.width / (float)7;
	}

	/// <summary>
	/// Destroys the whole prefab instance, not just this component. OnPopOver does the same through
	/// this method.
	/// </summary>
	public override void OnClear()
	{
		GameObject gameObject = base.gameObject;
		UIObject.TryDestroy((UIObject)this);
		UnityEngine.Object.Destroy((UnityEngine.Object)gameObject);
	}

	public override void OnPopOver()
	{
		OnClear();
	}

	public override int Draw()
	{
		if (!base.visible)
		{
			return 0;
		}
		frame.Draw();
		// The first star slot sits 3 units above and to the left of the frame's corner, and each
		// later slot is pointHeight lower.
		Rect nullObject_fullStar_rect = new Rect(frame.rect.x - 3f, frame.rect.y - 3f, fullStar.rect.width, fullStar.rect.height);
		for (int i = 1; i <= Constant.LEGENDARY_GEAR_MAX_STAR; i++)
		{
			// Slots are counted from the top, so the last `level` slots (the bottom ones) get full
			// stars and the ones above get empty stars.
			if (i > Constant.LEGENDARY_GEAR_MAX_STAR - level)
			{
				fullStar.rect = nullObject_fullStar_rect;
				fullStar.Draw();
			}
			else
			{
				emptyStar.rect = nullObject_fullStar_rect;
				emptyStar.Draw();
			}
			nullObject_fullStar_rect.y += pointHeight;
		}
		return 0;
	}
}
