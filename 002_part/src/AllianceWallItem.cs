/*
 * Renders one alliance wall message as a list row. SetRowData reads an AllianceWallItemData and
 * picks colors, icon and which buttons show by message type (1 user, 2 notice board, 3 war). It
 * then measures the wrapped name and message text to stack the labels and set the row's own
 * height. Draw paints the child controls inside the row's rect. Button clicks go to
 * handlerDelegate as one of the three action strings, with the item itself, so SetRowData must set
 * the handlers before clicks can be reported.
 */
using UnityEngine;
using System;
using fortress;

[Serializable]
public class AllianceWallItem : ListItem {
	public Label lableLine1;
	public Label lableLine2;
	public Label userName;
	public Label message;
	public Label time;
	public Label month;
	public Label iconType;
	public Label allianceName;
	public Label lEdge;
	public Button btnEdit;
	public Button btnDelete;
	
	public GUIStyle mystyle;
	public byte messageType;
	public string msgUserName;
	public int msgUserId = 0;
	public int messageId = 0;
	public byte msgAllianceTitle;
	public bool bIsAdmin = false;
	public bool bDeleteVisible = false;
	public bool bEditVisible = false;
	public Texture2D picAlliance;
	public Texture2D picChancellor;
	public Texture2D picViceChancellor;
	public Texture2D picOfficer;
	public Texture2D picDefenseMinister;
	public Texture2D picDeputyDefenseMinister;
	
	public SimpleButton btnBackground;
	
	public Color colorSelfName = new Color(0, 0.337f, 0.129f, 1);
	public Color colorSelfMessage = new Color(0.286f, 0.416f, 0.004f, 1);
	public Color colorOtherName = new Color(0.51f , 0.263f, 0f, 1);
	public Color colorOtherMessage = new Color(0.569f, 0.388f, 0.082f, 1);
	public Color colorWhisperName = new Color(0.929f, 0.322f, 0, 1);
	public Color colorWhisperMessage = new Color(0.929f, 0.459f, 0.122f, 1);
	public Color colorAllianceNoticeBoard = new Color(0.922f, 0.071f, 0.106f, 1);
	public Color colorAllianceNotice = new Color(0.492f, 0.06f, 0.036f, 1);
	public Color colorNoUser = new Color(0.49f, 0.49f, 0.49f, 1);
	public Color colorException;
	public Color warSpeakerColor;
	public Color warInfoColor;
	
	/// <summary>
	/// Action names handed to handlerDelegate.handleItemAction so the list owner can tell delete,
	/// edit and plain clicks apart.
	/// </summary>
	[NonSerialized]
	public static string ACTION_DELETE_ITEM = "alliancewall_delete_item";
	[NonSerialized]
	public static string ACTION_EDIT_ITEM = "alliancewall_edit_item";
	[NonSerialized]
	public static string ACTION_CLICK_ITEM = "alliancewall_click_item";
	
	/// <summary>
	/// Child rects are relative to the row because of the group. The background button is drawn
	/// only while the wall's keyboard is open in AllianceMenu, so row clicks reach handleClick only
	/// then.
	/// </summary>
	public override int Draw() {
		GUI.BeginGroup(rect);
		
		btnEdit.Draw();
		btnDelete.Draw();
		lableLine1.Draw();
		lEdge.Draw();
		userName.Draw();
		time.Draw();
		message.Draw();
		lableLine2.Draw();
		iconType.Draw();
		btnEdit.Draw();
		btnDelete.Draw();
		
		AllianceMenu am = MenuMgr.instance.GetMenu("AllianceMenu") as AllianceMenu;
		if(am.tab_report.wallCon.IsKeyBoardOpen())
			btnBackground.Draw();
		
		GUI.EndGroup();
		
		return 0;
	}
	public override void Update() {
		
	}
	
	public virtual void setAdmin (bool value) {
		bIsAdmin = value;
	}
	
	public virtual bool isAdmin () {
		return bIsAdmin;
	}
	
