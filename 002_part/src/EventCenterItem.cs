/*
 * Represents one row in the event list. SetRowData reads a HashObject row and the matching
 * EventCenterData. Each Update compares the current Unix time with the row's start, end and
 * reward-end times to pick a status flag and the texts to show. SetChildVisible then sets label
 * visibility from that flag and the prize state, and ResetTextColor recolors the texts. Clicking
 * either button forwards the row to the handler delegate. SetRowData must run before the first
 * Update, which reads eventCenterData and the stored times.
 */
using System;
using UnityEngine;
using static fortress.Constant;
using fortress;
using fortress.eventCenter;

[Serializable]
public class EventCenterItem : FullClickItem {
	#region UI Control
	public Label eventName;
	public Label eventTime;
	public Label eventTimeFrame;
	public Label timeDescription;
	public Label stateDescription;
	public Label lNew;
	public Label prizeIcon;
	public Label lockIcon;
	public Label bulletLabel;
	public Label crossTips;
	#endregion

	/// <summary>
	/// Single-bit values, so one OR mask can test several states. Update assigns exactly one of
	/// them to m_statusFlag.
	/// </summary>
	private static int EVENT_NOT_READY = 1;
	private static int EVENT_STARTED  = 2;
	private static int EVENT_REWARDING = 4;
	private static int EVENT_FINISHED = 8;
	
	protected HashObject m_data;
	private long m_startTime;
	private long m_endTime;
	private long m_rewardEndTime;
	private int m_statusFlag;
	private bool m_isSeries = false;
	private bool m_hasPrize = false;
	private bool m_isEligible;
	private EventCenterData eventCenterData;
	
	/// <summary>
	/// True if any bit of flag is set. m_statusFlag is 0 until the first Update, so every test
	/// fails before then.
	/// </summary>
	public virtual bool HasStatusFlag( int flag )
	{
		return ( ( m_statusFlag & flag ) != 0 );
	}

	public override void Init ()
	{
		base.Init ();
		icon.tile.spt = TextureMgr.instance ().ItemSpt ();
		icon.useTile = true;
		
		prizeIcon.tile.spt = TextureMgr.instance().BackgroundSpt();
		prizeIcon.useTile = true;
		prizeIcon.tile.name = "Beginners-offer_gamble";
		
		btnSelect.OnClick = ViewDetail;
		btnDefault.OnClick = ViewDetail;
	}
	
	public override int Draw ()
	{
		GUI.BeginGroup (rect);

		btnDefault.Draw ();
		btnSelect.Draw ();
		eventName.Draw ();
		eventTimeFrame.Draw ();
		eventTime.Draw ();
		timeDescription.Draw ();
		stateDescription.Draw ();
		icon.Draw ();
		title.Draw ();
		lNew.Draw ();
		prizeIcon.Draw ();
		lockIcon.Draw ();
		bulletLabel.Draw ();
		crossTips.Draw ();
		
		GUI.EndGroup ();
		return 0;
	}
	
	private void SetChildVisible()
	{
		eventName.SetVisible( true );
		
		// Times are shown before and during the event, and in the reward window only when a prize
		// was won (prize 1).
		bool showTime = HasStatusFlag( EVENT_NOT_READY | EVENT_STARTED );
		if ( !showTime )
		{
			showTime = HasStatusFlag( EVENT_REWARDING );
			if( showTime)
				showTime = m_hasPrize;
		}
		
		eventTime.SetVisible(showTime);
		eventTimeFrame.SetVisible(showTime);
		timeDescription.SetVisible (showTime);
		stateDescription.SetVisible (!showTime && !HasStatusFlag(EVENT_FINISHED));
		
		icon.SetVisible( true );
		lNew.SetVisible( HasStatusFlag( EVENT_NOT_READY ) );
		prizeIcon.SetVisible( m_hasPrize  && !HasStatusFlag( EVENT_FINISHED ) );
		
		// Reads the lNew and prizeIcon visibility set just above, so this line must stay after
		// them. On other platforms the select button is hidden.
		btnSelect.SetVisible( Application.platform == RuntimePlatform.IPhonePlayer && !lNew.visible && !prizeIcon.visible );
	}

