/*
 * Routes Android-only chat events between native keyboard messages, game menus and the
 * AndroidKeyboard singleton. handleAndroid turns native message types into private handlers, while
 * handleNotification reacts to top-menu changes and toasts by opening or closing the chat bar.
 * Every ICallable field is supplied from outside and null-checked before each call, so an unset
 * callback simply skips its step. Heights pushed through SetChatHistoryHeight are rescaled to a
 * 960-unit screen height and offset by GetViewY. The static mBackendHeight, shared by all
 * instances, holds the height last given to SetBackendHeight and drives the "show" case.
 */
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

// for android only.
[System.Serializable]
public class AndroidChat
{
	public ICallable allianceRequestPop;
	public ICallable sendChat;
	public ICallable SetChatHistoryHeight;
	public ICallable IsGlobal;
	public ICallable IsJoinAlliance;
	public ICallable IsPrivateDetail;
	public ICallable GetViewY;
	public ICallable GetViewHeight;
	public Menu TargetMenu;
	public ICallable CanShowBar;
	public string Text;
	
	/// <summary>
	/// Static, so one height is shared by every instance; zero means no height has been reported
	/// yet.
	/// </summary>
	[System.NonSerialized]
	public static int mBackendHeight = 0;
	
	public virtual void OnInit()
	{
		
	}
	
	void CallMethod( object obj, string method, object[] p )
	{
		
	}

	/// <summary>
	/// Dispatches on the exact, case-sensitive type string; unknown types are ignored. For
	/// "position", the message is converted to an int before use.
	/// </summary>
	public virtual void handleAndroid( string type, object message )
	{
		if( RuntimePlatform.Android != Application.platform )
			return;

		if(type == "send")
		{
			AndroidSend(message.ToString());
		}
		else if( type == "position" )
		{
			AndroidMoveTo( fortress.Global.INT32( message));
		}
		else if( type == "show" )
		{
			AndroidMoveDefault();
		}
		else if( type == "hide" )
		{
			AndroidMoveBottom();
		}
		else if( type == "resume" )
		{
			AndroidResume();
		}
		else if( type == "backpress" )
		{
			AndroidBackPressed();
		}
		else if( type == "plusclicked" )
		{
			OnPlusClicked();
		}
		
	}
	
	public static void SetBackendHeight( int h )
	{
		if( RuntimePlatform.Android != Application.platform )
			return;
		
		// Only reached on Android, so on other platforms the value stays at its last set value
		// (zero at start).
		mBackendHeight = h;
	}
	
	void OnPlusClicked()
	{
		if( RuntimePlatform.Android != Application.platform )
			return;
		
        if (allianceRequestPop != null)
            allianceRequestPop.Call (new object[0]);
	}
	
	void AndroidSend(string message)
	{
		if( RuntimePlatform.Android != Application.platform )
			return;
		
		if (message == null) return;
		// A message is sent only when both sendChat and IsGlobal are set, though only sendChat is
		// called.
		if (this.sendChat != null && this.IsGlobal != null)
            this.sendChat.Call(new object[]{ message });
	}
	
	void AndroidMoveDefault()
	{
		if( RuntimePlatform.Android != Application.platform )
			return;
		
		// With a reported height the view is scaled from it; otherwise a fixed height of 180 is
		// used.
		if( mBackendHeight > 0)
		{
            if (this.SetChatHistoryHeight != null)
                this.SetChatHistoryHeight.Call (new object[]{ this.CalculateViewHeight (mBackendHeight) });
		}
		else
		{
            if (this.SetChatHistoryHeight != null)
                this.SetChatHistoryHeight.Call (new object[]{ 180 });
		}
	}
	
	void AndroidMoveTo(int height)
	{
		if( RuntimePlatform.Android  != Application.platform )
			return;
		
		// Heights of 10 or less are dropped without changing the chat history height.
		if( height <= 10 ) return;
        if (this.SetChatHistoryHeight != null)
            this.SetChatHistoryHeight.Call (new object[]{ this.CalculateViewHeight (height) });
	}
	
	int CalculateViewHeight( int rawHeight )
	{
		if( RuntimePlatform.Android != Application.platform )
			return 0;
		
		// Multiplies before dividing so integer division keeps precision, e.g. rawHeight 480 on a
		// 1920-pixel screen gives 480 * 960 / 1920 = 240; with GetViewY returning 60 the result is
		// 180.
		int actualHeight = rawHeight * 960 / Screen.height;
        if (this.GetViewY != null)
        {
            return ( actualHeight - fortress.Global.INT32(this.GetViewY.Call (new object[0])));
        }
        else
        {
            // Without GetViewY the same fixed 180 as the default case is returned.
            return 180;
        }
	}
	
	void AndroidMoveBottom()
	{
        // Unlike the other handlers, this has no platform check of its own; callers on Android
        // reach it through handleAndroid or OnIndexChanged.
        if (this.SetChatHistoryHeight != null && this.GetViewHeight != null)
            this.SetChatHistoryHeight.Call (new object[]{ fortress.Global.INT32(this.GetViewHeight.Call(new object[0])) });
	}
	
