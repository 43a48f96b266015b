using System;
using UnityEngine;

/// <summary>
/// The chat bar of Android (an input line with a send and a plus button over the keyboard): keeps
/// what the chat sets on it (shown, plus button, texts, character limit) and its text, which the
/// device keyboard edits while it is shown.
/// </summary>
public class AndroidKeyboard
{
	private static AndroidKeyboard instance;

	public AndroidChat chat;
	public bool chatBarShown;
	public bool plusShown;
	public string sendButtonText = string.Empty;
	public string hint = string.Empty;
	public int maxChars;
	private string text = string.Empty;
	private TouchScreenKeyboard keyboard;

	public static AndroidKeyboard Instance()
	{
		if (instance == null)
		{
			instance = new AndroidKeyboard();
		}
		return instance;
	}

	// The chat the bar reports to.
	public virtual void Initialize(AndroidChat chat)
	{
		this.chat = chat;
	}

	public virtual void ShowChatBar(bool show)
	{
		chatBarShown = show;
	}

	public virtual void CloseChatBar()
	{
		ShowKeyboard(false);
		chatBarShown = false;
	}

	public virtual void ShowPlus(bool show)
	{
		plusShown = show;
	}

	public virtual void SetSendButtonText(string text)
	{
		sendButtonText = text ?? string.Empty;
	}

	public virtual void SetMaxChars(int max)
	{
		maxChars = max;
	}

	public virtual void SetHint(string hint)
	{
		this.hint = hint ?? string.Empty;
	}

	// The bar's text, cut to the character limit when one is set.
	public virtual void SetText(string text)
	{
		this.text = Limit(text);
		if (keyboard != null && keyboard.active)
		{
			keyboard.text = this.text;
		}
	}

	public virtual string GetText()
	{
		if (keyboard != null && (keyboard.active || keyboard.done) && !keyboard.wasCanceled)
		{
			text = Limit(keyboard.text);
		}
		return text;
	}

	// Opens the device keyboard on the bar's text, or closes it keeping what was typed.
	public virtual void ShowKeyboard(bool willShow)
	{
		if (willShow)
		{
			if (keyboard == null || !keyboard.active)
			{
				keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, true, false, false);
			}
		}
		else if (keyboard != null)
		{
			GetText();
			keyboard.active = false;
			keyboard = null;
		}
	}

	private string Limit(string s)
	{
		s = s ?? string.Empty;
		if (maxChars > 0 && s.Length > maxChars)
		{
			s = s.Substring(0, maxChars);
		}
		return s;
	}
}
