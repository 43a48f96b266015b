/*
 * Holds several UI and data classes. PrestigeConfirmMenu confirms a building prestige: OnPush
 * stores the building, clones its next-level prefab near a fixed spot, fills two bonus rows and
 * re-aims the scene camera found by name at that spot. DrawItem then shows the camera's target
 * texture, and OnPopOver restores the saved camera settings and destroys the preview objects, so
 * OnPush and OnPopOver must pair. PrivateChatDetail queues chat messages from the server or from
 * local sends and moves them one per Update into a scroll view. The resource value objects expose
 * a spendable amount that ResourceV1 caps by a separate limit.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using fortress;
using fortress.Map;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class PrestigeConfirmMenu : PopMenu
{
	public Label l_Title;

	public Label l_Line;

	public Label l_Description;

	public Label l_Img;

	public Label l_bgImg;

	public Label l_Gain;

	public Label l_Star1;

	public Label l_Shield;

	public Label l_bgDark;

	public Label l_bgDarkTiao;

	public ScrollList scroll;

	public PrestigeDescItem item;

	public Label l_ConfirmTips;

	public Button btnCancel;

	public Button btnPrestige;

	/// <summary>
	/// Set in OnPush; every later step reads its typeId, curLevel, slotId and buildName.
	/// </summary>
	private Building.BuildingInfo m_buildingInfo;

	/// <summary>
	/// Clone of the next-level building prefab placed where the render camera looks; destroyed in
	/// OnPopOver.
	/// </summary>
	private GameObject buildingGo;

	/// <summary>
	/// Render object taken from the clone's LTMap; destroyed separately from buildingGo in
	/// OnPopOver.
	/// </summary>
	private GameObject buildingRenderData;

	private Camera renderCamera;

	private RenderTexture renderTexture;

	/// <summary>
	/// This and the next four fields hold the camera state captured in OnPush before it is
	/// reconfigured, and written back in OnPopOver.
	/// </summary>
	private Vector3 originalCameraPos;

	private Rect originalCameraRect;

	private float originalCameraSize;

	private float originalCullingMask;

	private Vector3 originalCameraEulerAngles;

	/// <summary>
	/// Spot where both the preview building and the camera are placed, away from the map's own
	/// content.
	/// </summary>
	private readonly Vector3 cameraPos = new Vector3(100f, 100f, 100f);

	private readonly Rect cameraRect = new Rect(0f, 0f, 2.2f, 1.64f);

	[NonSerialized]
	private static Rect BIMG_RECT_TALL = new Rect(47f,100f,187f,200f);

	[NonSerialized]
	private static Rect BIMG_RECT_FAT = new Rect(47f,35f,220f,250f);

	[NonSerialized]
	private static Rect BIMG_RECT_WALL = new Rect(55f,120f,220f,164f);

	/// <summary>
	/// Loads fixed texts and textures and wires the button handlers; scroll.Init(item) gives the
	/// list the row template used for each entry.
	/// </summary>
	public override void Init()
	{
		base.Init();
		l_Title.txt = fortress.Data.getArString("Common.Prestige");
		l_Gain.txt = fortress.Data.getArString("Prestige.Bonuses");
		l_Line.mystyle.normal.background = TextureMgr.instance().LoadTexture("between line",TexturePath.DECORATION);
		l_bgDark.mystyle.normal.background = TextureMgr.instance().LoadTexture("square_black2",TexturePath.DECORATION);
		l_bgDarkTiao.mystyle.normal.background = TextureMgr.instance().LoadTexture("square_black2",TexturePath.DECORATION);
		l_Shield.mystyle.normal.background = TextureConfig.instance().LoadTextureByPath("Textures/UI/Level/Shield",TextureType.SPRITE);
		btnCancel.mystyle.normal.background = TextureMgr.instance().LoadTexture("button_60_blue_normal",TexturePath.BUTTON);
		btnCancel.mystyle.onNormal.background = TextureMgr.instance().LoadTexture("button_60_blue_down",TexturePath.BUTTON);
		btnCancel.mystyle.active.background = TextureMgr.instance().LoadTexture("button_60_blue_down",TexturePath.BUTTON);
		btnPrestige.mystyle.normal.background = TextureMgr.instance().LoadTexture("button_60_blue_normal",TexturePath.BUTTON);
		btnPrestige.mystyle.onNormal.background = TextureMgr.instance().LoadTexture("button_60_blue_down",TexturePath.BUTTON);
		btnPrestige.mystyle.active.background = TextureMgr.instance().LoadTexture("button_60_blue_down",TexturePath.BUTTON);
		btnCancel.txt = fortress.Data.getArString("Common.Cancel");
		btnPrestige.txt = fortress.Data.getArString("Common.Prestige");
		btnCancel.OnClick = new Action(OnCancel);
		btnPrestige.OnClick = new Action(OnPrestige);
		scroll.Init(item);
	}

	public override void Update()
	{
		scroll.Update();
	}

	/// <summary>
	/// Later draws appear on top, so the dark backgrounds cover the preview image and lie under the
	/// text, stars, buttons and list; the preview is the camera's target texture drawn into l_Img's
	/// rect.
	/// </summary>
	public override void DrawItem()
	{
		l_Title.Draw();			
		l_Line.Draw();
		l_bgImg.Draw();
		GUI.DrawTexture(l_Img.rect,renderTexture);
		l_Description.Draw();
		l_bgDark.Draw();
		l_bgDarkTiao.Draw();
		l_Gain.Draw();
		l_ConfirmTips.Draw();
		l_Shield.Draw();
		l_Star1.Draw();
		btnCancel.Draw();
		btnPrestige.Draw();
		scroll.Draw();
	}

	public override void OnPush(object param)
	{
		// A param that is not a BuildingInfo becomes null and the method returns before touching
		// any label, list or camera.
		m_buildingInfo = (param as Building.BuildingInfo);
		if(null == m_buildingInfo)
			return;
		// Builds the preview and star icon for curLevel + 1, the level this prestige leads to.
		this._UpdateData();
		string dess = fortress.Data.getArString("Prestige.BuildingModalDesc");
		dess = dess.Replace("{0}",m_buildingInfo.buildName);
		l_Description.txt = dess;
		string tips = fortress.Data.getArString("Prestige.ModalWarning");
		tips = tips.Replace("{0}",m_buildingInfo.buildName);
		l_ConfirmTips.txt = tips;
		string lvBonus = null;
		Array radioArray = new Array();
		lvBonus = fortress.Data.getArString("Prestige.LevelXBonus");
		// Prestige tier of the current level; both rows below show tier preCurrentLevel + 1.
		HashObject preDataCurrentLevel = GDS_Building.instance().getPrestigeDataFromRealLv(m_buildingInfo.typeId,m_buildingInfo.curLevel);
		int preCurrentLevel = fortress.Global.INT32(preDataCurrentLevel["prestige"]);
		// The first row is the very next level and the second is the top level of the next tier;
		// for example at curLevel 9 in tier 1, NextLevelLimit1 is 10 and NextLevelLimit2 is the
		// highest level whose tier is 2.
		int NextLevelLimit1 = m_buildingInfo.curLevel + 1;
		int NextLevelLimit2 = GDS_Building.instance().getMaxLevelOfThisPrestige(m_buildingInfo.typeId,preCurrentLevel + 1);
		HashObject preDataNextLimit1 = GDS_Building.instance().getPrestigeDataFromRealLv(m_buildingInfo.typeId,NextLevelLimit1);
		HashObject preDataNextLimit2 = GDS_Building.instance().getPrestigeDataFromRealLv(m_buildingInfo.typeId,NextLevelLimit2);
		// The row title uses the prestige data's own "level" field, not the raw level number.
		lvBonus = lvBonus.Replace("{0}",string.Empty+preDataNextLimit1["level"].Value);
		string lvDesc = Building.instance().getNextLevelDescription(m_buildingInfo.typeId,m_buildingInfo.curLevel);
		HashObject item1 = new HashObject(new Hash{{"prestige",preCurrentLevel+1},
												{"lvBonus",lvBonus},
												{"lvDesc",lvDesc}});
		radioArray.Push(item1);
		lvBonus = fortress.Data.getArString("Prestige.LevelXBonus");
		lvBonus = lvBonus.Replace("{0}",string.Empty+preDataNextLimit2["level"].Value);
		// Mirrors the first row, where passing curLevel gives the description of curLevel + 1, so
		// NextLevelLimit2 - 1 gives the description of NextLevelLimit2.
		lvDesc = Building.instance().getNextLevelDescription(m_buildingInfo.typeId,NextLevelLimit2-1);
		HashObject item2 = new HashObject(new Hash{{"prestige",preCurrentLevel+1},
												{"lvBonus",lvBonus},
												{"lvDesc",lvDesc}});
		radioArray.Push(item2);
		scroll.SetData(radioArray);
		scroll.ResetPos();
		// The camera is looked up by name on every push; its current state is saved first so
		// OnPopOver can restore it.
		renderCamera = (GameObject.Find("TestCamera") as GameObject).GetComponent("Camera") as Camera;
		if (null != renderCamera)
		{
			originalCameraPos = renderCamera.transform.position;
			originalCameraRect = renderCamera.rect;
			originalCameraSize = renderCamera.orthographicSize;
			originalCullingMask = (float)renderCamera.cullingMask;
			originalCameraEulerAngles = renderCamera.transform.eulerAngles;

			// The preview image is whatever texture the camera already targets; this menu draws it
			// but does not create it.
			renderTexture = renderCamera.targetTexture;
			renderCamera.enabled = true;
			renderCamera.transform.eulerAngles = Vector3.zero;
			renderCamera.rect = cameraRect;
			// Cullingmask 1 is the bit for layer 0, so only objects on that layer are rendered
			// into the preview.
			renderCamera.cullingMask = 1;
			// Types 0 and 19 get a wider orthographic view and a camera raised by 0.5; every other
			// type uses size 0.82 centred on cameraPos.
			if(m_buildingInfo.typeId == 0)
			{
				renderCamera.orthographicSize = 1.2f;
				renderCamera.transform.position = cameraPos + new Vector3(0, 0.5f, 0);
			}
			else if(m_buildingInfo.typeId == 19)
			{
				renderCamera.orthographicSize = 1.0F;
				renderCamera.transform.position = cameraPos + new Vector3(0, 0.5f, 0);
			}
			else
			{
				renderCamera.orthographicSize = 0.82F;
				renderCamera.transform.position = cameraPos;
			}
		} 
	}
	
	private void _UpdateData()
	{
		if(m_buildingInfo != null)
		{
			// The prefab is asked for only when the current level controller implements
			// IBuildingController and has a provider.
			fortress.Map.IBuildingController creep = SingletonCS<LevelControllerManager>.Instance.currentLevelController as fortress.Map.IBuildingController;
			if(creep != null && creep.buildingPrefabProvider != null)
				buildingGo = creep.buildingPrefabProvider.LoadBuilding(m_buildingInfo.typeId,m_buildingInfo.curLevel+1);
			if(buildingGo != null)
			{
				// The prefab reference is replaced by its clone, placed 0.5 below and 1 ahead of
				// cameraPos; the camera's angles are zero in OnPush, so it looks along +z at it.
				buildingGo = GameObject.Instantiate(buildingGo, cameraPos + new Vector3(0, -0.5f, 1), Quaternion.identity) as GameObject;
				LTMap map = buildingGo.GetComponentInChildren<LTMap>();
				if (map != null)
				{
					map.UpdateRenderDataPosition();
					// Kept so OnPopOver can destroy it along with the clone.
					buildingRenderData = map.renderData;
                    ((UnityEngine.Object)this.buildingRenderData).name = "building_for_prestiage";
					map.ResetTintColor();
				}
			}
			
			HashObject prestigeData = GDS_Building.instance().getPrestigeDataFromRealLv(m_buildingInfo.typeId,m_buildingInfo.curLevel+1);
			int prestigeLevel1 = fortress.Global.INT32(prestigeData["prestige"]);
			string   star1FileName  = "Star";
			// Tiers below 3 pick Star plus the tier number; 3 and above clamp to Star3, so tier 5
			// loads Textures/UI/Level/Star3.
			if(prestigeLevel1  >= 3)   star1FileName = star1FileName + "3";
			else                       star1FileName = star1FileName + prestigeLevel1;
			l_Star1.SetVisible(true);
			l_Star1.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/Level/" + star1FileName) as Texture2D;

			string description = l_Description.txt;
			description.Replace("{building name}",m_buildingInfo.buildName);
			l_Description.txt = description;
		}
	}
	
	/// <summary>
	/// Requests the upgrade with the building's current level and slot, then switches straight to
	/// the MainChrom menu.
	/// </summary>
	public virtual void OnPrestige()
	{
		Building.instance().upgradeAction(m_buildingInfo.typeId,m_buildingInfo.curLevel,m_buildingInfo.slotId);
		MenuMgr.instance.SwitchMenu("MainChrom",null);
	}
	
	public virtual void OnCancel()
	{
		MenuMgr.instance.PopMenu(string.Empty);
	}
	
	/// <summary>
	/// Undoes OnPush's camera changes; the preview objects are destroyed only when a camera was
	/// found.
	/// </summary>
	public override void OnPopOver()
	{
		scroll.Clear();
		if (renderCamera)
		{
			renderCamera.transform.position = originalCameraPos;
			renderCamera.transform.eulerAngles = originalCameraEulerAngles;
			renderCamera.rect = originalCameraRect;
			renderCamera.orthographicSize = originalCameraSize;
			renderCamera.cullingMask = (int)originalCullingMask;
			renderCamera.enabled = false;

			Resources.UnloadAsset(renderTexture);
			GameObject.Destroy(buildingGo);
			GameObject.Destroy(buildingRenderData);
		}
	}

}

[System.Serializable]
public class PrestigeDescItem : ListItem
{
	public Label l_LvBonus;
	
	public Label l_DescTxt;
	
	public Label l_Star1;

	public Label l_Shield;
	
	private HashObject m_data;
	
	[NonSerialized]
	private static int X_INIT = 45;
	
	[NonSerialized]
	private static int STAR_WIDTH = 25;

	[NonSerialized]
	private static int STAR_OFFSET = 14;

	public override void Init()
	{
		l_Shield.mystyle.normal.background = TextureConfig.instance().LoadTextureByPath("Textures/UI/Level/Shield",TextureType.SPRITE);		
	}

	/// <summary>
	/// Children are drawn inside a group at this row's rect, so their rects are relative to the
	/// row.
	/// </summary>
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		l_LvBonus.Draw();
		l_DescTxt.Draw();
		l_Shield.Draw();
		l_Star1.Draw();
		GUI.EndGroup();
		return 0;
	}

	/// <summary>
	/// Expects the Hash built in OnPush, with the keys prestige, lvBonus and lvDesc.
	/// </summary>
	public override void SetRowData(object data)
	{
		m_data = data as HashObject;
		l_LvBonus.txt = m_data["lvBonus"].Value as string;
		l_DescTxt.txt = m_data["lvDesc"].Value as string;
		int prestigeLevel1 = fortress.Global.INT32(m_data["prestige"]);
		string   star1FileName  = "Star";
		if(prestigeLevel1  >= 3) star1FileName = star1FileName + "3";
		else                       star1FileName = star1FileName + prestigeLevel1;
		l_Star1.SetVisible(true);
		l_Star1.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/Level/" + star1FileName) as Texture2D;
		// Bonus text starts right of the star icon: tier 1 gives 45 + 25 + 0 + 5 = 75 and tier 3
		// gives 45 + 25 + 28 + 5 = 103.
		l_LvBonus.rect.x = X_INIT + STAR_WIDTH + (prestigeLevel1 - 1) * STAR_OFFSET + 5;
		l_DescTxt.rect.x = X_INIT;
	}
}
[System.Serializable]
public class PrivateChatDetail : SubMenu 
{
	public Button 	backBtn;
	
	public Button	backGrounBtn;
	
	public Label 	chatingWith;
	
	public Label  	chatingTargetName;
	
	public Button	chatingTargetBtn;
	
	public SimpleLabel	labelLine;
	
	public ScrollView 	chatView;
	
	/// <summary>
	/// Queue of message hashtables waiting to enter chatView; Update moves one per frame while
	/// g_isNeedUpdateMes is set.
	/// </summary>
	public Array		g_detailItem;
	
	public MessageItem detailItem;
	
	private ChatMenu	parentMenu;
	
	public int userId;
	
	public int lastChatID; // 最后一个聊天的confirmId

	private int raceId;
	
	public string chatUserName;
	
	private int allianceId;

	[NonSerialized]
	public static int GETTED_CHAT= 1;
	
	[NonSerialized]
	public static int CHAT_VIEW_HEIGHT = 532;
	
	[NonSerialized]
	public static int GETTING_CHAT= 0;
	
	[NonSerialized]
	public static float reqInterval =30f;
	
	/// <summary>
	/// Set to GETTING_CHAT when a request is sent and back to GETTED_CHAT in its success callback.
	/// </summary>
	private int getChatStatus = GETTED_CHAT;
	
	private bool g_isNeedUpdateMes = false;
	
	private float fixedReqTiming;
	
	private Hashtable curPrivateChatItem;

	public virtual bool isNeedUpdateMes
	{
		get
		{
			return g_isNeedUpdateMes;
		}
	}
	public virtual void SetNeedUpdate(bool bUpdate)
	{
		g_isNeedUpdateMes = bUpdate;
	}

	/// <summary>
	/// Must run before Draw and Update: it sets the parent used by UpdateRect and HandleBack, and
	/// resets the queue, the request status and lastChatID.
	/// </summary>
	public virtual void Init(ChatMenu parent)
	{
		active = true;
		enabled = true;
		parentMenu = parent;
		
		chatView.Init();
		chatView.clearUIObject();
		labelLine.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/between line_list_small") as Texture2D;
		labelLine.rect = new Rect(0,400,640,9);
		
		backBtn.OnClick = new Action(HandleBack);
		
		g_detailItem = new Array();
		curPrivateChatItem = null;
		chatingTargetBtn.OnClick = new Action(HandleUserInfo);
		SetVisible(true);
		
		getChatStatus = GETTED_CHAT;
		lastChatID = 0;
	}
	

	public virtual void SetDetailObj(object _data)
	{
		fixedReqTiming = 0;
		Hashtable data = _data as Hashtable;
		userId = fortress.Global.INT32(data["userid"]);
		if(fortress.Global.INT32(data["chatId"]) != 0) //不等于0给lastChatId。自己发送发ID为0
			lastChatID = fortress.Global.INT32(data["chatId"]);
		raceId = fortress.Global.INT32(data["race"]);
		chatUserName = data["username"] as string;
		chatingWith.txt		= fortress.Data.getArString("Chat.PrivateChatWith");
		chatingTargetName.txt	= chatUserName;
		allianceId = fortress.Global.INT32(data["allianceID"]);
	}

	/// <summary>
	/// Clears the view and makes the given list the new queue; its messages then appear one per
	/// Update.
	/// </summary>
	public virtual void SetDetailList(Array detailList)
	{
		ClearChat();
		g_detailItem = detailList;
		g_isNeedUpdateMes = true;
	}
	

	/// <summary>
	/// With tab 2 showing a notice the header moves from y 200 to y 268. The line sits under the
	/// background button and the view under the line, so a button of height h puts the line at 200
	/// + h and the view at 209 + h, given the line height of 9 set in Init.
	/// </summary>
	public virtual void UpdateRect()
	{
		if(parentMenu.g_selTab == 2 && parentMenu.currentNotice != null)
		{
			backBtn.rect.y = 268;
			backGrounBtn.rect.y = 268;
			labelLine.rect.y 		= backGrounBtn.rect.y + backGrounBtn.rect.height;
			chatingWith.rect.y  	= 268+10;
			chatingTargetName.rect.y  = 268+10;
			chatingTargetBtn.rect = chatingTargetName.rect;
			chatView.rect.y 		= labelLine.rect.y + labelLine.rect.height;
		}
		else
		{
			backBtn.rect.y 			= 200;
			backGrounBtn.rect.y 	= 200;
			labelLine.rect.y 		= backGrounBtn.rect.y + backGrounBtn.rect.height;
			chatingWith.rect.y  	= 200+10;
			chatingTargetName.rect.y  = 200+10;
			chatingTargetBtn.rect = chatingTargetName.rect;
			chatView.rect.y 		= labelLine.rect.y + labelLine.rect.height;
		}
		chatView.rect.height	= CHAT_VIEW_HEIGHT;
	}
	public virtual void ClearChat()
	{
		chatView.Clear();
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		
		backBtn.Draw();
		chatingWith.Draw();
		chatingTargetBtn.Draw();
		chatingTargetName.Draw();
		labelLine.Draw();
		chatView.Draw();
		
		GUI.EndGroup();
		
		return 0;
	}
	/// <summary>
	/// Needs both enabled and visible; adds at most one queued message per frame before updating
	/// the view.
	/// </summary>
	public override void Update()
	{
		if (!enabled)
			return;
		if (!visible)
			return;
		if (g_isNeedUpdateMes)
			addComponentForScrollView();
		chatView.Update();
	}
	
	private void HandleBack()
	{
		parentMenu.BackToList(userId);
	}

	
	//新しいメッセージを取得
	public virtual void addComponentForScrollView()
	{
		object item;
			
		MessageItem itemComp =null;
		if(g_detailItem.length > 0)
		{
			// Takes the oldest entry, so messages appear in the order they were queued.
			item  = g_detailItem.shift();
			
			itemComp = UnityEngine.Object.Instantiate(detailItem) as MessageItem;
			itemComp.SetRowData(item);
			chatView.addUIObject(itemComp);
			chatView.AutoLayout();
			//只有新加载到list里的条目才需要设置到最后一行。
			chatView.MoveToBottom();
			Global.Log("========== MoveToBottom()");
			
		}
		// The flag drops only when the queue is empty, so five queued messages take five frames to
		// appear.
		if(g_detailItem.length == 0)
			g_isNeedUpdateMes = false;
	}
	
	//自分と他のプレーヤーとの個人チャットを取得。

	public virtual void GetPrivateDetail(int userId,int lastestChatId)
	{
		Hashtable param;
		
		param = new Hashtable();
		param.Add("type","detail");
		param.Add("userId",userId);
		param.Add("lastChatId",lastestChatId);
		
		getChatStatus = GETTING_CHAT;
		
		Boo.Lang.ICallable callback;
		
		callback = new CallableDelegate(new Action<HashObject>(delegate (HashObject result) { 
			
			getChatStatus = GETTED_CHAT;
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
			{
				HashObject chatData = result["data"];
				
				// Each key is a chat id; the ids are sorted first, so messages are queued in id order
				// and lastChatID ends as the highest id.
				ArrayList chatIds = new ArrayList();
				foreach(DictionaryEntry entry in chatData.Table)
					chatIds.Add(Global.INT32(entry.Key));
				chatIds.Sort();
				foreach(int chatId in chatIds) //この声明を繰り返す。
				{
					lastChatID   = chatId;
					
					HashObject messageItem = null;
					string messageStr =null;
					
					// In each entry, field "0" holds the text and field "1" a timestamp, which is
					// formatted without the date.
					messageItem = result["data"][""+lastChatID];
					
					messageStr = messageItem[""+0].Value as string;
					
					// Messages from an ignored user still advance lastChatID but are not queued.
					if(!UserSetting.getInstance().isIgnoredUser(userId))
					{
						Hashtable privateChatItem;
						string timeStr;
					
						timeStr = Global.timeFormatExceptDate(Global.INT64(messageItem[""+1]));
						
						privateChatItem = new Hash {
							{"chatId",	lastChatID},
							{"username",result["displayName"].Value},
							{"userid", 	userId},
							{"race",	raceId},
							{"time",	timeStr},
							{"message",	messageStr},
							{"type", "whisper"},
							{"to", Data.getArString("Common.You")},
							{"allianceName",result["allianceName"].Value}
						};
						
						addItem(g_detailItem,privateChatItem,false);
						
						g_isNeedUpdateMes = true;
					}
				}
			}
			}));
		
		UnityNet.reqGetOne2OneChat(param,callback,new CallableDelegate(new Action<string, string>(errorFunc)));
	}

	private void errorFunc(string msg,string errorCode)
	{
		Debug.Log("GetOne2OneChatError");
	}
	
	//ローカルで仮に押させたコメントを保存する
	public virtual void addDetailItem(Hashtable messageItem)
	{
		this.addItem(g_detailItem,messageItem,false);
		
		g_isNeedUpdateMes = true;

	}
	
	/// <summary>
	/// Keeps at most 5 entries: when 5 are already queued the oldest is dropped before the push, so
	/// a burst of 8 leaves the last 5.
	/// </summary>
	private void addItem(Array _array,Hashtable messageItem,bool isForMainCrom)
	{
		int maxDataCount = 5;
		
		if(_array.length >= maxDataCount)
			_array.shift();
		_array.push(messageItem);
	}
	
	//在个人聊天界面，您点击您所会话对象的昵称，跳转到对方的玩家界面，界面同玩家界面基本相同。
	private void HandleUserInfo()
	{
		UserDetailInfo param = new UserDetailInfo();
		param.userId = userId;
		param.userName = chatUserName;
		param.allianceId = allianceId;
		param.viewFrom = UserDetailInfo.ViewFromChat;
		
		MenuMgr.instance.PushMenu("PlayerProfile", param, "trans_pop");
	}

	/// <summary>
	/// Adapts a .NET delegate to Boo's ICallable for UnityNet. Call passes the argument array to
	/// DynamicInvoke, so the count and types must match the delegate, such as one HashObject for
	/// the success callback.
	/// </summary>
	private class CallableDelegate : Boo.Lang.ICallable
	{
		private readonly Delegate target;

		public CallableDelegate(Delegate target)
		{
			this.target = target;
		}

		public object Call(object[] args)
		{
			return target.DynamicInvoke(args);
		}
	}
}
/// <summary>
/// Plain serializable data holder with no behaviour.
/// </summary>
[Serializable]
public class PropVO
{
	public int id;
	public string name;
	public string description;
	public int price;
	public int category;
	public int propNum;
	public long   expire;
}
/// <summary>
/// In this base class, available and limited both read owned, and setting limited overwrites owned.
/// </summary>
[Serializable]
public class ResourceVO : BaseVO
{
    public int id;
    /// <summary>
    /// 拥有
    /// </summary>
    public long owned;

    public string name;

    public long    selectNum;

    /// <summary>
    /// 可以用来花销的资源限制，如果大于拥有数，则可用与拥有
    /// </summary>
    public virtual long available
    {
        get { return owned; }
    }

    /// <summary>
    /// 限制指底层储量，相当于预备金但时是可以花的
    /// </summary>
    public virtual long limited
    {
        get { return owned; }
        set { owned = value; }
    }
}

[Serializable]
public class ResourceV1:ResourceVO
{
    /// <summary>
    /// 限制指底层储量，相当于预备金但时是可以花的
    /// </summary>
    public long    _limited;

    /// <summary>
    /// _limited starts equal to owned, so available begins equal to owned.
    /// </summary>
    public ResourceV1(ResourceVO res)
    {
        id = res.id;
        name = res.name;
        owned = res.owned;
        selectNum = res.selectNum;
        _limited = owned;
    }
    /// <summary>
    /// Leaves _limited at 0, so with a non-negative owned, available reads 0 until limited is set.
    /// </summary>
    public ResourceV1()
    {
        this.id = -1;
    }
    public override long available
    {
        // A non-negative _limited caps the result at owned and a negative one means no cap: with
        // owned 500, _limited 200 gives 200, 800 gives 500 and -1 gives 500.
        get { return _limited >= 0 ? (_limited <= owned ? _limited : owned) : owned; }
    }

    /// <summary>
    /// 限制指底层储量，相当于预备金
    /// </summary>
    public override long limited
    {
        get { return _limited; }
        set { _limited = value; }
    }
}
