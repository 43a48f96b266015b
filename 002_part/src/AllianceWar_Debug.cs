/*
 * Feeds the alliance-war controller with hand-built data so its screens can be driven from a
 * chosen phase. Each second the class forwards the game clock to the controller and checks whether
 * the public state field has changed. A change builds nested hashes of vehicle, war and siege data
 * whose timestamps sit before or after the current game time. It passes them to the controller and
 * reshows the pane. Init raises the controller's debug flag before its first QueryState, so every
 * push happens with the flag set.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using fortress.Controllers.AllianceWar;
using fortress.NetDefine;
using fortress.Views.Common;

/// <summary>
/// Setting the public state field, for example through the Unity inspector since the class is
/// serializable, picks the scenario pushed on the next second.
/// </summary>
[System.Serializable]
public class AllianceWar_Debug : GameMain_Debug {
	/// <summary>
	/// Every value except Invalid selects one case in DebugSetState; Invalid has no case there, so
	/// selecting it pushes an empty hash.
	/// </summary>
	[System.Serializable]
	public enum State
	{
		AlliWarNotice = 0,
		AlliWarSiegeNotStart = 1,
		AlliWarSieging = 2,
		AlliWarSiegeReaching = 3,
		AlliWarReward = 4,
		
		Invalid = 5
	};
	
	/// <summary>
	/// Compared against oldState once per tick, and only a difference triggers a push.
	/// </summary>
	public State state;
	/// <summary>
	/// The last state acted on; it is never read outside QueryState.
	/// </summary>
	private State oldState;
	
	/// <summary>
	/// Both fields start equal, so the first QueryState does nothing unless state holds another
	/// value by then, such as a serialized one.
	/// </summary>
	public AllianceWar_Debug ()
	{
		state = State.Invalid;
		oldState = State.Invalid;
	}
	
	protected override void Init ()
	{
		base.Init ();
		
		// Set before QueryState below, so even a push made during Init reaches a controller with
		// this flag already raised.
		AllianceWarController.Instance.IsNetDebug = true;
		QueryState ();
	}
	
	public override void UpdateSecond ()
	{
		base.UpdateSecond ();
		// Ticks the controller with the same clock DebugSetState offsets from, so the fixed
		// timestamps it built fall further behind this value as seconds pass.
		AllianceWarController.Instance.UpdateSecond (fortress.GameMainCS.gameTime);
		
		// Because state is polled here, a change takes effect on the next tick rather than at the
		// moment it is made.
		QueryState ();
	}
	
	public override void QueryState ()
	{
		if (state != oldState) {
			// oldState is recorded before the null check. A change made while nGUIPaneBase is null
			// is consumed and is not replayed once the pane exists; it only applies after state
			// changes again.
			oldState = state;
			if (nGUIPaneBase != null) {
				// The data is pushed before Show, so the pane is shown after the controller has
				// received the new scenario.
				DebugSetState (state);
				nGUIPaneBase.Show ();
			}
		}
	}
	
	/// <summary>
	/// Waits one second of scaled game time, as WaitForSeconds does, then destroys the old pane's
	/// GameObject; it does nothing unless started as a coroutine.
	/// </summary>
	public override IEnumerator DelayDestroy (NGUIPaneBase oldPane)
	{
		yield return new WaitForSeconds (1f);
		Destroy (oldPane.gameObject);
	}
	
	/// <summary>
	/// Builds a fresh HashObject with three top-level keys, awVehicleInfo, allianceWar and
	/// awarSiegeInfo, each holding nested hashes. Every timestamp is gameTime plus or minus a fixed
	/// offset, so the phase a case describes is set by which times are already past. Example: with
	/// gameTime 5000, the AlliWarNotice case gives startTime 5100, endTime 6000, rewardEndTime 6030
	/// and notifyTime 4000.
	/// </summary>
	public override void DebugSetState (State state)
	{
		HashObject hashObj = new HashObject ();
		switch (state) {
		// Here the war start and siege begin both lie ahead at gameTime + 100, while notifyTime is
		// already gameTime - 1000.
		case State.AlliWarNotice:
			// The vehicle block is the same in every case: num 4, base 5, nextUT gameTime + 100,
			// and pVehicleInfo also carries cost 50.
			hashObj ["awVehicleInfo"] = new HashObject ();
			hashObj ["awVehicleInfo"] ["aVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}});
			hashObj ["awVehicleInfo"] ["pVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}, {"cost", 50}});
		
			hashObj ["allianceWar"] = new HashObject (new Hash {{"warOpen", true}});
			hashObj ["allianceWar"] ["warInfo"] = new HashObject (new Hash {{"startTime", fortress.GameMainCS.gameTime + 100}, {"endTime", fortress.GameMainCS.gameTime + 1000}, {"rewardEndTime", fortress.GameMainCS.gameTime + 1030}, {"notifyTime", fortress.GameMainCS.gameTime - 1000}});
			hashObj ["allianceWar"] ["conf"] = new HashObject (new Hash {{"maxPerTroopCnt", 5000}});
			hashObj ["allianceWar"] ["notice"] = new HashObject (new Hash {{"underAttk", true}});
			
			hashObj ["awarSiegeInfo"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["basic"] = new HashObject (new Hash {{"fromXCoord", 100}, {"fromYCoord", 100}, {"toXCoord", 100}, {"toYCoord", 1000}, {"siegeBeginTS", fortress.GameMainCS.gameTime + 100}, {"siegeEndTS", fortress.GameMainCS.gameTime + 1000}, {"marchedEtaTS", fortress.GameMainCS.gameTime + 10000}, {"siegeSlot", 7}});
			
			hashObj ["awarSiegeInfo"] ["detail"] = new HashObject ();
			// The siege detail holds one entry under the string key "0".
			hashObj ["awarSiegeInfo"] ["detail"] ["0"] = new HashObject (new Hash {{"playerName", "dkke"}, {"fromPlayerId", 100}, {"knightId", 100}, {"knightName", 2}, {"knightStar", 2}, {"knightLevel", 10}, {"fromCityId", 2}, {"fromCityOrder", 2}, {"fromRace", 2}, {"unitCount", 1000}});
			
			break;
		// The war has started (startTime gameTime - 100), but the siege still begins later at
		// gameTime + 100.
		case State.AlliWarSiegeNotStart:
			hashObj ["awVehicleInfo"] = new HashObject ();
			hashObj ["awVehicleInfo"] ["aVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}});
			hashObj ["awVehicleInfo"] ["pVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}, {"cost", 50}});
		
			hashObj ["allianceWar"] = new HashObject (new Hash {{"warOpen", true}});
			hashObj ["allianceWar"] ["warInfo"] = new HashObject (new Hash {{"startTime", fortress.GameMainCS.gameTime - 100}, {"endTime", fortress.GameMainCS.gameTime + 1000}, {"rewardEndTime", fortress.GameMainCS.gameTime + 10000}, {"notifyTime", fortress.GameMainCS.gameTime - 1000}});
			hashObj ["allianceWar"] ["conf"] = new HashObject (new Hash {{"maxPerTroopCnt", 5000}});
			hashObj ["allianceWar"] ["notice"] = new HashObject (new Hash {{"underAttk", true}});
			
			hashObj ["awarSiegeInfo"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["basic"] = new HashObject (new Hash {{"fromXCoord", 100}, {"fromYCoord", 100}, {"toXCoord", 100}, {"toYCoord", 1000}, {"siegeBeginTS", fortress.GameMainCS.gameTime + 100}, {"siegeEndTS", fortress.GameMainCS.gameTime + 1000}, {"marchedEtaTS", fortress.GameMainCS.gameTime + 10000}, {"siegeSlot", 7}});
			
			hashObj ["awarSiegeInfo"] ["detail"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["detail"] ["0"] = new HashObject (new Hash {{"playerName", "kjee"}, {"fromPlayerId", 100}, {"knightId", 100}, {"knightName", 3}, {"knightStar", 2}, {"knightLevel", 10}, {"fromCityId", 2}, {"fromCityOrder", 2}, {"fromRace", 2}, {"unitCount", 10}});
			break;
		// War and siege are both underway: siegeBeginTS is gameTime - 100, and siegeEndTS and
		// marchedEtaTS are gameTime + 1000.
		case State.AlliWarSieging:
			hashObj ["awVehicleInfo"] = new HashObject ();
			hashObj ["awVehicleInfo"] ["aVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}});
			hashObj ["awVehicleInfo"] ["pVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}, {"cost", 50}});
		
			hashObj ["allianceWar"] = new HashObject (new Hash {{"warOpen", true}});
			hashObj ["allianceWar"] ["warInfo"] = new HashObject (new Hash {{"startTime", fortress.GameMainCS.gameTime - 100}, {"endTime", fortress.GameMainCS.gameTime + 1000}, {"rewardEndTime", fortress.GameMainCS.gameTime + 1000}, {"notifyTime", fortress.GameMainCS.gameTime - 1000}});
			hashObj ["allianceWar"] ["conf"] = new HashObject (new Hash {{"maxPerTroopCnt", 5000}});
			hashObj ["allianceWar"] ["notice"] = new HashObject (new Hash {{"underAttk", true}});
			
			hashObj ["awarSiegeInfo"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["basic"] = new HashObject (new Hash {{"fromXCoord", 100}, {"fromYCoord", 100}, {"toXCoord", 100}, {"toYCoord", 1000}, {"siegeBeginTS", fortress.GameMainCS.gameTime - 100}, {"siegeEndTS", fortress.GameMainCS.gameTime + 1000}, {"marchedEtaTS", fortress.GameMainCS.gameTime + 1000}, {"siegeSlot", 7}});
			
			hashObj ["awarSiegeInfo"] ["detail"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["detail"] ["0"] = new HashObject (new Hash {{"playerName", "sdw"}, {"fromPlayerId", 100}, {"knightId", 100}, {"knightName", 2}, {"knightStar", 2}, {"knightLevel", 10}, {"fromCityId", 2}, {"fromCityOrder", 2}, {"fromRace", 2}, {"unitCount", 10}});
			break;
		// The siege window has closed, with siegeBeginTS and siegeEndTS both at gameTime - 100,
		// while marchedEtaTS is still ahead at gameTime + 100.
		case State.AlliWarSiegeReaching:
			hashObj ["awVehicleInfo"] = new HashObject ();
			hashObj ["awVehicleInfo"] ["aVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}});
			hashObj ["awVehicleInfo"] ["pVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}, {"cost", 50}});
		
			hashObj ["allianceWar"] = new HashObject (new Hash {{"warOpen", true}});
			hashObj ["allianceWar"] ["warInfo"] = new HashObject (new Hash {{"startTime", fortress.GameMainCS.gameTime - 100}, {"endTime", fortress.GameMainCS.gameTime + 1000}, {"rewardEndTime", fortress.GameMainCS.gameTime + 1000}, {"notifyTime", fortress.GameMainCS.gameTime - 1000}});
			hashObj ["allianceWar"] ["conf"] = new HashObject (new Hash {{"maxPerTroopCnt", 5000}});
			hashObj ["allianceWar"] ["notice"] = new HashObject (new Hash {{"underAttk", true}});
			
			hashObj ["awarSiegeInfo"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["basic"] = new HashObject (new Hash {{"fromXCoord", 100}, {"fromYCoord", 100}, {"toXCoord", 100}, {"toYCoord", 1000}, {"siegeBeginTS", fortress.GameMainCS.gameTime - 100}, {"siegeEndTS", fortress.GameMainCS.gameTime - 100}, {"marchedEtaTS", fortress.GameMainCS.gameTime + 100}, {"siegeSlot", 7}});
			
			hashObj ["awarSiegeInfo"] ["detail"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["detail"] ["0"] = new HashObject (new Hash {{"playerName", "wrdd"}, {"fromPlayerId", 100}, {"knightId", 100}, {"knightName", 3}, {"knightStar", 2}, {"knightLevel", 2}, {"fromCityId", 2}, {"fromCityOrder", 2}, {"fromRace", 2}, {"unitCount", 10}});
			break;
		// The war endTime is past at gameTime - 100 while rewardEndTime lies ahead at gameTime +
		// 1000; the siege timestamps all sit at gameTime + 100.
		case State.AlliWarReward:
			hashObj ["awVehicleInfo"] = new HashObject ();
			hashObj ["awVehicleInfo"] ["aVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}});
			hashObj ["awVehicleInfo"] ["pVehicleInfo"] = new HashObject (new Hash {{"num", 4}, {"base", 5}, {"nextUT", fortress.GameMainCS.gameTime + 100}, {"cost", 50}});
		
			hashObj ["allianceWar"] = new HashObject (new Hash {{"warOpen", true}});
			hashObj ["allianceWar"] ["warInfo"] = new HashObject (new Hash {{"startTime", fortress.GameMainCS.gameTime - 100}, {"endTime", fortress.GameMainCS.gameTime - 100}, {"rewardEndTime", fortress.GameMainCS.gameTime + 1000}, {"notifyTime", fortress.GameMainCS.gameTime - 1000}});
			hashObj ["allianceWar"] ["conf"] = new HashObject (new Hash {{"maxPerTroopCnt", 5000}});
			hashObj ["allianceWar"] ["notice"] = new HashObject (new Hash {{"underAttk", true}});
			
			hashObj ["awarSiegeInfo"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["basic"] = new HashObject (new Hash {{"fromXCoord", 100}, {"fromYCoord", 100}, {"toXCoord", 100}, {"toYCoord", 1000}, {"siegeBeginTS", fortress.GameMainCS.gameTime + 100}, {"siegeEndTS", fortress.GameMainCS.gameTime + 100}, {"marchedEtaTS", fortress.GameMainCS.gameTime + 100}, {"siegeSlot", 7}});
			
			hashObj ["awarSiegeInfo"] ["detail"] = new HashObject ();
			hashObj ["awarSiegeInfo"] ["detail"] ["0"] = new HashObject (new Hash {{"playerName", "sdwe"}, {"fromPlayerId", 100}, {"knightId", 100}, {"knightName", 2}, {"knightStar", 2}, {"knightLevel", 2}, {"fromCityId", 2}, {"fromCityOrder", 2}, {"fromRace", 2}, {"unitCount", 10}});
			break;
		}
		
		// Reached for every state, including Invalid, which sends the empty HashObject because no
		// case fills it.
		AllianceWarController.Instance.DebugUpdateSeed (hashObj);
	}
}
