/*
 * Derives whether the kingdom gate building is hidden, locked or open from the player's level, and
 * whether its cross-world event is coming, running or over from a stored event window and game
 * time. UpdateBuildingState sets the building state and UpdateEventSeed sets the window. While
 * enabled, the game time controller calls OnUpdateGameTime to re-derive the event state. Changes
 * refresh the building through the city scene's level controller, and the class also shows the
 * unlock hint and opens the gate's menu or lock dialog.
 */
using UnityEngine;
using fortress.Views.Common;

namespace fortress.Map
{
	public class KingdomGateLogic : SingletonMonoBehaviour<KingdomGateLogic>, IGameTimeUpdate 
	{
		public enum BuildingState
		{
			CANT_SEE = 0x0,
			LOCK = 0x1,
			UNLOCK = 0x2,
			INVALID = 0x3
		}
		public enum EventState
		{
			EVENT_COMING = 0x0,
			EVENT_VALID = 0x1,
			EVENT_END = 0x2
		}
		public enum PlayerLvReq
		{
			CAN_SEEN = 0xA,
			UNLOCK = 0xF
		}
		/// <summary>
		/// This starts as INVALID until UpdateBuildingState runs, so OpenKingdomGateMenu opens
		/// nothing before then.
		/// </summary>
		private KingdomGateLogic.BuildingState mCurBuildState = KingdomGateLogic.BuildingState.INVALID;
		public KingdomGateLogic.BuildingState CurBuildState
		{
			get
			{
				return this.mCurBuildState;
			}
			private set
			{
				this.mCurBuildState = value;
			}
		}
		public void UpdateBuildingState()
		{
			// The player's title is only a fallback, and a non-empty game seed overrides it with
			// its xp lvl value.
			int playerLevel = SELSARENPlayer.CurrentPlayer.Title;
			HashObject gameSeed = SingletonMonoBehaviour<GUICommon>.Instance.GetGameSeed();
			if (gameSeed != null && !gameSeed.IsEmpty)
			{
				playerLevel = Global.INT32(gameSeed["xp"]["lvl"]);
			}
			// The thresholds match PlayerLvReq: level 9 gives CANT_SEE, 12 gives LOCK, and 15 or
			// more gives UNLOCK, the only branch that re-derives the event state right away.
			if (playerLevel < 10)
			{
				this.CurBuildState = KingdomGateLogic.BuildingState.CANT_SEE;
			}
			else if (playerLevel < 15)
			{
				this.CurBuildState = KingdomGateLogic.BuildingState.LOCK;
			}
			else
			{
				this.CurBuildState = KingdomGateLogic.BuildingState.UNLOCK;
				this.UpdateEventState(GameMainCS.unixtime());
			}
			this.FreshBuildingInCity();
		}
		private void FreshBuildingInCity()
		{
			// Uses the city scene's level controller rather than the current one, and nothing is
			// refreshed if that controller is not a building controller.
			ILevelController levelController = SingletonCS<LevelControllerManager>.Instance.GetLevelController(GameMainCS.CITY_SCENCE_LEVEL);
			IBuildingController buildingController = levelController as IBuildingController;
			if (buildingController != null)
			{
				buildingController.RefreshBuildingState(26);
			}
		}
		public void HintKingDomGateUnlock(int newPlayerLv)
		{
			// Fires only for a level equal to 15, the UNLOCK requirement, not for higher levels.
			if (newPlayerLv == 15)
			{
				GameObject dialogGo = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialogWithTex, null);
				ConfirmDialogWithTex dialog = dialogGo.GetComponent<ConfirmDialogWithTex>();
				dialog.SetContent(NGUIMediator.GetLocalizedString("CrossWorld.event_4"));
				dialog.HaveRightBtn(false);
				dialog.HaveCloseBtn(false);
				Texture texture = null;
				int curCityOrder = GameMainCS.GameMainInstance.CurCityOrder;
				// City order 99 takes the kingdom_gate_0 texture; otherwise race 1 takes the dwarf
				// texture and any other race takes the elf one.
				if (curCityOrder == 99)
				{
					texture = (TextureMgrCS.instance().LoadTexture("Textures/building/kingdom_gate_0") as Texture);
				}
				else
				{
					int raceId = Datas.instance().getRaceId();
					if (raceId == 1)
					{
						texture = (TextureMgrCS.instance().LoadTexture("Textures/building/dwarf_kingdom_gate_0") as Texture);
					}
					else
					{
						texture = (TextureMgrCS.instance().LoadTexture("Textures/building/elf_kingdom_gate_0") as Texture);
					}
				}
				dialog.SetMainTex(texture);
				// On OK, and only in city or field view with a building controller current, the
				// menus pop back to MainChrom and the camera moves to the slot.
				dialog.OkDelegation = delegate()
				{
					ViewState viewState = GameMainCS.GameMainInstance.GetViewState();
					if (viewState == ViewState.CITY_STATE || viewState == ViewState.FIELD_STATE)
					{
						ILevelController currentLevelController = SingletonCS<LevelControllerManager>.Instance.currentLevelController;
						if (currentLevelController != null)
						{
							IBuildingController buildingController = currentLevelController as IBuildingController;
							if (buildingController != null)
							{
								MenuMgrCS.getInstance().pop2Menu("MainChrom");
								buildingController.MoveCameraToSlot(98, true, null);
							}
						}
					}
				};
			}
		}
		private long mEventStartTime;
		public KingdomGateLogic.EventState CurEventState {
			get {
				return this.mCurEventState;
			}
			private set {
				// Refreshes the building only on a real change, so repeated game-time ticks with
				// the same state cause no refresh.
				if (value != this.mCurEventState) {
					this.mCurEventState = value;
					this.FreshBuildingInCity();
				}
			}
		}
		/// <summary>
		/// Starts as EVENT_END, so the first move to COMING or VALID triggers a refresh.
		/// </summary>
		private KingdomGateLogic.EventState mCurEventState = KingdomGateLogic.EventState.EVENT_END;
		public long EventStartTime {
			get {
				return this.mEventStartTime;
			}
			private set {
				this.mEventStartTime = value;
			}
		}
		private long mEventEndTime;
		public long EventEndTime {
			get {
				return this.mEventEndTime;
			}
			private set {
				this.mEventEndTime = value;
			}
		}
		/// <summary>
		/// The checks run in order: a building that is not UNLOCK always ends, then an end time
		/// before now ends the event, and a start after now makes it coming. For a window of 100 to
		/// 200, time 50 gives COMING, 150 gives VALID and 250 gives END.
		/// </summary>
		private void UpdateEventState(long gameTime)
		{
			if (this.mCurBuildState != KingdomGateLogic.BuildingState.UNLOCK)
			{
				this.CurEventState = KingdomGateLogic.EventState.EVENT_END;
			}
			else if (this.EventEndTime < gameTime)
			{
				this.CurEventState = KingdomGateLogic.EventState.EVENT_END;
			}
			else if (this.EventStartTime > gameTime)
			{
				this.CurEventState = KingdomGateLogic.EventState.EVENT_COMING;
			}
			else
			{
				this.CurEventState = KingdomGateLogic.EventState.EVENT_VALID;
			}
		}
		public void OpenKingdomGateMenu()
		{
			// CANT_SEE and INVALID match no case and open nothing.
			switch (this.mCurBuildState)
			{
			case KingdomGateLogic.BuildingState.LOCK:
			{
				GameObject dialogGo = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
				ConfirmDialogCS dialog = dialogGo.GetComponent<ConfirmDialogCS>();
				dialog.SetContent(NGUIMediator.GetLocalizedString("CrossWorld.event_3"));
				dialog.HaveRightBtn(false);
				dialog.HaveCloseBtn(false);
				break;
			}
			case KingdomGateLogic.BuildingState.UNLOCK:
				SingletonMonoBehaviour<GUICommon>.Instance.PushCrossWorldEvtMenu();
				break;
			}
		}
		private void OnEnable()
		{
			// If the controller singleton is absent, registration is skipped and game-time ticks
			// never reach this object.
			if (SingletonMonoBehaviour<GameTimeUpdateController>.Instance != null)
			{
				SingletonMonoBehaviour<GameTimeUpdateController>.Instance.RegistUpdate(this);
			}
		}
		private void OnDisable()
		{
			if (SingletonMonoBehaviour<GameTimeUpdateController>.Instance != null)
			{
				SingletonMonoBehaviour<GameTimeUpdateController>.Instance.UnRegistUpdate(this);
			}
		}
		public void OnUpdateGameTime(long gameTime)
		{
			this.UpdateEventState(gameTime);
		}
		public void UpdateEventSeed(HashObject crossWorldEvtVo)
		{
			// Merges all entries into one window of the earliest start and latest end, so entries
			// 100 to 200 and 150 to 300 give 100 to 300. With no entries both times become 0, so
			// any positive time reads as END.
			object[] eventEntries = Global.GetObjectValues(crossWorldEvtVo);
			if (eventEntries.Length > 0)
			{
				long earliestStart = long.MaxValue;
				long latestEnd = 0L;
				foreach (object v in eventEntries)
				{
					HashObject eventEntry = v as HashObject;
					long time = Global.INT64(eventEntry["startTime"]);
					if (time < earliestStart)
					{
						earliestStart = time;
					}
					time = Global.INT64(eventEntry["endTime"]);
					if (time > latestEnd)
					{
						latestEnd = time;
					}
				}
				this.EventEndTime = latestEnd;
				this.EventStartTime = earliestStart;
			}
			else
			{
				this.EventEndTime = 0L;
				this.EventStartTime = 0L;
			}
			// Re-derives the event state at the current time, which refreshes the building only on
			// a change, then refreshes it again in every case.
			this.OnUpdateGameTime(GameMainCS.unixtime());
			this.FreshBuildingInCity();
		}
	}
}