	/// <summary>
	/// Visibility and message position are reset on every call, so a row shows only the buttons and
	/// lines that this message's type and flags turn on.
	/// </summary>
	public override void SetRowData(System.Object data) {
		int myUid = ((Data)Datas.instance()).tvuid();
		float height = 0;
		
		AllianceWallItemData msgData = data as AllianceWallItemData;
		messageId = msgData.Id;
		msgUserId = msgData.UserId;
		messageType = (byte)msgData.Type;
		msgAllianceTitle = (byte)msgData.UserTitle;
		userName.txt = msgData.UserName;
		time.txt = Global.DateTime(msgData.LastUpdatedTime);
		message.txt = msgData.Message;
		bDeleteVisible = msgData.DeleteVisible;
		bEditVisible = msgData.EditVisible;
		btnBackground.OnClick = handleClick;

		//默认是false
		btnDelete.SetVisible(false);
		btnEdit.SetVisible(false);
		lableLine1.SetVisible(false);
		lableLine2.SetVisible(false);
		lEdge.SetVisible(true);
		
		//user default position
		message.rect.x = 100;
		message.rect.width = 455;
		
		// Takes the admin flag from the current alliance when one exists; otherwise bIsAdmin keeps
		// its earlier value.
		if(Alliance.getInstance() != null && Alliance.getInstance().myAlliance != null)
				bIsAdmin = Alliance.getInstance().myAlliance.isAdmin();
		
		// Any other type value leaves the label styles as they were and sets no icon.
		switch(messageType) {
			
		case 1 :  // user
				if(msgUserId == myUid) {
					userName.mystyle.normal.textColor = colorSelfName;
					message.mystyle.normal.textColor = colorSelfMessage;
					time.mystyle.normal.textColor = colorSelfName;
				} else {
					userName.mystyle.normal.textColor = colorOtherName;
					message.mystyle.normal.textColor = colorOtherMessage;
					time.mystyle.normal.textColor = colorOtherName;
				}
				if (bDeleteVisible) 
					btnDelete.SetVisible(true);
				
				// For user messages the delete handler is attached even while the button is
				// hidden; war messages attach it only when delete is visible.
				btnDelete.OnClick = (Action)handleDelete;
			
				changeIconForAlliance(msgAllianceTitle);

			break;
	
		case 2 :  //公告板  noticeboard
				
				iconType.mystyle.normal.background = picChancellor;
				message.mystyle.normal.textColor = colorAllianceNotice;
				userName.mystyle.normal.textColor = colorAllianceNoticeBoard;
				userName.txt = Data.getArString("Alliance.NoticeBoard");
				time.mystyle.normal.textColor = colorAllianceNotice;
				lableLine1.SetVisible(true);
				lableLine2.SetVisible(true);
				if (bEditVisible)
					btnEdit.SetVisible(true);
				btnEdit.OnClick = (Action)handleEdit;
			
				lEdge.SetVisible(false);
			break;
			
		case 3 :  // war
				userName.mystyle.normal.textColor = warSpeakerColor;
				message.mystyle.normal.textColor = warInfoColor;
				if (bDeleteVisible) {
					btnDelete.SetVisible(true);
					btnDelete.OnClick = (Action)handleDelete;
				}
				iconType.mystyle.normal.background = picChancellor;
			break;
			
		default:
			break;
		}
		
		FontMgr.SetStyleFont(mystyle, FontType.GAME_6);
		mystyle.wordWrap = true;
		// The name height uses the GAME_6 font. The message starts 10 below the name, and the edge
		// 10 above the message: name y 5 and height 20 give message y 35 and edge y 25.
		height = mystyle.CalcHeight(new GUIContent(userName.txt), userName.rect.width);
		userName.rect.height = height;
		message.rect.y = userName.rect.y + userName.rect.height + 10;
		lEdge.rect.y = message.rect.y - 10;
		
		FontMgr.SetStyleFont(mystyle, FontType.DEFAULT);
		mystyle.wordWrap = true;
		// The message height is the DEFAULT-font text height plus 10, with a minimum of 50: text
		// 30 gives 40, raised to 50, while text 60 gives 70.
		height = mystyle.CalcHeight(new GUIContent(message.txt), message.rect.width);
		message.rect.height = height + 10;
		if (message.rect.height < 50)
			message.rect.height = 50;
			
		// Buttons sit 65 above the message bottom; with message y 35 and height 50 they land at y
		// 20.
		btnDelete.rect.y = message.rect.y + message.rect.height - 65;
		btnEdit.rect.y = message.rect.y + message.rect.height - 65;
		
		// The edge starts 10 above the message and is 10 taller, so its bottom matches the message
		// bottom: y 25, height 60, ends at 85.
		lEdge.rect.height = message.rect.height + 10;
		
		lableLine2.rect.y = message.rect.y + message.rect.height + 2;
		
		// Notice boards end 5 below the second line. Other rows end 5 below the edge, 85 + 5 = 90
		// in the example.
		if (lableLine2.isVisible())
			rect.height = lableLine2.rect.y + lableLine2.rect.height + 5;
		else
			rect.height = lEdge.rect.y + lEdge.rect.height + 5;
	}
	
