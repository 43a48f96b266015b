/*
 * Draws the horizontal progress bar for a spend-and-get event and converts reward fractions into x
 * positions along it. Init derives every part's rect from barStartPos, barLength and barWidth,
 * then places the indicator and fills the front bar from CurrentGems/MaxGems. GetProgressX is what
 * the milestone control uses to line its markers up with the bar. DrawIndicator is separate from
 * Draw so the owner can paint the indicator after its markers.
 */
using UnityEngine;
using System.Collections.Generic;
using fortress;
using fortress.eventCenter;

[System.Serializable]
public class MilestoneProgressBar : UIObject
{
	public Label frontBar;
	public Label tipBar;
	public Label overlayBar;
	public Label backBar;
	public Label cornerRight;
	public Label cornerLeft;
	public Label maxMark;
	public ProgressIndicatorCtrl indicator;

	public Vector2 barStartPos;
	public float barLength;
	public float barWidth;
	public RectOffset backBarMargin;

	public Vector2 cornerLeftOffset;
	public Vector2 cornerRightOffset;
	public Vector2 maxMarkOffset;

	SpendNGetData data;
	Rect frontBarFullRect;
	Vector2 barEndPos;
	public List<Texture2D> backTextures;

	public MilestoneProgressBar ()
	{
	}

	public override int Draw ()
	{
		if(visible == false)
			return 0;
		GUI.BeginGroup(rect);
		{
			backBar.Draw();
			overlayBar.Draw();
			DrawBackBar();
			frontBar.Draw();
			tipBar.Draw();
			cornerLeft.Draw();
			cornerRight.Draw();
			maxMark.Draw();
		}
		GUI.EndGroup();
		return 0;
	}

	public virtual void DrawIndicator(){
		if(visible == false)
			return;
		GUI.BeginGroup(rect);
		indicator.Draw();
		GUI.EndGroup();
	}

	public virtual void Init (SpendNGetData data)
	{
		this.data = data;
		// The full-length bar is vertically centered on barStartPos.y. Every other rect below is
		// derived from it.
		frontBarFullRect = new Rect(barStartPos.x, barStartPos.y - barWidth / 2, barLength, barWidth);
		barEndPos = new Vector2(barStartPos.x + barLength, barStartPos.y);
		// The overlay extends 2 pixels beyond the bar on each side. The back bar is expanded by
		// backBarMargin.
		overlayBar.rect = new Rect(frontBarFullRect.x - 2, frontBarFullRect.y - 2, frontBarFullRect.width + 4, frontBarFullRect.height + 4);
		tipBar.rect = new Rect(0, frontBarFullRect.y, 2, frontBarFullRect.height);
		backBar.rect = new Rect(frontBarFullRect.x - backBarMargin.left, frontBarFullRect.y - backBarMargin.top, frontBarFullRect.width + backBarMargin.horizontal, frontBarFullRect.height + backBarMargin.vertical);
		maxMark.rect.x = barEndPos.x + maxMarkOffset.x;
		maxMark.rect.y = barEndPos.y + maxMarkOffset.y;
		// Individual events label the bar end with the gem total and gem icon. Other events label
		// it "100%".
		if (data.IsIndividual)
		{
			maxMark.txt = Global.NumSimlify((long)this.data.MaxGems);
			maxMark.image = TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_icon_gems") as Texture;
		}
		else
		{
			maxMark.txt = "100%";
			maxMark.image = null;
		} 
		cornerLeft.rect.x = barStartPos.x + cornerLeftOffset.x;
		cornerLeft.rect.y = barStartPos.y + cornerLeftOffset.y;
		cornerRight.rect.x = barEndPos.x + cornerRightOffset.x;
		cornerRight.rect.y = barEndPos.y + cornerRightOffset.y;
		UpdateIndicator();
		UpdateProgress();
	}

	public virtual void UpdateIndicator ()
	{
		// Example: if the bar starts at x=20 and the indicator is 100 wide, a progress point at
		// x=80 gives 80-100 <= 20. The indicator then starts at 80 with its arrow on the left. A
		// point at 300 gives x = 300-100+2 = 202, with the arrow on the right.
		indicator.SetY(backBar.rect.y + 6);
		bool arrowOnRightSide = true;
		float localProgressX = GetLocalProgressX(data.Progress);
		if (localProgressX - indicator.GetWidth() <= barStartPos.x)
		{
			indicator.SetX(localProgressX);
			arrowOnRightSide = false;
		}
		else
		{
			indicator.SetX(localProgressX - indicator.GetWidth() + 2);
		}

		// Individual events show the current gem count. Others show CurrentGems/MaxGems as a
		// percentage, floored to a tenth of a percent.
		var progressStr = data.IsIndividual ? Global.NumSimlify((long)data.CurrentGems) : SpendNGetHelper.FormatPercentAndTrimLowDecimal(1f * data.CurrentGems / data.MaxGems);
		indicator.Init(progressStr, data.IsIndividual, arrowOnRightSide);
	}

	public virtual void UpdateProgress ()
	{
		// The fill fraction is clamped to 0..1, so overspending never draws the front bar past its
		// full length.
		float percent = Mathf.Max(Mathf.Min(1f, (1f * data.CurrentGems) / data.MaxGems), 0);
		frontBar.rect = new Rect(frontBarFullRect.x, frontBarFullRect.y, frontBarFullRect.width * percent, frontBarFullRect.height);
		
		// The 2-pixel tip marks the fill's right edge. It is hidden only when CurrentGems exactly
		// equals MaxGems.
		if(data.MaxGems != data.CurrentGems)
		{
			tipBar.SetVisible(true);
			tipBar.rect.x = frontBar.rect.x + frontBar.rect.width;
		}
		else
			tipBar.SetVisible(false);
	}

	public override void OnClear ()
	{
		frontBar.OnClear ();
		backBar.OnClear ();
	}

	/// <summary>
	/// Adds this bar's own x offset, converting the local bar position into the coordinates of the
	/// control that contains the bar.
	/// </summary>
	public virtual float GetProgressX (float percent)
	{
		return GetLocalProgressX(percent) + rect.x;
	}
	
	public virtual float GetLocalProgressX (float percent)
	{
		return frontBarFullRect.x + frontBarFullRect.width * percent;
	}
	
	/// <summary>
	/// Walks the rewards from last to first and takes textures from the end of backTextures,
	/// stopping at index 0 once the list runs out. Each rect starts at the bar's left edge and is
	/// width×fraction−2 wide, so later rects paint over the left part of earlier ones.
	/// </summary>
	public virtual void DrawBackBar ()
	{
		int currentTextureIndex = backTextures.Count - 1;
		float lastRewardEndX = frontBarFullRect.x + 1;
		float cornerY = frontBarFullRect.y + 1;
		float cornerHeight = frontBarFullRect.height - 2;
		for (int i = data.rewards.Count - 1; i >= 0; i--)
		{
			var reward = data.rewards[i];

			float percent = (float)reward.requireGems / data.MaxGems;

			float newRewardEndX = GetLocalProgressX(percent) - frontBarFullRect.x - 2;
			var backTextureRect = new Rect(lastRewardEndX, cornerY, newRewardEndX, cornerHeight);
			var backTexture = backTextures[currentTextureIndex];
			GUI.DrawTexture(backTextureRect, backTexture);
			if(currentTextureIndex > 0)
			{
				currentTextureIndex--;
			}
		}
	}
}