	void AndroidResume()
	{
		if( RuntimePlatform.Android != Application.platform )
			return;
		
		// restore the chat bar
		if (this.CanShowBar != null && RuntimeServices.ToBool (this.CanShowBar.Call (new object[]{ MenuMgr.instance.Top() })))
            Open ();
	}
	
	void AndroidBackPressed()
	{
		// mimic flash back button event
		if( RuntimePlatform.Android != Application.platform )
			return;
		
		// Runs the game's back action before closing the bar, so the menu stack is updated first.
		GameMain.instance().OnBackButtonClicked(string.Empty);
		CloseChatBar();
	}
	
	public virtual void Open()
	{
		// Passing false selects the bool overload, which sets up the keyboard before the plus
		// button is toggled.
		ShowChatBar( false );
        if (this.IsGlobal != null && this.IsJoinAlliance != null)
            if (this.IsPrivateDetail != null)
            {
                // The plus button is shown only outside the global channel, with an alliance
                // joined, and not in private detail when that callback exists.
                AndroidKeyboard.Instance().ShowPlus (!RuntimeServices.ToBool (this.IsGlobal.Call (new object[0])) && RuntimeServices.ToBool (this.IsJoinAlliance.Call (new object[0])) && !RuntimeServices.ToBool (this.IsPrivateDetail.Call (new object[0])) );
            }
            else
            {
                AndroidKeyboard.Instance().ShowPlus (!RuntimeServices.ToBool (this.IsGlobal.Call (new object[0])) && RuntimeServices.ToBool (this.IsJoinAlliance.Call (new object[0])) );
            }
	}

	public virtual void handleNotification( string type, object body )
	{
		
		if( RuntimePlatform.Android != Application.platform )
			return;

		if(type == "top_menu_change")
		{
			// The body must be an array holding the old top menu at index 0 and the new one at
			// index 1; other body types end handling here.
			UnityScript.Lang.Array parameters = body as UnityScript.Lang.Array;
			if(parameters == null)
			{
				return;
			}
			Menu oldTop = (Menu)parameters[0];
			Menu top = (Menu)parameters[1];
			if( top == null)
			{
				return;
			}
			else if( top == TargetMenu )
			{
                // Only the target menu can open the bar, and only when CanShowBar approves it; any
                // other non-null top closes it.
                if (this.CanShowBar != null && RuntimeServices.ToBool (this.CanShowBar.Call (new object[]{ top })) )
					Open();
			}
			else
			{
				CloseChatBar ();
			}
		}
		// android is adding toast which in turn remove status bar.
		// so old position will not work and lead to android back button fail.
		// in order to prevent this, close the chat bar when
		// toast is showing.
		else if (type == "toast_start")
		{
			CloseChatBar();
		}
		else if (type == "toast finish")
		{
            // Re-evaluates the bar for whatever menu is now on top, the same path
            // UpdateForAllianceHelpMessage uses.
            ShowChatBar (MenuMgr.instance.Top () as Menu);
		}
	}

	public virtual void ShowChatBar( Menu top )
	{
		// Without CanShowBar the bar state is left unchanged rather than closed.
		if( CanShowBar == null )
			return;

        if (RuntimeServices.ToBool (this.CanShowBar.Call (new object[]{ top })))
            Open ();
		else
            CloseChatBar ();

	}
	
	/// <summary>
	/// The alliance's help requests changed (GameMain.allianceHelpData): the bar is shown anew for
	/// the menu on top, where it may be shown.
	/// </summary>
	public virtual void UpdateForAllianceHelpMessage()
	{
		ShowChatBar( MenuMgr.instance.Top() as Menu );
	}
	
	public virtual void OnIndexChanged( bool isGlobal, bool isJoinAlliance )
	{
		if( RuntimePlatform.Android != Application.platform )
			return;
		
		ShowChatBar( false );
		// Uses the flags passed in rather than the IsGlobal and IsJoinAlliance callbacks, then
		// resets the history height to the view height.
		AndroidKeyboard.Instance().ShowPlus( !isGlobal && isJoinAlliance);
		AndroidMoveBottom();
	}

	public virtual void ShowChatBar(bool show)
	{
		if( RuntimePlatform.Android != Application.platform )
			return;
		
		// Re-initializes the keyboard with this instance on every call, then sets the send label,
		// a 140-character limit and the hint text.
		AndroidKeyboard.Instance().Initialize( this);
		AndroidKeyboard.Instance().ShowChatBar( show );
		AndroidKeyboard.Instance().SetSendButtonText( fortress.Data.getArString("Common.Send_button"));
		AndroidKeyboard.Instance().SetMaxChars( 140 );
        AndroidKeyboard.Instance().SetHint( fortress.Data.getArString( "Common.MaxCharacters"));
	}

	public virtual void CloseChatBar()
	{
		if( RuntimePlatform.Android != Application.platform )
			return;
		
		AndroidKeyboard.Instance().CloseChatBar();
	}

	public virtual void SetText( string text )
	{
		AndroidKeyboard.Instance().SetText( text );
	}

	public virtual string GetText()
	{
		return AndroidKeyboard.Instance().GetText();
	}

	public virtual void ShowKeyboard( bool willShow )
	{
		AndroidKeyboard.Instance().ShowKeyboard( willShow );
	}
}
