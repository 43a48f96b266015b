using System;
using UnityEngine;
using Boo.Lang;

/// <summary>
/// A text field. A click opens the device keyboard (TouchScreenKeyboard) for it; while the field
/// has the keyboard, the typed text comes in each frame through filterInput (filterInputFunc(old,
/// new), then maxChar), and when the keyboard is finished (done) or hidden the text goes through
/// inputDoneFunc and endInput is told. Only one field has the keyboard (activeTarget).
/// </summary>
[Serializable]
public class InputText : Label
{
	public static int DT_DONE = 0;
	public static int DT_FOCUSOUT = 1;
	public static int DT_HIDE = 2;

	[NonSerialized]
	public static TouchScreenKeyboard keyboard;
	[NonSerialized]
	public static InputText activeTarget;

	public TouchScreenKeyboardType type = TouchScreenKeyboardType.Default;
	// The keyboard's own input line is hidden when set.
	public bool hidInput = true;
	public bool isMultiLine;
	// The background goes to activeBackground while typing and back to normalBackground after.
	public bool AutoChangeStatus = true;
	public string activeBackground = string.Empty;
	public string normalBackground = string.Empty;
	// The text before the change in progress (the old text given to filterInputFunc).
	public string LastStr = string.Empty;

	// string (string oldStr, string newStr): the text to keep.
	[NonSerialized]
	public MulticastDelegate filterInputFunc;
	// string (string text): the text to keep when the input is finished.
	[NonSerialized]
	public MulticastDelegate inputDoneFunc;
	// Told when the keyboard opens for this field, and (with the text) when the input is finished.
	[NonSerialized]
	public MulticastDelegate startInput;
	[NonSerialized]
	public MulticastDelegate endInput;
	[NonSerialized]
	public ICallable handleTextClicked;

	protected bool done = true;
	protected bool lastVisible;

	public static TouchScreenKeyboard getKeyBoard()
	{
		return keyboard;
	}

	// Closes the keyboard; no field has it afterwards.
	public static void closeActiveInput()
	{
		if (keyboard != null)
		{
			keyboard.active = false;
		}
		activeTarget = null;
	}

	// Keeps the digits of newStr.
	public static string FilterInputForNumber(string oldStr, string newStr)
	{
		if (newStr == null)
		{
			return string.Empty;
		}
		System.Text.StringBuilder b = new System.Text.StringBuilder();
		foreach (char c in newStr)
		{
			if (c >= '0' && c <= '9')
			{
				b.Append(c);
			}
		}
		return b.ToString();
	}

