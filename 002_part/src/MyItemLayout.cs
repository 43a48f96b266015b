using System;
using UnityEngine;

/// <summary>
/// How an ItemPic shows an item: the item's labels (elements) over standardRect. This default
/// shows the item's icon from the item icon sheet in the first label; the layouts for jewels,
/// gems, gear and skill books set their labels in setData. Only the first visibleElementsNum
/// labels are shown.
/// </summary>
[Serializable]
public class MyItemLayout
{
	public Label[] elements;
	public int id;
	public Rect standardRect;
	public int visibleElementsNum = 1;

	public virtual void init(Label[] elements, int itemId, Rect rect)
	{
		this.elements = elements;
		id = itemId;
		standardRect = rect;
		setData();
		reset();
	}

	public virtual void setData()
	{
		Label element = elements[0];
		element.useTile = true;
		element.tile.spt = TextureMgr.instance().ElseIconSpt();
		element.tile.name = MyItems.GetItemTileName(id);
		element.rect = new Rect(0, 0, standardRect.width, standardRect.height);
	}

	/// <summary>
	/// Shows the labels this layout uses and hides the others.
	/// </summary>
	public virtual void reset()
	{
		for (int i = 0; i < elements.Length; i++)
			elements[i].SetVisible(i < visibleElementsNum);
	}

	public virtual void setSize(Rect rect)
	{
		standardRect = rect;
		for (int i = 0; i < visibleElementsNum && i < elements.Length; i++)
			elements[i].rect = new Rect(0, 0, rect.width, rect.height);
	}

	public virtual void Draw()
	{
		for (int i = 0; i < visibleElementsNum && i < elements.Length; i++)
			elements[i].Draw();
	}

	public virtual void Draw(Rect des, Texture texture, Rect textureRect)
	{
		for (int i = 0; i < visibleElementsNum && i < elements.Length; i++)
			elements[i].Draw(des, texture, textureRect);
	}
}
