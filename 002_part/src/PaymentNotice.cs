using System;
using UnityEngine;

/// <summary>
/// The banner of a running sale at the head of the payment list: its picture and text (the
/// notice's "img" and "des") and the time the sale has left.
/// </summary>
[Serializable]
public class PaymentNotice : UIObject
{
	public Label l_img;
	public Label l_des;
	public Label l_time;
	protected Payment.Notice notice;

	public virtual void Init(Payment.Notice notice)
	{
		this.notice = notice;
		string img = notice.img ?? notice.getString("img");
		l_img.useTile = true;
		l_img.tile.spt = TextureMgr.instance().ActivitySpt();
		l_img.tile.name = img ?? string.Empty;
		l_des.txt = notice.des ?? notice.getString("des") ?? string.Empty;
		UpdateTime();
	}

	protected virtual void UpdateTime()
	{
		if (notice == null)
			return;
		notice.calcTime();
		// The blue light kind has no end, so it shows no time.
		l_time.SetVisible(notice.type != (int)NoticeType.HEART);
		l_time.txt = fortress.Global.timeFormatStr(notice.timeRemaining > 0 ? notice.timeRemaining : 0);
	}

	public override void Update()
	{
		UpdateTime();
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		l_img.Draw();
		l_des.Draw();
		l_time.Draw();
		GUI.EndGroup();
		return -1;
	}
}