	public virtual string _txt
	{
		get
		{
			return txt;
		}
		set
		{
			txt = value;
			UpdateString();
		}
	}

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		prot_calcScreenRect();
		FontMgr.SetStyleFont(mystyle, font);
		if (disabled && Event.current.type != EventType.Repaint)
		{
			return 0;
		}
		TakeKeyboardText();
		Color old = BeginAlpha();
		EventType before = Event.current.type;
		// The field shows the text and takes the click; the typed text arrives through the keyboard.
		GUI.TextField(rect, txt, mystyle);
		GUI.color = old;
		if (before == EventType.MouseDown && Event.current.type == EventType.Used && !disabled)
		{
			inner_Click(true);
		}
		CheckFinished();
		return -1;
	}

	// While this field has the keyboard, its text becomes the field's (filtered).
	protected virtual void TakeKeyboardText()
	{
		if (activeTarget != this || keyboard == null || done || keyboard.wasCanceled)
		{
			return;
		}
		string s = filterInput(keyboard.text);
		if (s != keyboard.text && keyboard.active)
		{
			keyboard.text = s;
		}
		if (s != txt)
		{
			txt = s;
			LastStr = s;
			UpdateString();
		}
	}

	// The input ends when the keyboard is finished (Return, cancel) or was hidden.
	protected virtual void CheckFinished()
	{
		if (activeTarget != this || done)
		{
			return;
		}
		if (keyboard != null && keyboard.done)
		{
			finishInput(DT_DONE);
		}
		else if (!TouchScreenKeyboard.visible && lastVisible)
		{
			finishInput(DT_HIDE);
		}
	}

	/// <summary>
	/// filterInputFunc(old text, new text) gives the text to keep, cut to maxChar when that is
	/// set.
	/// </summary>
	protected virtual string filterInput(string newStr)
	{
		string s = newStr ?? string.Empty;
		if (filterInputFunc != null)
		{
			s = (UIObject.CallHandler(filterInputFunc, LastStr, s) as string) ?? string.Empty;
		}
		if (maxChar > 0 && s.Length > maxChar)
		{
			s = s.Substring(0, maxChar);
		}
		return s;
	}

	protected virtual string inputDone(string text)
	{
		if (inputDoneFunc != null)
		{
			return (UIObject.CallHandler(inputDoneFunc, text) as string) ?? string.Empty;
		}
		return text;
	}

	/// <summary>
	/// The field takes the keyboard: another field that had it is finished first; the keyboard
	/// opens with the field's text (or, already open for this field, takes the text).
	/// </summary>
	protected virtual void inner_Click(bool _bool)
	{
		if (AutoChangeStatus && !string.IsNullOrEmpty(activeBackground))
		{
			mystyle.normal.background = TextureMgr.instance().LoadTexture(activeBackground) as Texture2D;
		}
		if (activeTarget != this && activeTarget != null)
		{
			activeTarget.finishInput(DT_FOCUSOUT);
			closeActiveInput();
		}
		LastStr = txt;
		if (keyboard == null || !keyboard.active || activeTarget != this)
		{
			txt = filterInput(txt);
			TouchScreenKeyboard.hideInput = hidInput;
			keyboard = TouchScreenKeyboard.Open(txt, type, true, isMultiLine, false);
			if (handleTextClicked != null)
			{
				handleTextClicked.Call(new object[0]);
			}
		}
		else
		{
			keyboard.text = filterInput(txt);
		}
		activeTarget = this;
		done = false;
		lastVisible = true;
		if (startInput != null)
		{
			UIObject.CallHandler(startInput);
		}
	}

	// Opens the keyboard for this field as a click does.
	public virtual void openKeyboard(bool open)
	{
		if (open)
		{
			inner_Click(true);
		}
		else if (activeTarget == this)
		{
			finishInput(DT_HIDE);
			closeActiveInput();
		}
	}

	/// <summary>
	/// The end of the input (DT_DONE, DT_FOCUSOUT, DT_HIDE): the field gives up the keyboard, its
	/// text goes through inputDoneFunc, endInput is told.
	/// </summary>
	public virtual void finishInput(int type)
	{
		lastVisible = false;
		done = true;
		if (AutoChangeStatus && !string.IsNullOrEmpty(normalBackground))
		{
			mystyle.normal.background = TextureMgr.instance().LoadTexture(normalBackground) as Texture2D;
		}
		if (activeTarget == this)
		{
			activeTarget = null;
		}
		txt = inputDone(txt);
		LastStr = txt;
		UpdateString();
		if (endInput != null)
		{
			UIObject.CallHandler(endInput, txt);
		}
	}

	// Finishes the input if this field has the keyboard.
	public virtual void setDone()
	{
		if (activeTarget == this && !done)
		{
			finishInput(DT_DONE);
		}
		done = true;
	}

	// The text of the open keyboard, when this field has it.
	public virtual void setKeyboardTxt(string text)
	{
		if (keyboard != null && activeTarget == this)
		{
			keyboard.text = text;
		}
	}

	public virtual void clearKeyboardTxt()
	{
		setKeyboardTxt(string.Empty);
	}

	public virtual void ClearField()
	{
		clearKeyboardTxt();
		txt = string.Empty;
		LastStr = string.Empty;
	}

	public virtual void setKeyboardMultiLine()
	{
		isMultiLine = true;
	}

	// Called when the text changes (a password field masks it).
	protected virtual void UpdateString()
	{
	}

	public override void SetDisabled(bool disabled)
	{
		base.SetDisabled(disabled);
		if (disabled && activeTarget == this)
		{
			finishInput(DT_FOCUSOUT);
			closeActiveInput();
		}
	}
}
