/*
 * Shows the event list and its detail pane inside a NavigatorController whose root is
 * eventScrollView. Each OnPush returns to the root and builds one list item per event row,
 * choosing the series, world-boss or plain item class by eventType, with this menu as the item
 * handler. A clicked item leads to handleItemAction, which requests data from EventCenter and, in
 * the callback, opens either the world-boss menu or the detail pane. menuLeft and the back button
 * leave the detail pane.
 */
using System;
using fortress;
using fortress.eventCenter;
using UnityEngine;

public class EventCenterMenu : Menu, IEventHandler {
	public   MenuHead clone_menuHead;
	public   MenuHead g_headMenu;
	public   ScrollList eventList;
	public   ScrollView eventScrollView;
	public   EventCenterItem listItem;
	public   EventSeriesItem seriesItem;
	public   EventWorldBossItem worldBossItem;
	public   EventInfo detailInfo;
	public   EventCenterDetail eventCenterDetail;
	protected NavigatorController nc;

	private bool viewDetailFlag = false;

	public override void Init ()
	{
		base.Init ();
		eventList.Init (listItem);

		g_headMenu = (MenuHead)Instantiate (clone_menuHead);
		g_headMenu.Init ();

		nc = new NavigatorController ();
		nc.push (eventScrollView);
		
		detailInfo.Init(nc);
		
		Texture2D bgMiddleBodyTexture = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/background/ui_paper_bottom");
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite (bgMiddleBodyTexture, null);
		bgMiddleBodyPic.name = "ui_paper_bottom";
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect ("ui_paper_bottom");
		// Number of background tile copies drawn down the menu. For example, height 950 with a
		// 100-high tile gives 949 / 100 + 1 = 10.49, which truncates to 10.
		this.repeatTimes = (int)((this.rect.height - 1) / bgMiddleBodyPic.rect.height + 1);
	}

	public override void DrawBackground ()
	{
		g_headMenu.Draw ();
		DrawMiddleBg ();
		frameTop.rect = new Rect (0, 80, frameTop.rect.width, frameTop.rect.height);
		frameTop.Draw (true);
	}

	public override void DrawItem ()
	{
		nc.DrawItems();
	}

	public override void FixedUpdate ()
	{
		nc.u_FixedUpdate ();
	}

	public override void Update ()
	{
		g_headMenu.Update ();
		nc.u_Update ();
	}

	public override void OnPush (object param)
	{
		base.OnPush (param);
		viewDetailFlag = false;
		string title = string.Empty;
		
		if ( EventCenter.getInstance().crossWorldName ) {
			title = Data.getArString("CrossWorld.Build");
		} else {
			title = Datas.getArString("EventCenter.EventCenter");
		}
		
		g_headMenu.setTitle (title);
		
		frameTop.spt = TextureMgr.instance ().BackgroundSpt ();
		frameTop.rect = frameTop.spt.GetTileRect ("frame_metal_top");
		frameTop.name = "frame_metal_top";

		// Returns to the list even if the detail pane was open when the menu was last shown.
		nc.pop2Root ();		
		eventList.SetVisible(false);
		UnityScript.Lang.Array dataArray = EventCenter.getInstance().getEventListData();
		ListItem item = null;
		for( int i= 0; i < dataArray.length; i++ ) {
			HashObject curdata = dataArray[i] as HashObject;
			if (curdata != null) {
				if (Global.INT32( curdata["eventType"]) == (int)Constant.EventCenter.EventCenterType.SeriesEvent )
					item = (EventSeriesItem)Instantiate (seriesItem);
				else if (Global.INT32( curdata["eventType"]) == (int)Constant.EventCenter.EventCenterType.WORLD_KING )
				    item = (EventWorldBossItem)Instantiate (worldBossItem);
				else
					item = (EventCenterItem)Instantiate (listItem);
				
				item.Init ();
				item.handlerDelegate = this;
				item.SetRowData (curdata);
				
				// Items are only appended here; OnPopOver is where the scroll view is cleared.
				eventScrollView.addUIObject (item);
			}
		}
		eventScrollView.AutoLayout ();
	}

	public override void OnPopOver ()
	{
		eventList.Clear();
		eventCenterDetail.OnPopped();
		eventScrollView.Clear();
		UIObject.TryDestroy (g_headMenu);
		g_headMenu = null;
	}

	public override void handleItemAction(string action , object @params)
	{
		HashObject data = @params as HashObject;
		int eventId = Global.INT32( data["eventId"].Value );
		bool isCrossWorld = Global.ToBool( data["isCrossWorld"] );
		switch (action) {
		case "eventcenter_item_next":
			// World-boss events with status 1 fetch boss info and open the world-boss menu. Every
			// other case fetches the event detail and shows the detail pane.
			if ( Global.INT32(data["eventType"].Value) == (int)Constant.EventCenter.EventCenterType.WORLD_KING ) {
				int status = Global.INT32(data["status"]);
				if ( status == 1 ) 
					EventCenter.getInstance().reqGetWorldBossInfo(eventId, new DelegateCallable(OpenWorldBossMenu), isCrossWorld);
				else
				    EventCenter.getInstance().reqGetEventDetailInfo(eventId.ToString() , new DelegateCallable(ViewEventDetail), isCrossWorld );
			}
			else
				EventCenter.getInstance().reqGetEventDetailInfo(eventId.ToString() , new DelegateCallable(ViewEventDetail), isCrossWorld );
			break;
		}
	}

	protected virtual void menuLeft()
	{
		g_headMenu.leftHandler = null;
		viewDetailFlag = false;
		// Pops the pane and then unsubscribes and destroys its children. Clearing leftHandler
		// first unhooks the header's left button from this method.
		nc.pop( eventCenterDetail );
		eventCenterDetail.OnPopped();
	}

	protected virtual void ViewEventDetail()
	{
		viewDetailFlag = true;
		// Children are built and subscribed before the pane is pushed, so it has content on its
		// first draw.
		eventCenterDetail.OnPushed( EventCenter.getInstance().GetCurrentEventCenterData() );
		nc.push( eventCenterDetail );
		
		g_headMenu.leftHandler = (System.Action)menuLeft;
	}

	protected virtual void OpenWorldBossMenu(HashObject eventData)
	{
		MenuMgr.instance.PushNGUIMenuPane( NGUIMenuPaneName.WorldBossMenu, eventData);
	}

	public override bool OnBackButton ()
	{
		// Returns true only when the back press was used to leave the detail pane. Otherwise the
		// caller handles it.
		if ( this.viewDetailFlag ) {
			menuLeft();
			return true;
		}
		
		return false;
	}
}
