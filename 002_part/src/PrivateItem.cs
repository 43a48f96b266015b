/*
 * A private-chat list row built from a Hashtable with userid, username, race, time, message and
 * allianceName entries. SetRowData resets the row through Init, fills the labels and measures the
 * name and message with mystyle to set the row height and place the divider. UpdateRect then sets
 * the x positions for normal or edit layout. In edit mode a checkbox flips bSelect; a tap on the
 * background or the arrow opens the chat detail with the row's original data.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class PrivateItem : ListItem {
	private bool bEditMode = false;

	public Label userName;
	public Label userIcon;
	public Label newMsg;
	public Label allianceName;
	public Label newMsgLabel;
	public Label time;
	public ToggleButton opSelectCheckBox;
	public Label message;
	public Button gotoDetailChatBtn;
	public SimpleButton btnBackground;
	public SimpleLabel line;
	
	private int allianceId = 0;
	/// <summary>
	/// userId and chatUserName keep their old values when the data lacks these keys.
	/// </summary>
	public int userId = 0;
	public string chatUserName;

	public GUIStyle mystyle;
	
	private object privateData;
	
	public bool bSelect = false;
	
	public bool bNewest = false;
	
	/// <summary>
	/// peerRaceId keeps its last non-zero race, so a row whose data has race 0 keeps the previous
	/// icon.
	/// </summary>
	private int peerRaceId = 0;
	
	public virtual void SetNew(bool bNew){
		bNewest = bNew;
	}
	
	public virtual void SetEditMode(bool bEdit){
		this.bEditMode = bEdit;
		this.UpdateRect();
	}
	
	public override void Init () {
		this.opSelectCheckBox.SetVisible(false);
		// Each change of the checkbox flips bSelect, so bSelect follows the number of toggles
		// rather than reading the checkbox.
		this.opSelectCheckBox.valueChangedFunc = b => SelectItem();
		this.bEditMode = false;
		this.bSelect = false;
	}
	
	private void SelectItem() {
		this.bSelect = !this.bSelect;
	}
	
	public override void SetRowData(object data) {
		// Init clears edit mode and selection on every fill, so a filled row starts in normal
		// layout.
		Init();
		int myId = ((fortress.Data)Datas.instance()).tvuid();
		float totalHeight = 0;
		Hashtable item = data as Hashtable; 
		this.privateData = data;
		this.btnBackground.OnClick = this.handleClickGoto;
        this.gotoDetailChatBtn.OnClick = this.handleClickGoto;

        if (item["userid"] != null)
            this.userId = fortress.Global.INT32(item["userid"]);

        if (item["username"] != null)
            this.chatUserName = item["username"] as string;
		
		this.message.rect.x = 70;
		this.message.rect.width = 485;
		int raceId = Util.ToInt32(item["race"]); 
		// For the player's own messages, the local race id replaces the one in the data.
		if(this.userId == myId) raceId = ((fortress.Data)Datas.instance()).getRaceId();
    	if (raceId != 0)
    		this.peerRaceId = raceId;
    	if (this.peerRaceId == 0)
    	    this.userIcon.mystyle.normal.background = null;
    	else
    		this.userIcon.mystyle.normal.background = GetIconForRace((this.peerRaceId == 2) ? 2 : 1);
		this.userName.txt = item["username"] as string;
		this.time.txt = item["time"] as string;
		this.message.txt = item["message"] as string;
		
		
		FontMgr.SetStyleFont(this.mystyle,FontType.NUMBER2);
		this.mystyle.wordWrap = true;

		this.allianceName.txt = item["allianceName"] as string;
		// The alliance backing is cleared only when the name is exactly the empty string.
		if(!object.Equals(item["allianceName"], string.Empty)){
			this.allianceName.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/mail_Click") as Texture2D;
		}else{
			this.allianceName.mystyle.normal.background = null;
		}
		
		// The name height is measured in the NUMBER2 font with wrapping, and the message starts 15
		// px below it.
		totalHeight = this.mystyle.CalcHeight(new GUIContent(this.userName.txt),this.userName.rect.width);		
		this.userName.rect.height = totalHeight;
		
		this.message.rect.y = this.userName.rect.y + this.userName.rect.height + 15;
		
		FontMgr.SetStyleFont(this.mystyle,FontType.BODY);
		this.mystyle.wordWrap = true;

		// The message is measured in the BODY font at width 485, plus 10, with a minimum of 70;
		// text measuring 40 gives 50, which is raised to 70. The row height is the message bottom.
		totalHeight = this.mystyle.CalcHeight(new GUIContent(this.message.txt),this.message.rect.width);
		this.message.rect.height = totalHeight + 10;
		if(this.message.rect.height < 70)
			this.message.rect.height = 70;
		this.rect.height = this.message.rect.y + this.message.rect.height;
		this.btnBackground.rect.height = this.message.rect.y + this.message.rect.height;
		
		this.line.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/between line_list_small") as Texture2D;
		// The 9 px divider sits on the bottom edge of the row.
		this.line.rect = new Rect(0, this.rect.height-9, this.rect.width, 9);
		UpdateRect();
	}
	
	private void UpdateRect(){
		if(this.bEditMode){
			this.opSelectCheckBox.SetVisible(true);
			this.gotoDetailChatBtn.SetVisible(false);
			// Edit mode moves each column right by the checkbox's right edge; a checkbox at x 10
			// that is 40 wide moves them by 50. newMsg always sits 200 px right of the name.
			int offset = (int)(this.opSelectCheckBox.rect.x + this.opSelectCheckBox.rect.width);
			this.userIcon.rect.x = this.userIcon.rect.x + offset;
			this.userName.rect.x = this.userName.rect.x + offset;
			this.newMsg.rect.x = this.userName.rect.x + 200;
			this.allianceName.rect.x = this.allianceName.rect.x + offset;
			this.message.rect.x = this.message.rect.x + offset;
			this.time.rect.x = this.time.rect.x + offset;
		}else{
			this.opSelectCheckBox.SetVisible(false);
			this.gotoDetailChatBtn.SetVisible(true);
			// Normal mode restores fixed x positions, including message x 70 as set in SetRowData.
			this.userIcon.rect.x = 15;
			this.userName.rect.x = 55;
			this.newMsg.rect.x = this.userName.rect.x + 200;
			this.allianceName.rect.x = 300;
			this.message.rect.x = 70;
			this.time.rect.x = 410;
		}
	}
	
	public override void Update () {
	}
	
	public override int Draw () {
		GUI.BeginGroup(rect);
		this.userName.Draw();
		this.userIcon.Draw();
		// The new-message marker is drawn only while bNewest is set.
		if(this.bNewest)this.newMsg.Draw();
		this.allianceName.Draw();
		this.time.Draw();
		this.opSelectCheckBox.Draw();
		this.message.Draw();
		this.gotoDetailChatBtn.Draw();
		// Drawn after the other controls, so the checkbox and the arrow take their own taps first.
		this.btnBackground.Draw();
		this.line.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	private void handleClickUser(){
		//显示玩家详细信息
		if(InputText.getKeyBoard() != null)
			InputText.getKeyBoard().active = false;
		InputBox.OutInputBox_OnPop();
		UserDetailInfo detailInfo = new UserDetailInfo();
		detailInfo.userId = this.userId;
		detailInfo.userName = this.chatUserName;
		detailInfo.allianceId = this.allianceId;
		detailInfo.viewFrom = UserDetailInfo.ViewFromChat;
		MenuMgr.instance.PushMenu("PlayerProfile", detailInfo,"trans_pop");
	}
	
	private void handleClickGoto() {
		//点击后直接跳转到详细界面
		(MenuMgr.getInstance().getChatMenu() as ChatMenu).OpenPrivateDetail(privateData);
	}

	public static Texture2D GetIconForRace(int RaceId) {
    	return TextureConfig.instance().LoadLocalRaceTexture("icon_Race48", RaceId) as Texture2D;
    }
}
