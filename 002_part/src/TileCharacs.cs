/*
 * Turns a string into a row of per-character sprite tiles laid out left to right, bottom-aligned
 * on an 18-unit line, and draws them inside this object's rect. Init builds the tile list and its
 * parallel position array, and Draw pairs them up in order.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class TileCharacs : UIObject
{
	private UnityScript.Lang.Array tiles;

	private Rect[] PosArray;

	private string upWords;

	private string downWords;

	public TileCharacs()
	{
		upWords = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		downWords = "abcdefghijklmnopqrstuvwxyz";
	}

	public virtual void Init(string str)
	{
		// A null or empty string changes nothing and keeps the previous tiles.
		if (!(str == null) && str.Length != 0)
		{
			if (!RuntimeServices.EqualityOperator(tiles, null))
			{
				Clear();
			}
			else
			{
				tiles = new UnityScript.Lang.Array();
			}
			// Sized for every character. Skipped characters use no slot, so trailing slots stay
			// empty and count holds the number of tiles laid out.
			PosArray = new Rect[str.Length];
			int count = 0;
			for (int i = 0; i < str.Length; i++)
			{
				Tile tile = new Tile();
				Rect tileRect = default(Rect);
				// Each tile starts where the previous one ends. For "Ab", A spans x 0 to 14, so b
				// starts at 14.
				if (count > 0)
				{
					tileRect.x = PosArray[count - 1].x + PosArray[count - 1].width;
				}
				tile.spt = TextureMgr.instance().ElseIconSpt();
				float width = default(float);
				float height = default(float);
				int charCode = fortress.Global.INT32(str[i]);
				if (charCode - fortress.Global.INT32("a"[0]) >= 0 && charCode - fortress.Global.INT32("z"[0]) <= 0)
				{
					width = 11f;
					height = 13f;
					// "l" and "t" get the taller 18 height, so they reach the same top as the
					// capitals.
					if (str[i] == "l"[0] || str[i] == "t"[0])
					{
						height = 18f;
					}
					tile.name = RuntimeServices.op_Addition(RuntimeServices.op_Addition("p_", str[i]), "2");
				}
				else if (charCode - fortress.Global.INT32("0"[0]) >= 0 && charCode - fortress.Global.INT32("9"[0]) <= 0)
				{
					width = 9f;
					height = 16f;
					tile.name = RuntimeServices.op_Addition("p_", str[i]);
				}
				else if (charCode - fortress.Global.INT32("A"[0]) >= 0 && charCode - fortress.Global.INT32("Z"[0]) <= 0)
				{
					width = 14f;
					height = 18f;
					tile.name = RuntimeServices.op_Addition("P_", str[i]);
				}
				else
				{
					// Any character that is not a letter, digit or space gets no tile and no
					// position.
					if (str[i] != " "[0])
					{
						continue;
					}
					tile.name = " ";
					// The height stays 0, so the space only advances x.
					width = 10f;
				}
				tileRect.width = width;
				tileRect.height = height;
				// Bottom-aligns every tile on the 18-unit line. A lowercase tile of height 13 sits
				// at y 5, and a capital of height 18 sits at y 0.
				tileRect.y = 18f - height;
				PosArray[count++] = tileRect;
				tiles.Add(tile);
			}
		}
	}

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		GUI.BeginGroup(rect);
		int drawnCount = 0;
		IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(tiles);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			Tile tile = (Tile)((!(current is Tile)) ? RuntimeServices.Coerce(current, typeof(Tile)) : current);
			// Tiles and positions are matched by order, and drawing stops if there are more tiles
			// than position slots.
			if (drawnCount >= PosArray.Length)
			{
				return 0;
			}
			Rect[] posArray = PosArray;
			int posIndex = drawnCount++;
			Rect pos = posArray[posIndex];
			tile.Draw(pos, true);
			UnityScript.Lang.UnityRuntimeServices.Update(enumerator, tile);
		}
		GUI.EndGroup();
		return 0;
	}

	/// <summary>
	/// Empties only the tile list. PosArray is replaced on the next Init.
	/// </summary>
	public override void Clear()
	{
		if (!RuntimeServices.EqualityOperator(tiles, null) && PosArray != null)
		{
			tiles.Clear();
		}
	}
}