	public override void Update ()
	{
		long time = GameMain.unixtime();
		m_hasPrize = false;
		// Example with start 1000, end 2000 and reward end 3000: time 500 gives NOT_READY counting
		// down 500 seconds, 1500 gives STARTED, 2500 gives REWARDING with 500 seconds left, and
		// 3000 or later gives FINISHED.
		if(time < m_startTime)
		{
			m_statusFlag = EVENT_NOT_READY;
			timeDescription.txt = Data.getArString("EventCenter.StartsIn");
			eventTime.txt = Global.timeFormatShortStr(m_startTime - time, true);
		}
		else if (time < m_endTime)
		{
			m_statusFlag = EVENT_STARTED;
			timeDescription.txt = Data.getArString("EventCenter.EndsIn");
			eventTime.txt = Global.timeFormatShortStr(m_endTime - time, true);
			
			if ( (Constant.EventCenter.EventCenterType)eventCenterData.eventType == Constant.EventCenter.EventCenterType.WORLD_KING && Global.INT32( m_data["prize"] ) == 1 )
				m_hasPrize = true;
		}
		else if (time < m_rewardEndTime)
		{
			m_statusFlag = EVENT_REWARDING;
			// prize 0 shows a no-prize or processing text, 1 means a prize is waiting with the
			// reward-window countdown, and 2 means already claimed. Any other value leaves the
			// texts unchanged.
			if ( Global.INT32 (m_data ["prize"]) == 0) {
				string str = string.Empty;
				if ( (Constant.EventCenter.EventCenterType)eventCenterData.eventType == Constant.EventCenter.EventCenterType.WORLD_KING )
					str = "EventCenter.NoPrize";
				else if ( Global.GetString( m_data["status"] ) == "2" )
					str = "EventCenter.NoPrize";
				else
					str = "EventCenter.ProcessingResults";
				
				stateDescription.txt = Data.getArString (str);
			} else if (Global.INT32 (m_data["prize"]) == 1) {
				m_hasPrize = true;
				eventTime.txt = Global.timeFormatShortStr (m_rewardEndTime - time, true); 
				// rewardType 1 and 3 show the won-prize text, 2 and 4 show the won-slot text, and
				// any other value falls back to won-prize.
				if (Global.INT32 (m_data["rewardType"]) == 1 || Global.INT32 (m_data["rewardType"]) == 3)
				   timeDescription.txt = Data.getArString ("EventCenter.WonPrize");
				else if ( Global.INT32( m_data ["rewardType"] ) == 4 || Global.INT32 (m_data["rewardType"] ) == 2 )
				   timeDescription.txt = Data.getArString ("EventCenter.WonSlot");
				else
					timeDescription.txt = Data.getArString ("EventCenter.WonPrize");
			} else if (Global.INT32 (m_data["prize"]) == 2)
				stateDescription.txt = Data.getArString ("EventCenter.AlreadyClaimed");
		}
		else
			m_statusFlag = EVENT_FINISHED;
		
		SetChildVisible();
		ResetTextColor();
	}

	/// <summary>
	/// The EventCenterData looked up by eventId supplies the eligibility and text color used below
	/// and in Update.
	/// </summary>
	public override void SetRowData(object _data)
	{
		m_data = _data as HashObject;
		eventCenterData = EventCenter.getInstance().GetEventCenterData( Global.INT32 ( m_data["eventId"] ) );
		eventName.txt = m_data ["name"].Value as string;
		InitCrossWorldTips(m_data);
		InitIconImage(m_data);
		m_startTime = Global.INT64 (m_data["startTime"]);
		m_endTime = Global.INT64 (m_data["endTime"]);
		m_rewardEndTime = Global.INT64 (m_data["rewardEndTime"]);
		
		// A missing or non-positive seriesId means the row is not part of a series, which hides
		// the bullet label.
		this.m_isSeries = m_data["seriesId"] != null && Global.INT32( m_data["seriesId"]) > 0 ;
		m_isEligible = eventCenterData.eligible;
		bulletLabel.SetVisible( m_isSeries );
		lockIcon.SetVisible( !m_isEligible );
		ResetTextColor();
	}
	
	/// <summary>
	/// Cross-world rows use the crossworld backgrounds, show the cross-world tip and size icon and
	/// lock to 90. Other rows use the standard backgrounds at 80.
	/// </summary>
	protected virtual void InitCrossWorldTips( HashObject m_data )
	{
		bool crossWorld = false;
		crossWorld = Global.ToBool( m_data["isCrossWorld"] );
		if( crossWorld )
		{
			btnDefault.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture( "Textures/UI/decoration/bg_event_list_crossworld" );
			btnDefault.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture( "Textures/UI/decoration/bg_event_list_crossworld_down" );
			crossTips.SetVisible(true);
			crossTips.txt = Data.getArString("CrossWorld.event_2");
			icon.rect.width = 90;
			icon.rect.height = 90;
			
			lockIcon.rect.width = 90;
			lockIcon.rect.height = 90;
		}else{
			btnDefault.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture( "Textures/UI/decoration/event_tiao" );
			btnDefault.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture( "Textures/UI/decoration/event_tiao_down" );
			crossTips.SetVisible(false);
			icon.rect.width = 80;
			icon.rect.height = 80;
			
			lockIcon.rect.width = 80;
			lockIcon.rect.height = 80;
		}
	}
	
	protected virtual void InitIconImage( HashObject m_data )
	{		
		// The tile name is set first. The two gear images then switch the icon from the tile sheet
		// to a separately loaded gear texture.
		icon.tile.name = Datas.instance().FixIconImageName( m_data ["image"].Value as string ) ;
		
		if ( "GearUpgrade".Equals( m_data ["image"].Value ) ) {
			icon.useTile = false;
			icon.Background = TextureMgr.instance().LoadTexture( "enhanceBtn" , TexturePath.GEAR );
		} else if ( "GearEnhance".Equals( m_data ["image"].Value ) ) {
			icon.useTile = false;
			icon.Background = TextureMgr.instance().LoadTexture( "upgradeBtn" , TexturePath.GEAR );
		}
	}
	
	private void ResetTextColor()
	{
		Color curColor = EventCenterUiHelper.GetTextColor(eventCenterData);
		eventName.SetTextColor( curColor );
		timeDescription.SetTextColor( curColor );
		stateDescription.SetTextColor( curColor );
	}
	
	protected virtual void ViewDetail()
	{
		if( handlerDelegate != null) {
			// Copies the number in bulletLabel into the event data before handing the row to the
			// handler as action eventcenter_item_next.
			eventCenterData.seriesIndex = Global.INT32( bulletLabel.txt );
			
			handlerDelegate.handleItemAction( "eventcenter_item_next" , m_data);
		}
	}
}
