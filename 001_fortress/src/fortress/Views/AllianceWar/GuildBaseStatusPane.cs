/*
 * Shows the alliance-war status of the player's guild base, switching its layout between
 * no-alliance, no-castle, pre-war countdown, war, reward and invalid phases. On first Show it lays
 * out a neutral default and requests castle data; OnReqCastleInfo stores the reply and calls Show
 * again. From then on, the phase comes from comparing the current unix time with the controller's
 * war start, war end and reward end times. OnUpdateSecond recounts the time left each second and
 * re-queries the phase when it runs out. While the siege tab reports itself visible, the same tick
 * also refreshes the siege count digits and refill countdown.
 */
using System;
using fortress.Models;
using UnityEngine;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using fortress.Views.Common;
using System.Collections.Generic;

namespace fortress.Views.AllianceWar
{
	public class GuildBaseStatusPane : AllianceWarPaneBase
	{
		/// <summary>
		/// End is only the starting value and matches no case in OnStateUpdate.
		/// </summary>
		private enum State
        {
			HaveNoAlliance,
			HaveNoCastle,
			WarNotice,
			Waring,
			WarReward,
			Invalid,
			End,
		}
		
		private State mState = State.End;
		
		public TabViewController topViewController;
		
		public TabViewBtnCtrl SiegeUnitBtn;
		public TabViewBtnCtrl reinforceUnitBtn;
		public TabViewBtnCtrl attackerBtn;
		
		public SiegeTroopPane SiegeUnitPane;
		public ReinforceTroopPane reinforceUnitPane;
		public AttackTroopPane attackerPane;
		
		public UILabel warStartTimeLab;
		public UILabel canntAttendHintLab;
		
		public UIButton guildBaseBtn;
		
		public GameObject troopInfoGo;
		public GameObject canntAttendWarGo;
		public GameObject WarStartNoticeGo;
		public GameObject bottomBarGo;
		
		/// <summary>
		/// Stays false until the first castle reply; until then Show only requests castle data
		/// instead of choosing a phase.
		/// </summary>
		private bool mCastleInited = false;
		
		public  bool isHaveAlliance = false;         
		public  bool isHaveCastle = false;		
		public  int castleXCoord;
		public  int castleYCoord;
		
		public UIButton attendSiegeBtn;
		public UITexture siegeCntTensTex;
		public UITexture siegeCntUnitsTex;
		public GameObject siegeCntInfoGo;
		public UILabel SiegeCntAddTimeLab;
		
		public AllianceWarReportView reportView;
		
		private AllianceWarRewardPane mRewardPane;
		
		/// <summary>
		/// Seconds left in the current phase, shared with the siege refill countdown, which
		/// overwrites it after the phase check; every phase except End recomputes it first on the
		/// next tick.
		/// </summary>
		private long mTimeTemp;
		
		private bool mIsSiegePaneShow = false;
		private int mSiegeCnt;
		private bool mCanAttendSiege = false;
		
		/// <summary>
		/// Subscribes only after the base registration succeeds, so a failed base call leaves none
		/// of the three events hooked.
		/// </summary>
		public override bool RegisterUIHandler ()
		{
			if( false == base.RegisterUIHandler () )
			{
				return false;
			}
			SingletonMonoBehaviour<AllianceWarController>.Instance.UIEvtManager.onReqCastleInfo += OnReqCastleInfo;
			SingletonMonoBehaviour<AllianceWarController>.Instance.UIEvtManager.onUpdateSecond += OnUpdateSecond;
			SingletonMonoBehaviour<AllianceWarController>.Instance.UIEvtManager.onUpdateSeed_ReportView+=OnUpdateSeed_ReportView;
			return true;
		}
		
		
		public override bool UnRegisterUIHandler ()
		{
			if( false == base.UnRegisterUIHandler () )
			{
				return false;
			}
			SingletonMonoBehaviour<AllianceWarController>.Instance.UIEvtManager.onReqCastleInfo -= OnReqCastleInfo;
			SingletonMonoBehaviour<AllianceWarController>.Instance.UIEvtManager.onUpdateSecond -= OnUpdateSecond;
			SingletonMonoBehaviour<AllianceWarController>.Instance.UIEvtManager.onUpdateSeed_ReportView-=OnUpdateSeed_ReportView;
			return true;
		}
		
		private void ReqCastleInfo()
		{
			SingletonMonoBehaviour<AllianceWarController>.Instance.ReqCastleInfo();
		}
		
