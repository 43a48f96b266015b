/*
 * A settings screen listing blocked users (tab 0) or ignored chat users (tab 1) with remove
 * buttons, plus an alliance-invitation switch on tab 0. displayInfor requests the active tab's
 * list from UserSetting, and successGetDataList either fills the scroll list or shows an empty
 * notice. Each row reads the tab from the open UserSettingMenu to know which removal to call, and
 * a successful removal reloads the list. The invitation switch is loaded from the seed on push and
 * written back on pop.
 */
using System;
using System.Collections;
using UnityEngine;

using fortress;

[Serializable]
public class UserSettingItem : ListItem
{
	public Button removeBtn;
	public Label userName;
	public Label divideLine;
	private int userId;
	private int listType;
	
	public override void SetRowData(System.Object data)
	{
		// The tab index is read when the row is bound, from the menu registered as
		// "UserSettingMenu", so each row follows whichever tab was active when its data arrived.
		listType = (MenuMgr.getInstance().GetMenu("UserSettingMenu") as UserSettingMenu).getListType();
		// Each row's data is a Hashtable with "uid" and "name" entries.
		userId = Global.INT32((data as Hashtable)["uid"]);
		userName.txt = (data as Hashtable)["name"] as string;
		
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		userName.Draw();
		removeBtn.Draw();
		divideLine.Draw();
		GUI.EndGroup();
		return 0;	
	}
	
	void handleClick()
	{
		// List type 0 removes the user from the block list and 1 from the ignore list; any other
		// value does nothing.
		if(listType == 0)
		{
			UserSetting.getInstance().removeBlockUser(userId, new DelegateCallable(successFunc));
		}
		else if(listType == 1)
		{
			UserSetting.getInstance().removeIgnoreUser(userId, new DelegateCallable(successFunc));
		}
	}
	
	private void successFunc(object data)
	{
		// After the toast, the current tab is reloaded so the removed user drops out of the list.
		MenuMgr.instance.PushMessage(fortress.Data.getArString("Settings.UserToast"));
		(MenuMgr.getInstance().GetMenu("UserSettingMenu") as UserSettingMenu).displayInfor();
	}
	
	public override void Init()
	{
		userName.Init();
		divideLine.Init();
		removeBtn.Init();
		removeBtn.OnClick = new Action(handleClick);
		removeBtn.txt = fortress.Data.getArString("Settings.UserRemove");
	}
}

[Serializable]
public class UserSettingMenu : Menu
{
	public ScrollList scrollList;
	public MenuHead menuHead;
	public MenuHead clone_menuHead;
	public ToolBar toolBar;
	public UserSettingItem userSettingItem;
	public Label bgMiddleBodyTop;
	public Label bgBottom;
	public Label noUserSetting;
	
	public ComposedUIObj invitation;
	public Label invitationBg;
	public SoundItem invitationRecvEnable;
	private int barIndex;
	private bool isDisPlay;
	
	public override void Init()
	{
		
		// The header is cloned from a template, and OnPopOver destroys this copy.
		menuHead = GameObject.Instantiate(clone_menuHead) as MenuHead;
		menuHead.Init();
		toolBar.Init();
		bgMiddleBodyTop.Init();
		bgBottom.Init();
		scrollList.Init(userSettingItem);
		
		noUserSetting.txt = fortress.Data.getArString("Settings.UserBlockNone");
		
		toolBar.indexChangedFunc = indexChangeFunction;
		toolBar.toolbarStrings = new string[]{fortress.Data.getArString("Settings.UserBlock"), fortress.Data.getArString("Settings.UserChat")};
		
		bgMiddleBodyTop.useTile = true;
		bgMiddleBodyTop.tile.spt = TextureMgr.instance().BackgroundSpt();
		bgMiddleBodyTop.tile.name = "frame_metal_top";
		
		Texture2D bkttomMid = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(bkttomMid, null);
		bgMiddleBodyPic.name = "ui_paper_bottom";
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		// The number of tile repeats needed to cover the menu height, computed as a ceiling
		// division: a height of 960 and a tile height of 100 give (959/100)+1 = 10.59, which
		// truncates to 10.
		repeatTimes = (int)((rect.height - 1) / bgMiddleBodyPic.rect.height + 1);
		
		bgBottom.useTile = true;
		bgBottom.tile.spt = TextureMgr.instance().BackgroundSpt();
		bgBottom.tile.name = "small_bar_bottom";
		bgBottom.drawTileByGraphics = true;

		invitationBg.useTile = true;
		invitationBg.tile.spt = TextureMgr.instance().BackgroundSpt();
		invitationBg.tile.name = "tool bar_bottom";
		invitationBg.drawTileByGraphics = true;

		invitationRecvEnable.l_text.txt = fortress.Data.getArString("Alliance.AllowInvitations");
		invitationRecvEnable.b_switch.OnClick = new Action<object>(RecvEnable_Click);
		invitationRecvEnable.b_switch.textOn = fortress.Data.getArString("Settings.On");
		invitationRecvEnable.b_switch.textOff = fortress.Data.getArString("Settings.Off");
	}
	
