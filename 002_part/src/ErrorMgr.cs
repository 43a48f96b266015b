/*
 * Singleton MonoBehaviour that owns the one ErrorDialog, shows it with a zoom transition and
 * queues later requests. A request made while a dialog is up or the queue is non-empty is queued
 * only if it carries an action; otherwise it is dropped. FixedUpdate advances the fade in and fade
 * out and the dialog's own timer, and when a fade-out ends it shows the next queued Error. OnGUI
 * draws the dialog only while m_bShow is set, and ErrorDialog reaches PopError through instance().
 */
using System;
using Object = UnityEngine.Object;
using BooString = Boo.Lang.Runtime.RuntimeServices;

using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using fortress;

/// <summary>
/// Queued request, kept until PushNext replays it into the dialog.
/// </summary>
[System.Serializable]
public class Error
{

	public string title;

	public string errorMsg;

	public string btnName;

	public ICallable action;

	public Rect rect;
	
	public bool closeAble;
}

[System.Serializable]
public class ErrorMgr : MonoBehaviour 
{
		
	public ErrorDialog m_errorDialog;	
	private Transition_ZoomPop transition;
	
	private Transition_immediate immediateTransition;
	
	private bool m_bShow = false;
	/// <summary>
	/// Transition phase. FixedUpdate moves both FadeIn and FadeOut to Show once the transition
	/// finishes, so Show also follows a fade-out, and m_bShow is what tells whether the dialog is
	/// up.
	/// </summary>
	protected MENUSTATE state = MENUSTATE.Disappear;	
		
	[System.NonSerialized]	
	private static ErrorMgr singleton;

	private UnityScript.Lang.Array errorQueue = new UnityScript.Lang.Array();
	
	public virtual bool IsShowError()
	{
		return m_bShow;
	}

	public virtual bool IsShow()
	{
		return m_bShow;
	}

	public virtual void Start() 
	{
		// Only the first ErrorMgr to start becomes the singleton and initialises the dialog;
		// instance() returns null before that.
		if (singleton == null) {			
			singleton = this;
			m_errorDialog.Init();
			transition = new Transition_ZoomPop();
			immediateTransition = new Transition_immediate();
			m_bShow = false;
			errorQueue.Clear();
		}
	}

	public static ErrorMgr instance()
	{
		return singleton;
		
	}	
	
	public virtual void PushError(String title, String errorMsg, bool closeAble)
	{
		// Only proceeds when no dialog is showing and the queue is empty. Otherwise the
		// request is dropped.
		if(!m_bShow && errorQueue.length == 0)
			PushErrorDialog(title, errorMsg, closeAble);
	}
	
	public virtual void PushError(String title, String errorMsg)
	{
		PushError(title,errorMsg,true, String.Empty,null,new Rect(0,0,0,0));
	}
	
	public virtual void PushError(String title, String errorMsg, bool closeAble, string btnName, ICallable action)
	{
		PushError(title,errorMsg,closeAble,btnName,action,new Rect(0,0,0,0));
	}
	public virtual void ForcePushError(String title, String errorMsg)
	{
		// Clears pending requests and hides the current dialog at once with the immediate
		// transition, so the new message is shown rather than queued or dropped.
		if(errorQueue.length > 0)
		  errorQueue.Clear();
		if(m_bShow)
		{
			m_bShow =false;
			state = MENUSTATE.Disappear;
			immediateTransition.StartTrans(m_errorDialog,null);
			immediateTransition.FadeoutUpdate();
		}
		PushError(title,errorMsg, true, String.Empty, null, new Rect(0,0,0,0));
	}
	
	public virtual void PushError(String title, String errorMsg, bool closeAble, string btnName,ICallable action,Rect contentRect)
	{
		
		if(m_bShow || errorQueue.length > 0)
		{
			if(action != null)
			{			
				Error error = new Error();
				error.btnName = btnName;
				error.title = title;
				error.errorMsg = errorMsg;
				error.action = action;
				error.rect = contentRect;
				error.closeAble = closeAble;
				errorQueue.Push(error);
			}
			return;
		}
		PushErrorDialog(title, errorMsg, closeAble);
		// The content rect and action are applied after PushErrorDialog because SetDefault inside
		// it clears the callback and resets the layout. A zero-width rect keeps the default
		// layout.
		if(contentRect.width > 0)
			m_errorDialog.setContentRect(contentRect);
			
		if(action != null)
			m_errorDialog.setAction(btnName, action);
	}
	
	private void PushErrorDialog(String title, String errorMsg, bool closeAble)
	{			
		// If a dialog is up and fading out, the fade is finished at once and the new dialog
		// replaces it; if it is up in any other state, the call returns.
		if(m_bShow)
			if( state == MENUSTATE.FadeOut )
				transition.FadeOut2End();
			else
		return;
		
		GameMain g_main = GameMain.instance();
		if(g_main)
			g_main.hideTileInfoPopup();				
		m_errorDialog.SetTip(title);
		m_errorDialog.SetMsg(errorMsg);
		m_errorDialog.SetDefault();
		m_errorDialog.btnClose.SetVisible(false);
		
		m_errorDialog.OnPush(null);
		m_errorDialog.SetVisible(true);					
		m_errorDialog.SetDisabled(false);	

			m_errorDialog.transition = transition;
			transition.StartTrans(null, m_errorDialog);			
		state = MENUSTATE.FadeIn;	

		// One fade-in step runs now, and FixedUpdate continues it.
		transition.FadeinUpdate();
		m_bShow = true;		
		
		if(InputText.getKeyBoard() != null)
	 		InputText.getKeyBoard().active = false;			
	}
	
	public virtual void PopError()
	{
		
		if(!m_bShow)
			return;		
		
		m_errorDialog.OnPop();
		transition.StartTrans(m_errorDialog, null);		

		transition.FadeoutUpdate();
		
		state = MENUSTATE.FadeOut;
	}

	public virtual void FixedUpdate()
	{
		if(state == MENUSTATE.FadeIn)
		{
			transition.FadeinUpdate();
			if(transition.IsFin())
				state = MENUSTATE.Show;
		}
		
		if(state == MENUSTATE.FadeOut)
		{
			transition.FadeoutUpdate();
			if(transition.IsFin())
			{				
				// m_bShow clears only when the fade-out finishes, so requests made during the fade
				// are queued or dropped, not shown.
				state = MENUSTATE.Show;
				m_bShow = false;
				if(errorQueue.length > 0)
					PushNext();
			}
		}		
		m_errorDialog.Update();
	}
	
	private void PushNext()
	{
		// Shift takes the oldest request, so the queue is first in, first out.
		Error error = errorQueue.Shift() as Error;
		PushErrorDialog(error.title,error.errorMsg, error.closeAble);
		if(error.action != null)
			m_errorDialog.setAction(error.btnName,error.action);
		if(error.rect.width >0)
			m_errorDialog.setContentRect(error.rect);
	}
	
	public virtual void OpenNoMoneyDialog(int needMoney)
	{
		PushError(Data.getArString("Error.NeedCash_Title "), Data.getArString("Error.NeedCash") ) ;
	}
	
	public virtual void OnGUI() 
	{
		
		if(!m_bShow)
			return;
		
			// Depth 0 puts this GUI on top of GUI drawn at greater depths.
			GUI.depth = 0;
		Global.setGUIMatrix();				
		m_errorDialog.Draw();
	}
	
	public virtual bool OnBackButton() 
	{
		// Without a dialog the back press is reported as not handled.
		if(m_errorDialog == null)
			return false;
		return m_errorDialog.OnBackButton();
	}
	
}
