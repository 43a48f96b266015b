/*
 * A badge label that shows a count and draws nothing while the count is zero or below.
 */
using UnityEngine;

[System.Serializable]
public class NotifyBug : Label
{

	int notifyCnt = 0;

	public override int Draw ()
	{
		if (!visible || notifyCnt <= 0) {
			return 0;
		}
		GUI.Label (rect, txt, mystyle);
		return -1;
	}
	
	public virtual void SetCnt (int cnt)
	{
		notifyCnt = cnt;
		// The text is rebuilt on each set, so the shown number always matches notifyCnt.
		txt = "" + notifyCnt;
	}
	
	public virtual int GetCnt ()
	{
		return notifyCnt;
	}
		
}
