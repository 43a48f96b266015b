using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A button of the main screen's button row: its text, an icon, a badge with a count of what
/// waits behind it (shown when the count is above 0) and the "new" mark. The notice animation
/// makes the icon hop until it is stopped. The icon, badge and mark are placed inside the
/// button's rect.
/// </summary>
[Serializable]
public class ChromeButtonObj : Button
{
	public Label lblIcon;

	public Label lblCnt;

	public Label stateNew;

	public float noticeHeight = 8f;

	public float noticeSpeed = 8f;

	protected int cnt;

	protected bool noticePlaying;

	protected float noticeStart;

	public override void Init()
	{
		base.Init();
		cnt = 0;
		noticePlaying = false;
		if (stateNew != null)
			stateNew.SetVisible(false);
	}

	/// <summary>
	/// Takes "icon" (the icon's tile name), "txt" (the button's text) and "num" (the count).
	/// </summary>
	public virtual void setData(Hashtable data)
	{
		if (data["icon"] != null && lblIcon != null)
			lblIcon.TileName = data["icon"].ToString();
		if (data["txt"] != null)
			txt = data["txt"].ToString();
		if (data["num"] != null)
			SetCnt(Convert.ToInt32(data["num"]));
	}

	public virtual void SetCnt(int cnt)
	{
		this.cnt = cnt;
		if (lblCnt != null)
		{
			lblCnt.txt = cnt.ToString();
			lblCnt.SetVisible(cnt > 0);
		}
	}

	public virtual void PlayNoticeAnimation()
	{
		if (noticePlaying)
			return;
		noticePlaying = true;
		noticeStart = Time.time;
	}

	public virtual void StopNoticeAnimation()
	{
		noticePlaying = false;
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		base.Draw();
		GUI.BeginGroup(rect);
		if (lblIcon != null)
		{
			Rect iconRect = lblIcon.rect;
			if (noticePlaying)
				lblIcon.rect.y -= Mathf.Abs(Mathf.Sin((Time.time - noticeStart) * noticeSpeed)) * noticeHeight;
			lblIcon.Draw();
			lblIcon.rect = iconRect;
		}
		if (lblCnt != null && cnt > 0)
			lblCnt.Draw();
		if (stateNew != null)
			stateNew.Draw();
		GUI.EndGroup();
		return -1;
	}
}
