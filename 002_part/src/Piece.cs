/*
 * Piece with needed and owned counts; IsEnough holds once owned reaches needed.
 */
using System;

[Serializable]
public class Piece
{
	public long need;

	public long own;

	public int id;

	public string name;

	public string icon;

	public int price;

	public bool isGear;

	public virtual bool IsEnough
	{
		get
		{
			return own >= need;
		}
	}
}
