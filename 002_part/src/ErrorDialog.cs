/*
 * Modal message box that ErrorMgr fills, draws and steps each FixedUpdate: it shows a title, a
 * message, an icon, confirm and close buttons and, if wanted, a countdown. ErrorMgr prepares it
 * through SetTip, SetMsg, SetDefault and OnPush, then setAction or setContentRect; SetDefault must
 * come first because it clears the callback. lockScreen hides both buttons and, in timed mode,
 * starts a one-second InvokeRepeating tick that Update turns into a countdown, running the
 * callback once the end passes. Clicks go through onClick, which asks ErrorMgr to pop the dialog
 * and then runs the callback unless the close button was used.
 */
using System;
using Boo.Lang;
using UnityEngine;
using fortress;

/// <summary>
/// 彈跳出來給玩家看到的提示框
/// </summary>
[System.Serializable]
public class ErrorDialog : PopMenu 
{
	
	
	public Label l_bg;
	
	public Label tip;
	public Label errorMsg;
	public Label timerLabel;	
	public Label timerMsgLabel;
	
	public Label Icon;
	
	public Button btnConfirm;
	
	/// <summary>
	/// Action run on confirm or when the lock timer ends; while it is null, confirming only closes
	/// the dialog.
	/// </summary>
	protected ICallable _callBack;	
	
	private bool isDisplayTimer;
	
	/// <summary>
	/// Unix time in seconds at which the lock ends; curTime starts at GameMain.unixtime() and
	/// subSecondUpdate advances it, while oldTime marks the last second the label was refreshed.
	/// </summary>
	private long endTime;
	
	private long curTime;
	
	private long oldTime;
	

	public override void Init()
	{
		base.Init();
		// Both buttons share onClick, and the close button is told apart by its "CLOSE" param.
		btnConfirm.OnClick = new System.Action<System.Object>(onClick);
		btnClose.OnClick = new System.Action<System.Object>(onClick);
		btnClose.clickParam = "CLOSE";
		this.isDisplayTimer = false;
		btnConfirm.txt = "OK";
	}

	
	public override void DrawTitle()
	{
	}
	
	public override void DrawItem()
	{	
		this.tip.Draw();
		Icon.Draw();
		this.errorMsg.Draw();
		this.btnClose.Draw();
		this.btnConfirm.Draw();
		if (this.isDisplayTimer)
		{
			this.timerLabel.Draw();
			this.timerMsgLabel.Draw();
		}
	}
		
	public override void Update()
	{
		if (this.isDisplayTimer)
		{
			// The label is refreshed at most once per tick of curTime. Example: with endTime 90 s
			// past curTime the label shows 90 s formatted, then 89, and so on.
			if (curTime - oldTime >= 1)
			{
				if (endTime >= curTime)
				{							
					timerLabel.txt = Global.timeFormatStr(endTime-curTime);
					oldTime = curTime;
				}
				else
				{
					// After the end time passes the timer display is turned off, so this fires once.
					// A timed lock without an action simply stops counting.
					this.isDisplayTimer = false;
					if (System.Object.ReferenceEquals(_callBack, null) == false)
						this._callBack.Call(new object[0]);
				}
			}	
		}
	}
	
	public virtual void SetTip(string txt)
	{
		this.tip.txt = txt;
	}
	
	public virtual void SetMsg(string txt)
	{
		this.errorMsg.txt = txt;
	}

	
	public override void OnPush(System.Object param) 
	{
		// Centres the dialog in a 640x960 layout space, so a 500-wide dialog gets x = 70. NGUI
		// input stays off until OnPopOver turns it back on.
		rect.x = (640  - rect.width) / 2;
		rect.y = (960 - rect.height)/2; 
		NGUIMediator.EnableNGUIInput(false);
	}
	public virtual void lockScreen(bool isTimeType,long time)
	{
		
		if (isTimeType)
		{
			//lock:show timer
			this.isDisplayTimer = true;
			this.endTime = time;
			this.curTime = GameMain.unixtime();
			// Cancelling first stops a repeated lockScreen call from stacking two tickers, which
			// would advance curTime twice per second.
			CancelInvoke("subSecondUpdate");
			InvokeRepeating("subSecondUpdate", 1, 1); 
		}		
		// With both buttons hidden, only the back button or the timer can end the lock.
		this.btnClose.SetVisible(false);
		this.btnConfirm.SetVisible(false);
		
	}
	
