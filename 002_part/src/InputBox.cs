using System;
using UnityEngine;

/// <summary>
/// The chat's input line: a text field whose keyboard stays open while the player writes (OnFocus)
/// until Done. A click on it calls ActiveClick. When the keyboard goes away by itself, or a menu
/// moves while one box is being written in (OutInputBox_OnPop), the box is done and OnOutInputBox
/// is told.
/// </summary>
[Serializable]
public class InputBox : InputText
{
	[NonSerialized]
	public static Action OnOutInputBox;

	public Action ActiveClick;
	public int Guid;
	/// <summary>
	/// Where the device shows the box's text while the keyboard is up (real screen pixels), as
	/// ChangeInputBoxAt last put it.
	/// </summary>
	public Rect inputBoxRect;

	public virtual bool OnFocus
	{
		get
		{
			return activeTarget == this && !done;
		}
	}

	public virtual void SetInputBoxMaxChars(int max)
	{
		maxChar = max;
	}

	public virtual void SetText(string text)
	{
		txt = text;
		LastStr = text;
		setKeyboardTxt(text);
	}

	public virtual string GetText()
	{
		return txt;
	}

	public virtual void SetFocus()
	{
		openKeyboard(true);
	}

	/// <summary>
	/// Ends the writing: the text is kept and the keyboard closes.
	/// </summary>
	public virtual void Done()
	{
		if (activeTarget != this)
			return;
		setDone();
		closeActiveInput();
	}

	public virtual void ChangeInputBoxAt(float x, float y, float width, float height)
	{
		inputBoxRect = new Rect(x, y, width, height);
	}

	protected override void inner_Click(bool _bool)
	{
		base.inner_Click(_bool);
		if (ActiveClick != null)
			ActiveClick();
	}

	public override void finishInput(int type)
	{
		base.finishInput(type);
		if (type == DT_HIDE && OnOutInputBox != null)
			OnOutInputBox();
	}

	/// <summary>
	/// A menu is pushed or popped: the box being written in, if any, is done; another field, whose
	/// keyboard the menu's move hid, gives it up at once (its menu may be gone and draw it no more).
	/// </summary>
	public static void OutInputBox_OnPop()
	{
		InputBox box = activeTarget as InputBox;
		if (box == null)
		{
			if (activeTarget != null)
				activeTarget.finishInput(DT_HIDE);
			return;
		}
		box.Done();
		if (OnOutInputBox != null)
			OnOutInputBox();
	}
}