		/// <summary>
		/// Caches the flags and coordinates read by OnStateChange, OnSiegePaneShow and the base
		/// button, then re-enters Show, which now passes the mCastleInited check.
		/// </summary>
		private void OnReqCastleInfo(AlliWarDataClass.CastleData data )
		{
			isHaveAlliance = data.isHaveAlliance;
			isHaveCastle = data.isHaveCastle;
			castleXCoord = data.castleXCoord;
			castleYCoord = data.castleYCoord;
			
			mCastleInited = true;
			Show();
		}
		
		private void OnUpdateSecond( long gameTime)
		{
			OnStateUpdate(gameTime);
		}
		
		private void ReqAttendSiege()
		{
			SiegeUnitPane.ReqAttendSiege();
		}
		
		private void OnGuildBaseBtn()
		{
			if (isHaveCastle) 
			{
				SingletonMonoBehaviour<AllianceWarController>.Instance.JumpToMapView(castleXCoord, castleYCoord);
			}
		}
		
		/// <summary>
		/// Created on first access under this pane's transform; the hide helpers check the field
		/// directly, so hiding never creates it.
		/// </summary>
		private AllianceWarRewardPane RewardPane
		{
			get
			{
				if( null == mRewardPane )
				{
					mRewardPane = NGUIItem.CreateNGUIItem( transform, AllianceWarRewardPane.ResPath ) as AllianceWarRewardPane;
				}
				return mRewardPane;
			}
		}
		private void HideRewardPane()
		{
			if( null != mRewardPane )
			{
				mRewardPane.Hide();
			}
		}
		
		private void HideAndCleanRewardPane()
		{
			if( null != mRewardPane )
			{
				mRewardPane.HideAndClean();
			}
		}
		
		private void ShowRewardPane()
		{
			RewardPane.Show();
		}
		
		
		/// <summary>
		/// Hides the siege count block and attend button before any tab reports, then lets the
		/// siege tab drive them through the two delegates.
		/// </summary>
		private void InitTab()
		{
			topViewController.AddTabPair(SiegeUnitBtn, SiegeUnitPane);
			topViewController.AddTabPair(reinforceUnitBtn, reinforceUnitPane);
			topViewController.AddTabPair(attackerBtn, attackerPane);
			
			OnSiegePaneShow(false, false);
			SiegeUnitPane.isShowDelegate = OnSiegePaneShow;
			SiegeUnitPane.canAttendSiegeDelegate = OnCanAttendSiege;
		}
		
		public override void Init ()
		{
			base.Init ();
			attendSiegeBtn.onClick = new List<EventDelegate>()
			{
				new EventDelegate( ReqAttendSiege )
			};
			
			guildBaseBtn.onClick = new List<EventDelegate>()
			{
				new EventDelegate( OnGuildBaseBtn )
			};
			
			InitTab();
		}
		
		/// <summary>
		/// Each phase counts down to its own deadline, e.g. WarNotice with start 5000 and now 4940
		/// leaves 60 seconds. The no-alliance and no-castle phases use a fixed 100 so they never
		/// re-query by themselves.
		/// </summary>
		private void OnStateUpdate(long gameTime)
		{
			switch(mState)
			{
			case State.WarNotice:
				
				mTimeTemp =SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarStartTime - gameTime;
				
				warStartTimeLab.text = String.Format( NGUIMediator.GetLocalizedString( "Alliancewar.notstart" ),
				                                     ("[ff3600]"+Global.timeMMSSStr(mTimeTemp)) );
				break;
				
			case State.Waring:
				
				mTimeTemp =SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarEndTime - gameTime;
				
				break;
				
			case State.WarReward:
				
				mTimeTemp =SingletonMonoBehaviour<AllianceWarController>.Instance.WarRewardEndTime - gameTime;
				
				break;
				
			case State.Invalid:
				
				mTimeTemp =SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarStartTime - gameTime;
				
				break;
				
			case State.HaveNoAlliance:
			case State.HaveNoCastle:
				
				mTimeTemp = 100;
				break;
			}
			
			// In Invalid, once the war start is past, this is negative on every tick, so
			// QueryState runs each second.
			if( mTimeTemp <= 0 )
			{
				QueryState();
			}
			
			// Below the maximum, the label counts down to the next added siege and keeps its last
			// text once that time has passed.
			if( mIsSiegePaneShow)
			{
				SiegeCnt = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeCnt;
				if( SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeCnt < SingletonMonoBehaviour<AllianceWarController>.Instance.MaxSiegeCnt)
				{
					mTimeTemp =SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeCntAddTime - gameTime;
					if( mTimeTemp > 0)
					{
						SiegeCntAddTimeLab.text = Global.timeMMSSStr(mTimeTemp);
					}
				}
				else
				{
					SiegeCntAddTimeLab.text = NGUIMediator.GetLocalizedString("Allw.Full");
				}
			}
		}
		