	/// <summary>
	/// InvokeRepeating calls this by its name, so renaming it stops the countdown without any
	/// compile error.
	/// </summary>
	private void subSecondUpdate()
	{
		this.curTime +=1;
	}
	
	public virtual void SetDefault()
	{
		Datas datas = Datas.instance();
		this.btnClose.SetVisible(true);
		this.btnConfirm.SetVisible(true);
		timerMsgLabel.txt = Data.getArString("PopUpInfor.AccessGame");
		this.btnConfirm.txt = System.String.IsNullOrEmpty(Data.getArString("Common.OK_Button"))?"OK":Data.getArString("Common.OK_Button");
		this._callBack = null;
		resetLayout();
	}
	
	public virtual void setTitleY(int y)
	{
		this.title.rect.y = y;
	}
		
	public virtual void setContentRect( Rect contentRect )
	{
		this.errorMsg.rect.x = contentRect.x;
		this.errorMsg.rect.y = contentRect.y;
		// A zero width fills the dialog less the left margin on both sides: a 500-wide dialog with
		// x 30 gives 440.
		if(contentRect.width == 0)
			contentRect.width = rect.width-2*(contentRect.x);
		this.errorMsg.rect.width = contentRect.width;
		this.errorMsg.rect.height = contentRect.height;
		resetLayout();
	}

	public virtual void setLayout(int wid, int hgt)
	{
		// A non-positive width keeps the current one. repeatTimes counts the middle-body tiles
		// needed to cover the height, e.g. 400 / 100 + 1 = 5.
		if(wid <= 0)
			wid = (int)rect.width;
		rect.width = wid;
		rect.height = hgt;
		
		l_bg.rect.width = wid -  l_bg.rect.x*2;
		l_bg.rect.height = hgt - l_bg.rect.y*2;
		backLabel.rect.width = wid;
		backLabel.rect.height = hgt;
		
		rect.x = (640  - rect.width) / 2;
		rect.y = (960 - rect.height)/2; 
		layout();
		this.repeatTimes = (int)(rect.height / bgMiddleBodyPic.rect.height + 1);
	}

	public override void OnPop()
	{
		this.isDisplayTimer = false;
		base.OnPop();
	}

	public override void OnPopOver()
	{
		NGUIMediator.EnableNGUIInput(true);

	}

	protected virtual void layout()
	{
		btnClose.rect.x = rect.width - btnClose.rect.width-15;
		btnConfirm.rect.x = (rect.width - btnConfirm.rect.width)/2;
		btnConfirm.rect.y = rect.height - btnConfirm.rect.height-30;
	}

	public virtual void setAction( string str, ICallable func )
	{
	
		// Null or empty text keeps the current button label, but the callback is replaced even
		// when func is null.
		if (!System.String.IsNullOrEmpty(str)  && str != String.Empty)		
		{
			this.btnConfirm.txt = str;
		}
		this._callBack = func;
	}

	public virtual void setButtonName( string str )
	{
		this.btnConfirm.txt = str;
	}
	protected virtual void onClick(System.Object param) 
	{
		// The pop comes first, and m_bShow stays set until the fade-out ends, so a callback that
		// pushes a new error with an action has it queued and shown after the fade.
		ErrorMgr.instance().PopError();
		
		if (System.Object.ReferenceEquals(_callBack, null) == false && System.Object.Equals(param, "CLOSE") == false)
		{
			_callBack.Call(new object[0]);
		}
	}

	public override bool OnBackButton() {
		// Back acts like the close button: it pops the dialog without running the callback and
		// always reports the press as handled.
		onClick("CLOSE");
		return true;
	}
}
