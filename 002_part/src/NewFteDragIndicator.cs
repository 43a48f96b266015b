using System;
using UnityEngine;

/// <summary>
/// The hand that shows a drag to make, with the step's indicator text; a PositionAnimation moves
/// it from the dragged item to the drop target.
/// </summary>
[Serializable]
public class NewFteDragIndicator : UIObject
{
	[NonSerialized]
	public static float HandSize = 80;

	public Texture2D hand;
	public GUIStyle textStyle = new GUIStyle();
	public string text = string.Empty;

	protected NewFteDisplayData data;

	public override void Init()
	{
		base.Init();
		rect = new Rect(0, 0, HandSize, HandSize);
		hand = TextureConfig.instance().LoadTextureByKey("pointing_down", TextureType.BACKGROUND);
		textStyle.wordWrap = true;
		textStyle.alignment = TextAnchor.UpperCenter;
		textStyle.normal.textColor = Color.white;
	}

	public virtual NewFteDisplayData Data
	{
		get { return data; }
		set
		{
			data = value;
			text = data.hasDragIndicator ? data.indicateText : string.Empty;
		}
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		if (hand != null)
			GUI.DrawTexture(rect, hand);
		if (!string.IsNullOrEmpty(text))
			GUI.Label(new Rect(rect.x - 100, rect.yMax, rect.width + 200, 60), text, textStyle);
		return 0;
	}
}
