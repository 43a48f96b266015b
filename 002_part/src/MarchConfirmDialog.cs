/*
 * Asks the player to confirm a march before it goes ahead. SetContent stores the message and the
 * callback to run. Confirm closes the dialog and then calls that callback with no arguments, while
 * cancel only closes it.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class MarchConfirmDialog : PopMenu
{
	public Button btnConfirm;
	public Button btnCancel;
	public Label m_msg;
	public Label l_img;
	Boo.Lang.ICallable func_ok;
	public override void Init()
	{
		base.Init();
		btnCancel.OnClick = new Action(close);
		btnConfirm.OnClick = new Action<object>(handlerConfirmClick);
		btnCancel.txt = Data.getArString("March.newUserDontAttack");
		btnConfirm.txt = Data.getArString("March.newUserAttackAnyways");
		l_img.useTile = true;
		l_img.tile.spt = TextureMgr.instance().ElseIconSpt();
		l_img.tile.name = "drust";
		
	}
	
	public override void OnPush (System.Object param)
	{
	}
	
	public virtual void SetContent(string msg, Boo.Lang.ICallable okFunc)
	{
		m_msg.txt = msg;
		func_ok = okFunc;
	}
	
	private void handlerConfirmClick(object param)
	{
		close();
		// A dialog with no callback set simply closes on confirm.
		if( func_ok != null )
			func_ok.Call(new object[0]);
	}
	
	public override void DrawItem()
	{
		btnClose.Draw ();
		l_img.Draw();
		m_msg.Draw();
		btnConfirm.Draw();
		btnCancel.Draw();
	}
}