	/// <summary>
	/// Titles 1 to 5 choose a rank texture. Any other title, or an unassigned rank texture, falls
	/// back to picAlliance.
	/// </summary>
	public virtual void changeIconForAlliance(int title) {
		Texture2D icon = null;
		switch(title) {
		case 1: //CHANCELLOR :
			icon = picChancellor;
			break;
		case 2: //VICE CHANCELLOR :
			icon = picViceChancellor;
			break;
		case 3: //OFFICER :
			icon = picOfficer;
			break;
		case 4: //OFFICER DEFENSE MINISTER :
			icon = picDefenseMinister;
			break;
		case 5: //DEPUTY DEFENSE MINISTER :
			icon = picDeputyDefenseMinister;
			break;
		default :
			break;
		}
		
		if(icon == null)
			icon = picAlliance;
		iconType.mystyle.normal.background = icon;
	}
	
	void handleDelete () {
		if(handlerDelegate != null)
			handlerDelegate.handleItemAction(ACTION_DELETE_ITEM,this);
	}
	
	void handleEdit () {
		// Edit is reported only for notice board messages.
		if(messageType != 2)
			return;
		if(handlerDelegate != null) 
			handlerDelegate.handleItemAction(ACTION_EDIT_ITEM,this);
	}
	
	void handleClick() {
			handlerDelegate.handleItemAction(ACTION_CLICK_ITEM,this);
	}
	
	/// <summary>
	/// Copies the child controls, style, the first three textures and the message fields into
	/// desObject. The other rank textures, colors, btnBackground and the delete/edit visibility
	/// flags are not copied.
	/// </summary>
	public virtual void Clone(AllianceWallItem desObject)
	{
		desObject.lableLine1 = this.lableLine1;
		desObject.lableLine2 = this.lableLine2;
		desObject.userName = this.userName;
		desObject.message = this.message;
		desObject.time = this.time;
		desObject.month = this.month;
		desObject.iconType = this.iconType;
		desObject.allianceName = this.allianceName;
		desObject.lEdge = this.lEdge;
		desObject.btnEdit = this.btnEdit;
		desObject.btnDelete = this.btnDelete;
		
		desObject.mystyle = this.mystyle;
		desObject.picAlliance = this.picAlliance;
		desObject.picChancellor = this.picChancellor;
		desObject.picViceChancellor = this.picViceChancellor;
		desObject.messageType = this.messageType;
		desObject.msgUserName = this.msgUserName;
		desObject.msgUserId = this.msgUserId;
		desObject.messageId = this.messageId;
		desObject.msgAllianceTitle = this.msgAllianceTitle;
		desObject.bIsAdmin = this.bIsAdmin;
	}
}
