/*
 * Wraps a KnightBuffSubObj in a scroll view: OnPush fills it, then re-lays out and scrolls to the
 * top, while Draw and Update forward to the scroll view.
 */
using UnityEngine;
using System;

[Serializable]
public class KnightBuffPage : TabContentUIObject
{
	public ScrollView scrollView;
	public KnightBuffSubObj knightBuffSubObj;

	public override void OnPush (object param){
		knightBuffSubObj.setData(param);
		scrollView.AutoLayout();
		scrollView.MoveToTop();
	}

	public override int Draw()
	{
		GUI.BeginGroup(rect);

		scrollView.Draw();

		GUI.EndGroup();

		return 0;
	}

	public override void Update()
	{
		scrollView.Update();
	}
}
