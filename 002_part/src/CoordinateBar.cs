using System;
using UnityEngine;

/// <summary>
/// The bar of the world map with the coordinates of the place in view: the label is the bar's
/// background, and two fields, at xFieldRect and yFieldRect inside it, hold the x and the y; the
/// player can type in them, and Go, at goRect, searches the map at them.
/// </summary>
[Serializable]
public class CoordinateBar : Label
{
	public Rect xFieldRect = new Rect(120, 20, 100, 40);

	public Rect yFieldRect = new Rect(320, 20, 100, 40);

	public Rect goRect = new Rect(480, 20, 120, 40);

	protected string xContent = string.Empty;

	protected string yContent = string.Empty;

	public override void Init()
	{
		base.Init();
		xContent = string.Empty;
		yContent = string.Empty;
	}

	public virtual void setXFieldContent(string content)
	{
		xContent = content;
	}

	public virtual void setYFieldContent(string content)
	{
		yContent = content;
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		base.Draw();
		GUI.BeginGroup(rect);
		xContent = GUI.TextField(xFieldRect, xContent);
		yContent = GUI.TextField(yFieldRect, yContent);
		if (GUI.Button(goRect, fortress.Data.getArString("Common.Go")))
			GameMain.instance().searchWorldMap(fortress.Global.INT32(xContent), fortress.Global.INT32(yContent));
		GUI.EndGroup();
		return -1;
	}
}
