/*
 * Sets up an alliance details screen. Init initialises the detail view and the header, fills the
 * title and both button captions from localised strings, then refreshes the back button. Clearing
 * releases the detail view before the base composite.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class AllianceDetailCon2 : ComposedUIObj
{
	public NavigatorHead nav_head;
	public AllianceDetail detail;
	public Button btn_send;
	public Label l_bottom;
	public Button btn_GotoMap;
	public override void Init()
	{
		this.detail.Init();
		this.nav_head.Init();
		this.nav_head.titleTxt = Data.getArString("Common.Details");
		this.btn_send.txt = Data.getArString("Alliance.MessageLeader");
		this.btn_GotoMap.txt = Data.getArString("Alliance.Gotomap");
		this.nav_head.updateBackButton();
	}
	public override int Draw()
	{
		base.Draw();
		return 0;
	}
	public override void clearUIObject()
	{
		this.detail.clearUIObject();
		base.clearUIObject();
	}
	public override void DrawBackGround()
	{
	}
}