	private void indexChangeFunction(int _value)
	{
		barIndex = _value;
		displayInfor();
	}

	public static bool IsAllianceAllowInvitations()
	{
		var root_node = GameMain.instance().getSeed();
		// A stored s2 of true means invitations are refused, so the result is its negation.
		return !Util.ToBool(root_node["playerSettings"]["s2"]);
	}

	public override void OnPop()
	{
		// A switch change is committed only when the menu pops, and only if it differs from the
		// seed.
		if(IsAllianceAllowInvitations() != invitationRecvEnable.b_switch.on)
		{
			var root_node = GameMain.instance().getSeed();
			// Stores s2 as 1 when the switch is off, matching the negation in
			// IsAllianceAllowInvitations.
			root_node["playerSettings"]["s2"] = new HashObject(Global.Bool2INT(!invitationRecvEnable.b_switch.on));

			// After the write above, IsAllianceAllowInvitations equals the switch, so the server
			// gets "1" for off and "0" for on; the response is ignored.
			UnityNet.ChangeUserSetting("2", !IsAllianceAllowInvitations() ? "1" : "0", delegate(HashObject data) {
			}, null);
		}
		base.OnPop();
	}
		
	public override void OnPush(System.Object param)
	{
		// param must be a Hashtable whose "barIndex" entry selects the starting tab.
		barIndex = Global.INT32((param as Hashtable)["barIndex"]);
		isDisPlay = false;
		menuHead.setTitle(fortress.Data.getArString("Settings.UserSettings"));
		toolBar.selectedIndex = barIndex;
		displayInfor();
		invitationRecvEnable.b_switch.SetOn(IsAllianceAllowInvitations());
	}
	
	public virtual int getListType()
	{
		return barIndex;
	}
	
	public virtual void displayInfor()
	{
		scrollList.Clear();
		// The list arrives later through the callback and stays cleared until then. On tab 0 the
		// list ends at the top of the invitation panel, and on tab 1 it runs to y = 960.
		if(barIndex == 0)
		{
			UserSetting.getInstance().getBlockUserList(new DelegateCallable(successGetDataList));
			scrollList.rect.height = invitation.rect.y - scrollList.rect.y;
		}
		else if(barIndex == 1)
		{
			UserSetting.getInstance().getIgnoreUserList(new DelegateCallable(successGetDataList));
			scrollList.rect.height = 960 - scrollList.rect.y;
		}
	}
	
	private void successGetDataList(UnityScript.Lang.Array arr)
	{
		// An empty result shows the "none" label and leaves the list empty, since displayInfor has
		// already cleared it.
		if(arr.length == 0)
			isDisPlay = true;
		else
		{
			isDisPlay = false;
			scrollList.SetData(arr);
			scrollList.ResetPos();
		}
	}
	
	public override void Update()
	{
		scrollList.Update();
		menuHead.updateGold();
	}
	
	public override void DrawItem()
	{
		if(isDisPlay)
			noUserSetting.Draw();
		scrollList.Draw();
		toolBar.Draw();
 		if(barIndex == 0)
			invitation.Draw();
	}
	
	public override void DrawBackground()
	{
		// The background is painted only on Repaint events, which skips layout and input passes.
		if (Event.current.type != EventType.Repaint)
			return;
		
		DrawMiddleBg();
		bgMiddleBodyTop.Draw();
	}
	
	public override void DrawTitle()
	{
		menuHead.Draw();
	}
	
	public virtual void RecvEnable_Click(object param)
	{
	}
	
	public override void OnPopOver()
	{
		scrollList.Clear();
		UIObject.TryDestroy(menuHead);
		menuHead = null;
	}
}
