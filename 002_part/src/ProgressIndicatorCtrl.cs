/*
 * Shows the current progress value on the bar as a label over a background, with an arrow on
 * either the left or the right side.
 */
using fortress.eventCenter;
using UnityEngine;

[System.Serializable]
public class ProgressIndicatorCtrl : UIObject
{
	public Label label;
	public Label backgroundLabel;
	public Label leftArrow;
	public Label rightArrow;

	public ProgressIndicatorCtrl ()
	{
	}

	public virtual void Init (string numberStr, bool showGems, bool isArrowOnRightSide)
	{
		label.txt = numberStr;
		// Exactly one arrow is visible: the left one when the indicator sits to the right of the
		// progress point, the right one otherwise.
		leftArrow.SetVisible(!isArrowOnRightSide);
		rightArrow.SetVisible(isArrowOnRightSide);
		if (showGems)
			label.image = TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_icon_gems") as Texture;
		else
			label.image = null;
	}
	
	public override void SetX (float x)
	{
		rect.x = x;
	}
	
	public override void SetY (float y)
	{
		rect.y = y;
	}
	
	public virtual int GetWidth ()
	{
		return (int)rect.width;	
	}
	
	public override int Draw ()
	{
		GUI.BeginGroup(rect);
		backgroundLabel.Draw();
		label.Draw();
		leftArrow.Draw();
		rightArrow.Draw();
		GUI.EndGroup();
		return 0;
	}

	public override void OnPopOver ()
	{
		label.OnClear ();
		leftArrow.OnClear ();
		rightArrow.OnClear ();
	}
}