		/// <summary>
		/// The requested phase is replaced by HaveNoAlliance, then HaveNoCastle, when the castle
		/// data lacks them. The early return compares the requested phase, so the layout is still
		/// reapplied while stuck in a no-castle phase. The closing tick fills the countdown at
		/// once; if it calls QueryState, the recursion stops because the chosen phase then equals
		/// mState.
		/// </summary>
		private void OnStateChange( State state)
		{
			if( mState == state )
			{
				return;
			}
			
			mState = state;
			
			if( !isHaveAlliance )
			{
				mState = State.HaveNoAlliance;
			}
			else if( !isHaveCastle)
			{
				mState = State.HaveNoCastle;
			}
			
			switch( mState)
			{
				case State.HaveNoAlliance:
				case State.HaveNoCastle:
					NGUITools.SetActiveSelf( troopInfoGo, false);
					NGUITools.SetActive( canntAttendWarGo, true );
					NGUITools.SetActive(WarStartNoticeGo, false);
					NGUITools.SetActive( bottomBarGo, false);
				if( mState == State.HaveNoCastle )
				{
					canntAttendHintLab.text = NGUIMediator.GetLocalizedString("Allw.Cannotattend");
				}
				else{
					canntAttendHintLab.text = NGUIMediator.GetLocalizedString("Allw.noalliance");
				}
					HideRewardPane();
					break;
				case State.WarNotice:
					NGUITools.SetActiveSelf( troopInfoGo, false);
					NGUITools.SetActive( canntAttendWarGo, false );
					NGUITools.SetActive(WarStartNoticeGo, true);
					NGUITools.SetActive( bottomBarGo, true);
					HideRewardPane();
					break;
				case State.Waring:
					NGUITools.SetActiveSelf( troopInfoGo, true);
					NGUITools.SetActive( canntAttendWarGo, false );
					NGUITools.SetActive(WarStartNoticeGo, false);
					NGUITools.SetActive( bottomBarGo, true);
					HideRewardPane();
				    base.Show();
				        topViewController.ShowTab( SiegeUnitBtn, true );
					break;
				case State.WarReward:
					NGUITools.SetActiveSelf( troopInfoGo, false);
					NGUITools.SetActive( canntAttendWarGo, false );
					NGUITools.SetActive(WarStartNoticeGo, false);
					NGUITools.SetActive( bottomBarGo, false);
				    base.Show();
					// Only WarReward creates and shows the reward pane; every other phase hides
					// it.
					ShowRewardPane();
					break;
				case State.Invalid:
				default:
					NGUITools.SetActiveSelf( troopInfoGo, false);
					NGUITools.SetActive( canntAttendWarGo, false );
					NGUITools.SetActive(WarStartNoticeGo, false);
					NGUITools.SetActive( bottomBarGo, false);
					HideRewardPane();
					break;
			}
			OnUpdateSecond(GameMainCS.unixtime());
		}
		
		/// <summary>
		/// E.g. start 1000, end 2000, reward end 2500 and now 2100 falls in [end, rewardEnd) and
		/// gives WarReward; times past the reward end give Invalid.
		/// </summary>
		private void QueryState()
		{
			if( GameMainCS.unixtime() < SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarStartTime)
			{
				OnStateChange(State.WarNotice);
			}
			else if(GameMainCS.unixtime() >= SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarStartTime  && GameMainCS.unixtime() < SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarEndTime)
			{
				OnStateChange(State.Waring);
			}
			else if( GameMainCS.unixtime() >= SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarEndTime && GameMainCS.unixtime() < SingletonMonoBehaviour<AllianceWarController>.Instance.WarRewardEndTime )
			{
				OnStateChange(State.WarReward);
			}
			else
			{
				OnStateChange(State.Invalid);
			}
		}
		
		/// <summary>
		/// The attend button shows only when now is in [SiegeStartTime, JoinSiegeEndTime), the
		/// player has a castle and has not joined yet.
		/// </summary>
		private void OnSiegePaneShow( bool isShow, bool isJoinedSiege )
		{
			mIsSiegePaneShow = isShow;
			if( isShow )
			{
				NGUITools.SetActive( siegeCntInfoGo, true);
				var nowTime = GameMainCS.unixtime() ;
				
				if( nowTime >= SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeStartTime &&
				   nowTime < SingletonMonoBehaviour<AllianceWarController>.Instance.JoinSiegeEndTime && 
				   isHaveCastle )
				{
					if( isJoinedSiege )
					{
						NGUITools.SetActive( attendSiegeBtn.gameObject, false);
					}
					else
					{
						NGUITools.SetActive( attendSiegeBtn.gameObject, true);
					}
				}
				else
				{
					NGUITools.SetActive( attendSiegeBtn.gameObject, false);
				}
				SiegeCnt = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeCnt;
				OnUpdateSecond ( GameMainCS.unixtime () );
			}
			else
			{
				NGUITools.SetActive( siegeCntInfoGo, false);
				NGUITools.SetActive( attendSiegeBtn.gameObject, false);
			}
		}
		
