/*
 * Fills the pop-up's title, message and OK button from localized strings on Init, and clicking OK
 * asks MenuMgr to pop a menu.
 */
using UnityEngine;

[System.Serializable]
public class Download : PopMenu
{
	public Label 	message;
	public Button 	btnConfirm;
	
	public override void Init ()
	{
		base.Init();
		btnConfirm.txt 	= fortress.Data.getArString("Common.OK_Button");
		message.txt		= fortress.Data.getArString("Loading.Download_Message");
		title.txt		= fortress.Data.getArString("Loading.Download_Title");
		btnConfirm.OnClick 		= new System.Action(delegate(){
			MenuMgr.instance.PopMenu("");
		});
		
	}
	
	public override void DrawItem ()
	{
		message.Draw();
		btnConfirm.Draw();
	}

}
