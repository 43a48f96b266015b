using System;
using UnityEngine;

/// <summary>
/// The title bar of a screen inside a NavigatorController: titleTxt, and a back button that pops
/// the controller. The back button shows only while there is a screen to go back to
/// (updateBackButton checks again).
/// </summary>
[Serializable]
public class NavigatorHead : UIObject
{
	public Label l_title;
	public Button btn_back;
	public NavigatorController controller;
	public string titleTxt = string.Empty;

	public override void Init()
	{
		btn_back.OnClick = new Action<object>(OnBack);
		updateBackButton();
	}

	protected virtual void OnBack(object param)
	{
		if (controller != null)
			controller.pop();
		updateBackButton();
	}

	public virtual void updateBackButton()
	{
		btn_back.SetVisible(controller != null && controller.uiNumbers > 1);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		l_title.txt = titleTxt;
		l_title.Draw();
		btn_back.Draw();
		GUI.EndGroup();
		return -1;
	}
}
