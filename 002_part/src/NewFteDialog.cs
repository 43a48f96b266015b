using System;
using UnityEngine;

/// <summary>
/// The tutorial's dialog in the immediate-mode GUI: the guide's portrait and the step's text in a
/// frame across the 640-wide screen, its top at the step's layout height. A tap on it, where the
/// step shows the next arrow, calls onDoneDelegate.
/// </summary>
[Serializable]
public class NewFteDialog : UIObject
{
	// Top of the frame as a part of the 960-high screen, for Top, TopCenter, Center, BottomCenter
	// and Bottom.
	[NonSerialized]
	public static string[] LayoutNames = new string[] { "Top", "TopCenter", "Center", "BottomCenter", "Bottom" };
	[NonSerialized]
	public static float[] LayoutHeights = new float[] { 0.1f, 0.2f, 0.4f, 0.5f, 0.7f };

	public GUIStyle frameStyle = new GUIStyle();
	public GUIStyle textStyle = new GUIStyle();
	public Texture2D avatar;
	public Texture2D nextArrow;
	public Action onDoneDelegate;

	protected NewFteDisplayData data;

	public override void Init()
	{
		base.Init();
		rect = new Rect(20, 384, 600, 220);
		frameStyle.normal.background = TextureConfig.instance().LoadTextureByKey("fte_frame", TextureType.TEXTURE);
		textStyle.wordWrap = true;
		textStyle.alignment = TextAnchor.UpperLeft;
		textStyle.normal.textColor = Color.white;
		nextArrow = TextureMgr.instance().LoadTexture("pointing_right", TextureType.FTE);
	}

	public virtual NewFteDisplayData Data
	{
		get { return data; }
		set
		{
			data = value;
			int layout = Array.IndexOf(LayoutNames, data.dialogLayout);
			if (layout >= 0)
				rect.y = LayoutHeights[layout] * 960;
			// Any avatar but the bard is the guide's portrait.
			if (data.dialogAvatar == NewFteConstants.AvatarName.Bard)
				avatar = TextureMgr.instance().LoadTexture("character_Bard", TextureType.FTE);
			else
				avatar = TextureMgr.instance().LoadTexture("character_Morgause", TextureType.FTE);
		}
	}

	public override int Draw()
	{
		if (!visible || data == null)
			return 0;
		prot_calcScreenRect();
		GUI.Label(rect, string.Empty, frameStyle);
		GUI.BeginGroup(rect);
		if (avatar != null)
			GUI.DrawTexture(new Rect(10, 10, 160, rect.height - 20), avatar);
		GUI.Label(new Rect(180, 20, rect.width - 200, rect.height - 40), data.dialogContent, textStyle);
		if (data.hasNextArrow && nextArrow != null)
			GUI.DrawTexture(new Rect(rect.width - 50, rect.height - 50, 40, 40), nextArrow);
		GUI.EndGroup();
		if (GUI.Button(rect, string.Empty, GUIStyle.none) && data.hasNextArrow && onDoneDelegate != null)
			onDoneDelegate();
		return 0;
	}
}
