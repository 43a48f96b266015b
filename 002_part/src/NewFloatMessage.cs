/*
 * Draws and launches a toast-style floating message that moves from a start rectangle to an end
 * rectangle. Every StartShow overload funnels into the seven-argument version. By default the box
 * starts at y = UIConstants.SCREEN_HEIGHT. The final version grows the box when the wrapped text
 * is too tall, stores the rect, positions and remaining time in inherited fields, and plays a
 * sound. Draw renders the layered labels inside the current rect only while showing is true.
 */
using System;
using UnityEngine;

[System.Serializable]
public class NewFloatMessage : FloatMessage
{
	public Label textLabel;
	public Label textBack;
	public Label backLabel;
	public Label blackLabel;
	public Label icon1;
	public Label icon2;
	public Label lineUp;
	public Label lineDown;
	public override int Draw()
	{
		if (!this.showing)
		{
			return 0;
		}
		FontMgr.SetStyleFont(this.mystyle, this.font);
		GUI.BeginGroup(this.rect);
		this.blackLabel.Draw();
		// GUI.color is global, so it is saved and restored around backLabel. Only that label gets
		// the dark translucent tint; without the restore, textBack and every later label would be
		// tinted too.
		Color color = GUI.color;
		GUI.color = new Color(0.22745098f, 0.08627451f, 0.023529412f, 0.9f);
		this.backLabel.Draw();
		GUI.color = color;
		this.textBack.Draw();
		this.textLabel.Draw();
		this.lineUp.Draw();
		this.lineDown.Draw();
		this.icon1.Draw();
		this.icon2.Draw();
		GUI.EndGroup();
		return 0;
	}
	public override void StartShow(string msg, Rect position, float showTime, string soundFile)
	{
		// Keeps the target's x, width and height but starts at y = screen height, just below the
		// visible area.
		Rect startPosition = new Rect(position.x, (float)UIConstants.SCREEN_HEIGHT, position.width, position.height);
		this.StartShow(msg, startPosition, position, showTime, this.showImage, true, soundFile);
	}
	public override void StartShow(string msg, Rect position, float showTime)
	{
		this.StartShow(msg, position, showTime, true);
	}
	public override void StartShow(string msg, Rect position, float showTime, bool showImage)
	{
		Rect startPosition = new Rect(position.x, (float)UIConstants.SCREEN_HEIGHT, position.width, position.height);
		this.StartShow(msg, startPosition, position, showTime, showImage, true);
	}
	public override void StartShow(string msg, Rect startPosition, Rect endPosition, float showTime, bool showImage, bool withSound)
	{
		this.StartShow(msg, startPosition, endPosition, showTime, showImage, withSound, string.Empty);
	}
	public override void StartShow(string msg, Rect startPosition, Rect endPosition, float showTime, bool showImage, bool withSound, string sondFile)
	{
		int wrapWidth;
		if (showImage)
		{
			// Wrap width excludes both margins and, when an image is shown, the image width. For
			// example, width 400, margin 10 and image width 60 give 320.
			wrapWidth = (int)(startPosition.width - 2f * this.margin - this.image.rect.width);
		}
		else
		{
			wrapWidth = (int)(startPosition.width - 2f * this.margin);
		}
		int textHeight = (int)this.mystyle.CalcHeight(new GUIContent(msg), (float)wrapWidth);
		bool movesDown = startPosition.y < endPosition.y;
		// The box only grows when the text is taller than 160 minus both margins. With margin 10,
		// a text height of 170 exceeds 140, so boxHeight = 170 + 20 = 190.
		if (textHeight > 160f - 2f * this.margin)
		{
			int boxHeight = textHeight + 2 * (int)this.margin;
			if (movesDown)
			{
				// Moving down: end y shifts by the extra height (190 − 160 = 30 for a 160-high
				// start), and both rects take the new height.
				endPosition.y += (float)boxHeight - startPosition.height;
				startPosition.height = (float)boxHeight;
				endPosition.height = startPosition.height;
			}
			else
			{
				// Moving up: both y values rise by the extra height while the heights grow by the
				// same amount, so the bottom edges stay put and the box grows upward.
				endPosition.y -= (float)boxHeight - endPosition.height;
				startPosition.y -= (float)boxHeight - startPosition.height;
				startPosition.height = (float)boxHeight;
				endPosition.height += (float)boxHeight - endPosition.height;
			}
		}
		this.rect = startPosition;
		this.remainTime = showTime;
		this.startPos = startPosition;
		this.endPos = endPosition;
		this.textLabel.txt = msg;
		this.showing = true;
		if (withSound)
		{
			// A null or empty sound name falls back to "toast".
			if (string.IsNullOrEmpty(sondFile))
			{
				sondFile = "toast";
			}
			SoundMgr.instance().PlayEffect(sondFile, false);
		}
		// Fires last, so listeners see the new rect, text and showing state.
		if (this.OnStartShow != null)
		{
			this.OnStartShow();
		}
	}
}