		/// <summary>
		/// Below 10 the single digit goes in the tens slot and the units slot is hidden; below 100
		/// it splits, e.g. 37 loads icons 3 and 7. Unchanged values skip reloading, and 100 or more
		/// only updates the field.
		/// </summary>
		public int SiegeCnt
		{
			get{
				return mSiegeCnt;
			}
			private set{
				if(mSiegeCnt == value)
				{
					return;
				}
				mSiegeCnt = value;
				if( mSiegeCnt < 10)
				{
					siegeCntTensTex.mainTexture = TextureMgrCS.instance().LoadTexture("Textures/UI/icon/" + mSiegeCnt) as Texture;
					siegeCntUnitsTex.enabled = false;
					siegeCntTensTex.enabled = true;
				}
				else if( mSiegeCnt < 100)
				{
					siegeCntTensTex.mainTexture = TextureMgrCS.instance().LoadTexture("Textures/UI/icon/" + (mSiegeCnt/10)) as Texture;
					siegeCntUnitsTex.mainTexture = TextureMgrCS.instance().LoadTexture("Textures/UI/icon/" + (mSiegeCnt%10)) as Texture;
					siegeCntUnitsTex.enabled = true;
					siegeCntTensTex.enabled = true;
				}
			}
		}
		
		private void OnCanAttendSiege( bool canAttend )
		{
			NGUITools.SetActive( attendSiegeBtn.gameObject, canAttend );
		}
		
		private void InitDefaultLayout()
		{
			NGUITools.SetActiveSelf( troopInfoGo, false);
			NGUITools.SetActive(WarStartNoticeGo, false);
			NGUITools.SetActive( bottomBarGo, false);
			HideRewardPane();
		}

		/// <summary>
		/// Forcing Invalid before QueryState makes the target phase differ from mState, so
		/// reopening reapplies the layout unless an Invalid layout is already in place.
		/// </summary>
		public override void Show ()
		{
			RegisterUIHandler();
			if( false == mCastleInited )
			{
				InitDefaultLayout();
				ReqCastleInfo();
				return;
			}
			
			OnUpdateSecond( GameMainCS.unixtime());
			OnStateChange( State.Invalid );
			QueryState ();
		    
			base.Show();
		}

		public override void Hide ()
		{
			SiegeUnitPane.Hide();
			reinforceUnitPane.Hide();
			attackerPane.Hide();
			HideRewardPane();
			base.Hide();
		}

		public override void HideImmediately ()
		{
			SiegeUnitPane.HideImmediately();
			reinforceUnitPane.HideImmediately();
			attackerPane.HideImmediately();
			if( null != mRewardPane )
			{
				mRewardPane.HideImmediately();
			}
			base.HideImmediately();
		}
		
		
		public override void HideAndClean ()
		{
			SiegeUnitPane.HideAndClean();
			reinforceUnitPane.HideAndClean();
			attackerPane.HideAndClean();
			
			HideAndCleanRewardPane();
			base.Hide();
		}

		public override void CleanImmediately ()
		{
			SiegeUnitPane.CleanImmediately();
			reinforceUnitPane.CleanImmediately();
			attackerPane.CleanImmediately();
			if( null!=mRewardPane)
			{
				mRewardPane.CleanImmediately();
			}
            
			base.CleanImmediately();
		}
		
		/// <summary>
		/// Only reports with an animator id open a replay: through the MenuMgr object the current
		/// menu is popped and the replay menu pushed with that id; without that object nothing
		/// happens.
		/// </summary>
		public void OnUpdateSeed_ReportView( AlliWarDataClass.SeigeReport report)
		{
			if(!String.IsNullOrEmpty(report.AnimatorId))
			{
				GameObject mgr = GameObject.Find( "MenuMgr" );
				
				if (mgr != null)
				{
					mgr.SendMessage ("PopMenu", "");
					mgr.SendMessage ("PushMenuWithArray", new object[]{"AllianceWarReplayMenu",report.AnimatorId});
				}
			}
		}
	}//GuildBaseStatusPane
	
	
}//namespace fortress.Views.AllianceWar
