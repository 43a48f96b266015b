/*
 * Fills the detail pane's title block from EventCenter's current event: name, descriptions, icon,
 * lock state, cross-world layout and series labels. It refreshes on update notifications for that
 * event. The help button opens the rules menu with the event's second description, prefixed by a
 * troop-kill level notice when one applies. The goal button opens the goal menu with the current
 * detail info.
 */
using System;
using fortress;
using fortress.eventCenter;
using UnityEngine;

[Serializable]
public class EventDetailEventTitle : ComposedUIObj, IEventDataUpdateDelegate {
	public   Button btn_Help;
	public   Label eventName;
	public   Label eventDesc;
	public   Label icon;
	public   Label lockIcon;
	public   Label seriesDesc;
	public   Label seriesTitle;
	public   Label seriesIndex;
	public   Label titleBg;
	public   Label crossTips;
	
	public   Button btn_goal;
	private EventCenterData eventData;
	
	public override void Init()
	{
		// Series labels start hidden. OnDataUpdateSeries only ever shows them, so they stay
		// visible across later updates until Init runs again.
		seriesDesc.visible = false;
		seriesIndex.visible = false;
		seriesTitle.visible = false;
		
		if ( lockIcon )
			lockIcon.visible = false;

		OnDataUpdate();
		btn_Help.OnClick = OpenHelpMenu;

		// The cast makes the check use Unity's object equality, which also treats destroyed
		// objects as null.
		if ( (UnityEngine.Object)null != btn_goal )
			btn_goal.OnClick = OpenGoalMenu;
	}

	/// <summary>
	/// Updates for other events are ignored, unless the last OnDataUpdate cached no eventData.
	/// </summary>
	public virtual void onDataUpdatedDelegate( int eventId )
	{
		if ( eventData == null || eventData.eventId == eventId )
			OnDataUpdate();
	}

	protected virtual void OnDataUpdate()
	{
		eventData = EventCenter.getInstance().GetCurrentEventCenterData();
		
		if(eventData != null)
		{
			if( btn_goal != null )
				btn_goal.SetVisible( (Constant.EventCenter.RewardType)eventData.rewardType == Constant.EventCenter.RewardType.Special );
			
			// Cross-world events get the crossworld title background at x 16.78 and width 605, the
			// cross-world tip and 90-sized icons. Other events use the standard background at
			// width 638 and 80-sized icons.
			if ( eventData.isCrossWorld ) {
				titleBg.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/bg_event_detail_crossworld");
				titleBg.rect.x = 16.78f;
				titleBg.rect.width = 605;
				titleBg.rect.height = 174;
				crossTips.SetVisible(true);
				crossTips.txt = Data.getArString("CrossWorld.event_2");
				icon.rect.width = 90;
				icon.rect.height = 90;
				
				lockIcon.rect.width = 90;
				lockIcon.rect.height = 90;
				
			} else {
				titleBg.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/Quests_tiao_horizon");
				titleBg.rect.x = 0.0f;
				titleBg.rect.width = 638;
				titleBg.rect.height = 174;
				crossTips.SetVisible(false);
				icon.rect.width = 80;
				icon.rect.height = 80;
				
				lockIcon.rect.width = 80;
				lockIcon.rect.height = 80;
			}
			
			eventName.txt = eventData.name;
			eventName.SetTextColor(EventCenterUiHelper.GetTextColor(eventData));
			eventDesc.txt = eventData.desc1;
			eventDesc.SetTextColor(EventCenterUiHelper.GetTextColor(eventData));
			icon.TileName = Datas.instance().FixIconImageName( eventData.image );
			
			// Same gear-image override as the list rows: these two names replace the tile icon
			// with a loaded gear texture.
			if ( "GearUpgrade" == eventData.image ) {
				icon.useTile = false;
				icon.Background = TextureMgr.instance().LoadTexture( "enhanceBtn" , TexturePath.GEAR );
			} else if ( "GearEnhance" == eventData.image) {
				icon.useTile = false;
				icon.Background = TextureMgr.instance().LoadTexture( "upgradeBtn" , TexturePath.GEAR );
			}
			
			if ( lockIcon)
				lockIcon.visible = !eventData.eligible;
			
			OnDataUpdateSeries();
		}
	}
	
	private void OnDataUpdateSeries()
	{
		// seriesId 0 means no series. The index label appears only when the series' own event data
		// is found, and the tips appear only while the event cannot claim its reward.
		int seriesId = eventData.seriesEventData.seriesId;
		if ( seriesId != 0 )
		{
			EventCenterData seriesEventData = EventCenter.getInstance().GetEventCenterData(seriesId);
			if ( null != seriesEventData )
			{
				seriesIndex.txt = string.Empty + eventData.seriesIndex;
				seriesIndex.visible = true;
				
				if ( !EventCenterUiHelper.CanEventClaimReward( eventData ) )
				{
					seriesDesc.txt = Data.getArString("EventCenter.SeriesEventTips");
					seriesDesc.visible = true;
				}
			}
		}
	}
	
	
	private void OpenHelpMenu()
	{
		string msg = string.Empty;
		// troopKillLevel 1 uses a fixed notice, and a level above 1 uses a notice formatted with
		// the level (for example 3). A level of 0 or below adds nothing before desc2.
		if( eventData.troopKillLevel == 1 )
			msg = Datas.getArString("TroopKillHelp.LevelNotice2") + "\n";
		else if ( eventData.troopKillLevel > 1 )
			msg = string.Format(Datas.getArString("TroopKillHelp.LevelNotice1"), eventData.troopKillLevel) + "\n";
		
		msg = msg + eventData.desc2;
		MenuMgr.getInstance().PushMenu("EventRulesMenu" , msg , "trans_pop" );
	}
	
	private void OpenGoalMenu()
	{
		HashObject detailInfoData = EventCenter.getInstance().getCurEventDetailInfo();
		MenuMgr.getInstance().PushMenu("EventGoalMenu" , detailInfoData , "trans_pop");
	}
}
