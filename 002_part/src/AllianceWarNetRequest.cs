/*
 * Wraps the alliance-war server calls: each request method builds a parameter Hash naming an
 * action, sends it with UnityNet.reqWWW to a server script, and parses the reply inside a
 * callback. Replies are checked through their "ok" flag. Parsed values are copied into
 * AlliWarDataClass objects and handed to the matching On... handler on the AllianceWarController
 * singleton. Some requests pass an error callback that looks up a localized "Error.err_" string
 * and pushes it to ErrorMgr, and they treat error code 132 as an empty result instead. The class
 * keeps no fields, so every value a reply needs is captured by its callback, and
 * ParseItemAlliHonorRankData is the one shared parsing helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using fortress;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using Array = UnityScript.Lang.Array;
using Hash = Boo.Lang.Hash;
using ICallable = Boo.Lang.ICallable;

/// <summary>
/// Stateless implementation of IAllianceWarNetRequest; every call is fire-and-forget, and results
/// arrive later through the controller's handlers or the optional callbacks.
/// </summary>
[Serializable]
public class AllianceWarNetRequest : fortress.Controllers.AllianceWar.IAllianceWarNetRequest
{
	public AllianceWarNetRequest()
	{
	}
	/// <summary>
	/// Asks allianceCastle.php for the castle state. The controller gets a CastleData on success,
	/// on a non-ok reply and on error code 132, but not on other errors.
	/// </summary>
	public virtual void ReqCastleInfo()
	{
		string url = "allianceCastle.php";
		Hash @params = new Hash();
		@params.Add("_ac", "castleInfo");
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			// The defaults mean "in an alliance, no castle", so a non-ok reply or a missing
			// currentInfo still reports that shape to the controller.
			AlliWarDataClass.CastleData castleData = new AlliWarDataClass.CastleData();
			castleData.isHaveAlliance = true;
			castleData.isHaveCastle = false;
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				HashObject hashObject = result["data"];
				// A castle exists only when data is present and currentInfo is both non-null and
				// non-empty; only then are the coordinates read.
				if (hashObject != null && !RuntimeServices.EqualityOperator(hashObject["currentInfo"], null) && !hashObject["currentInfo"].IsEmpty)
				{
					castleData.isHaveCastle = true;
					castleData.castleXCoord = Global.INT32(hashObject["currentInfo"]["xcoord"]);
					castleData.castleYCoord = Global.INT32(hashObject["currentInfo"]["ycoord"]);
				}
			}
			SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqCastleInfo(castleData);
		}), (ICallable)new CompilerGenerated.ErrorCallable(delegate(string errMsg, string errCode)
		{
			// Error code 132 is reported to the controller as isHaveAlliance false. Any other code
			// only shows a localized message when one exists for "Error.err_" plus the code, and
			// the controller is not notified.
			if (Global.INT32(errCode) == 132)
			{
				AlliWarDataClass.CastleData noAllianceData = new AlliWarDataClass.CastleData();
				noAllianceData.isHaveAlliance = false;
				noAllianceData.isHaveCastle = false;
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqCastleInfo(noAllianceData);
			}
			else
			{
				string errorMessage = fortress.Data.getArString("Error.err_" + errCode);
				if (errorMessage != null)
				{
					ErrorMgr.instance().PushError(string.Empty, errorMessage);
				}
			}
		}));
	}
	/// <summary>
	/// Fetches the current siege and the troops committed to it from allianceSiege.php. No error
	/// callback is passed, and the controller is called only when the reply is ok.
	/// </summary>
	public virtual void ReqSiegeInfo()
	{
		string url = "allianceSiege.php";
		Hash @params = new Hash();
		@params.Add("_ac", "getSiege");
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				AlliWarDataClass.SiegeData siegeData = new AlliWarDataClass.SiegeData();
				HashObject hashObject = result["data"];
				// A null or empty "siege" entry leaves siegeIsValid false, and every siege field
				// stays at its default. The troop details below are parsed in either case.
				if (!RuntimeServices.EqualityOperator(hashObject["siege"], null) && !hashObject["siege"].IsEmpty)
				{
					siegeData.siegeIsValid = true;
					HashObject siegeHash = hashObject["siege"];
					siegeData.siegeFromXCoord = Global.INT32(siegeHash["fromXCoord"]);
					siegeData.siegeFromYCoord = Global.INT32(siegeHash["fromYCoord"]);
					siegeData.siegeAttackXCoord = Global.INT32(siegeHash["toXCoord"]);
					siegeData.siegeAttackYCoord = Global.INT32(siegeHash["toYCoord"]);
					siegeData.siegeAttackCityName = Global.ToString(siegeHash["defendCityName"]);
					// The three timestamps are read as 64-bit values, while the slot, the vehicle
					// count and the next-add time are read as 32-bit values.
					siegeData.siegeStartTime = Global.INT64(siegeHash["siegeBeginTS"]);
					siegeData.siegeEndTime = Global.INT64(siegeHash["siegeEndTS"]);
					siegeData.siegeMarchEndTime = Global.INT64(siegeHash["marchedEtaTS"]);
					siegeData.siegeSlot = Global.INT32(siegeHash["siegeSlot"]);
					siegeData.siegeCnt = Global.INT32(siegeHash["aVehicleNum"]);
					siegeData.siegeCntAddTime = Global.INT32(siegeHash["aVehicleNextUT"]);
				}
				else
				{
					siegeData.siegeIsValid = false;
				}
				if (!RuntimeServices.EqualityOperator(hashObject["detail"], null) && !hashObject["detail"].IsEmpty)
				{
					// "detail" is a keyed table. Only its values are used, and each one is coerced
					// to HashObject when needed before being read.
					Array details = (Array)(System.Array)Global.GetObjectValues(hashObject["detail"]);
					for (int i = 0; i < details.length; i++)
					{
						object entry = details[i];
						if (!(entry is HashObject))
						{
							entry = RuntimeServices.Coerce(entry, typeof(HashObject));
						}
						HashObject detail = (HashObject)entry;
						AlliWarDataClass.SiegeTroopData siegeTroopData = new AlliWarDataClass.SiegeTroopData();
						siegeTroopData.playerName = Global.ToString(detail["playerName"]);
						siegeTroopData.playerId = Global.INT32(detail["fromPlayerId"]);
						siegeTroopData.knightId = Global.INT32(detail["knightId"]);
						siegeTroopData.knightName = Global.INT32(detail["knightName"]);
						siegeTroopData.starLev = Global.INT32(detail["knightStar"]);
						siegeTroopData.knigthLev = Global.INT32(detail["knightLevel"]);
						siegeTroopData.cityId = Global.INT32(detail["fromCityId"]);
						siegeTroopData.cityOrder = Global.INT32(detail["fromCityOrder"]);
						siegeTroopData.raceId = Global.INT32(detail["fromRace"]);
						siegeTroopData.troopAmount = Global.INT32(detail["unitCount"]);
						// When unitCount is zero or below, the amount is rebuilt from per-unit
						// fields named "unit" + typeId + "Count" for each type in GDS_Troop's unit
						// list. Example: unitCount 0 with unit1Count 50 and unit4Count 30 gives
						// 80. Fields missing from the reply are skipped.
						if (siegeTroopData.troopAmount <= 0)
						{
							Array unitsList = GDS_Troop.instance().GetUnitsList();
							int length = unitsList.length;
							for (int j = 0; j < length; j++)
							{
								int typeId = ((Barracks.TroopInfo)unitsList[j]).typeId;
								if (!RuntimeServices.EqualityOperator(detail["unit" + typeId + "Count"], null))
								{
									siegeTroopData.troopAmount += Global.INT32(detail["unit" + typeId + "Count"]);
								}
							}
						}
						// Troops are added to siegeData.troops in the order GetObjectValues
						// returns them.
						siegeData.troops.Add(siegeTroopData);
					}
				}
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqSiegeInfo(siegeData);
			}
		}), (ICallable)null);
	}
	/// <summary>
	/// Starts a siege against allianceId. Only the target alliance id goes to the server;
	/// siegeToCityName is handed to the controller together with the reply's data.
	/// </summary>
	public virtual void ReqStartSiege(int allianceId, string siegeToCityName, Action<bool> callback)
	{
		string url = "allianceSiege.php";
		Hash @params = new Hash();
		@params.Add("_ac", "start");
		@params.Add("toAllianceId", allianceId);
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqStartSiege(result["data"], siegeToCityName);
			}
			// The optional callback runs for ok and non-ok replies alike and receives the raw "ok"
			// value, while the controller hears only about successes.
			if (callback != null)
			{
				callback(RuntimeServices.UnboxBoolean(result["ok"].Value));
			}
		}), (ICallable)null);
	}
	/// <summary>
	/// Commits a knight and troops to the siege from the current city. The request uses a Hashtable
	/// indexer, so repeated unit ids overwrite one another instead of throwing.
	/// </summary>
	public virtual void ReqAttendSiege(int knightId, List<int> troop)
	{
		Hashtable @params = new Hash();
		@params["_ac"] = "siege";
		@params["knightId"] = knightId;
		@params["cid"] = GameMain.instance().getCurCityId();
		// troopData is filled from the local player and city before sending, so the same object
		// reaches the controller on success, on a non-ok reply and on error.
		AlliWarDataClass.SiegeTroopData troopData = new AlliWarDataClass.SiegeTroopData();
		troopData.playerName = SELSARENPlayer.CurrentPlayer.Name;
		troopData.playerId = (int)SELSARENPlayer.CurrentPlayer.Tvuid;
		troopData.knightId = knightId;
		troopData.cityId = GameMain.instance().getCurCityId();
		troopData.cityOrder = GameMain.instance().getCurCityOrder();
		troopData.knightName = Global.INT32(General.instance().getKnightName(knightId, troopData.cityId));
		troopData.raceId = fortress.Data.Instance().getRaceId();
		// troop is a flat list of pairs, unit type id then count, so it needs an even length.
		// Example: [3, 100, 5, 20] sends u3="100" and u5="20" and gives troopAmount 120.
		for (int i = 0; i < troop.Count; i += 2)
		{
			@params["u" + troop[i]] = string.Empty + troop[i + 1];
			troopData.troopAmount += troop[i + 1];
		}
		UnityNet.reqWWW("allianceSiege.php", (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAttendSiege(true, troopData);
				// After a successful commit the knight's general status in the current city is set
				// to 10.
				General.instance().setGeneralStatus(GameMain.instance().getCurCityId(), knightId, 10);
			}
			else
			{
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAttendSiege(false, troopData);
			}
			// The march menu is popped on both reply paths and in the error callback, so the menu
			// closes however the request ends.
			MenuMgr.instance.PopMenu("MarchMenu");
		}), (ICallable)new CompilerGenerated.ErrorCallable(delegate(string errMsg, string errCode)
		{
			string errorMessage = fortress.Data.getArString("Error.err_" + errCode);
			if (errorMessage != null)
			{
				ErrorMgr.instance().PushError(string.Empty, errorMessage);
			}
			SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAttendSiege(false, troopData);
			MenuMgr.instance.PopMenu("MarchMenu");
		}));
	}
	/// <summary>
	/// Recalls the troop sent by troopData's knight. Only a successful reply notifies the
	/// controller, which always receives true here, and then sets that knight's general status to
	/// 1.
	/// </summary>
	public virtual void ReqRecallSiegeTroop(AlliWarDataClass.SiegeTroopData troopData)
	{
		string url = "allianceSiege.php";
		Hash @params = new Hash();
		@params.Add("_ac", "recall");
		@params.Add("knightId", troopData.knightId);
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqRecallSiegeTroop(RuntimeServices.UnboxBoolean(result["ok"].Value), troopData);
				General.instance().setGeneralStatus(GameMain.instance().getCurCityId(), troopData.knightId, 1);
			}
		}), (ICallable)null);
	}
	/// <summary>
	/// Lists reinforcements for the player's alliance and current city. The reply's data values
	/// become an array of the same length, in reply order, which the controller receives on success
	/// only.
	/// </summary>
	public virtual void ReqEnforceTroops(int page)
	{
		string url = "allianceWar.php";
		Hash @params = new Hash();
		@params.Add("_ac", "getReinforceList");
		@params.Add("aid", Alliance.getInstance().MyAllianceId);
		@params.Add("cid", GameMain.instance().getCurCityId());
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				Array entries = (Array)(System.Array)Global.GetObjectValues(result["data"]);
				AlliWarDataClass.AlliReinForceData[] reinforcements = new AlliWarDataClass.AlliReinForceData[entries.length];
				for (int i = 0; i < entries.length; i++)
				{
					object entry = entries[i];
					if (!(entry is HashObject))
					{
						entry = RuntimeServices.Coerce(entry, typeof(HashObject));
					}
					HashObject hashObject = (HashObject)entry;
					reinforcements[i] = new AlliWarDataClass.AlliReinForceData();
					reinforcements[i].fromPlayerName = Global.ToString(hashObject["playerName"]);
					reinforcements[i].fromPlayerId = Global.INT32(hashObject["playerId"]);
					reinforcements[i].fromXCoord = Global.INT32(hashObject["x"]);
					reinforcements[i].fromYCoord = Global.INT32(hashObject["y"]);
					reinforcements[i].fromRace = Global.INT32(hashObject["race"]);
				}
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqEnforceTroops(reinforcements);
			}
		}), (ICallable)null);
	}
	/// <summary>
	/// Buys an alliance attack vehicle. bought becomes true only when the reply is ok and carries a
	/// non-empty pVehicleInfo, and only then does the controller get the new count, the maximum and
	/// the next auto-add time.
	/// </summary>
	public virtual void ReqBuyAlliAttackCnt(Action<bool> callback)
	{
		string url = "allianceWar.php";
		Hash @params = new Hash();
		@params.Add("_ac", "buyVehicle");
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			bool bought = false;
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				HashObject hashObject = result["pVehicleInfo"];
				if (hashObject != null && !hashObject.IsEmpty)
				{
					AlliWarDataClass.BuyPAttackCntRetData buyPAttackCntRetData = new AlliWarDataClass.BuyPAttackCntRetData();
					buyPAttackCntRetData.curCnt = Global.INT32(hashObject["num"]);
					buyPAttackCntRetData.maxCnt = Global.INT32(hashObject["base"]);
					buyPAttackCntRetData.nextAutoAddTime = Global.INT32(hashObject["nextUT"]);
					SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqBuyAlliAttackCnt(buyPAttackCntRetData);
					bought = true;
				}
			}
			// The callback is told false for a non-ok reply and for a reply without vehicle info.
			if (callback != null)
			{
				callback(bought);
			}
		}), (ICallable)null);
	}
	/// <summary>
	/// Lists incoming attacks on the alliance for the current city. For each entry it parses the
	/// header fields, the attacker's research levels and the nested troop counts.
	/// </summary>
	public virtual void ReqAttackers(int page)
	{
		string url = "allianceWar.php";
		Hash @params = new Hash();
		@params.Add("_ac", "getIncomingAttack");
		@params.Add("aid", Alliance.getInstance().MyAllianceId);
		@params.Add("cid", GameMain.instance().getCurCityId());
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				Array entries = (Array)(System.Array)Global.GetObjectValues(result["data"]);
				AlliWarDataClass.CommingAttackData[] attackers = new AlliWarDataClass.CommingAttackData[entries.length];
				// The two lists are shared across entries. They are cleared at the start of each
				// entry and copied out with ToArray, so every attacker ends up with its own
				// arrays.
				List<AlliWarDataClass.ResearchData> researchList = new List<AlliWarDataClass.ResearchData>();
				List<AlliWarDataClass.TroopData> troopList = new List<AlliWarDataClass.TroopData>();
				for (int i = 0; i < entries.length; i++)
				{
					object entry = entries[i];
					if (!(entry is HashObject))
					{
						entry = RuntimeServices.Coerce(entry, typeof(HashObject));
					}
					HashObject hashObject = (HashObject)entry;
					attackers[i] = new AlliWarDataClass.CommingAttackData();
					attackers[i].arrivalTime = Global.INT64(hashObject["arrivalTime"]);
					attackers[i].marchType = Global.INT32(hashObject["marchType"]);
					attackers[i].attackerUserName = Global.ToString(hashObject["attackerUserName"]);
					attackers[i].attackerAllyName = Global.ToString(hashObject["attackerAllyName"]);
					attackers[i].attackerCityName = Global.ToString(hashObject["attackerCityName"]);
					attackers[i].fromAllianceLev = Global.INT32(hashObject["fromAllianceLv"]);
					attackers[i].troopSum = Global.INT32(hashObject["troop_sum"]);
					attackers[i].fromAllianceId = Global.INT32(hashObject["fromAllianceId"]);
					attackers[i].fromPlayerId = Global.INT32(hashObject["fromPlayerId"]);
					attackers[i].fromXCoord = Global.INT32(hashObject["fromXCoord"]);
					attackers[i].fromYCoord = Global.INT32(hashObject["fromYCoord"]);
					attackers[i].toAllianceId = Global.INT32(hashObject["toAllianceId"]);
					attackers[i].toXCoord = Global.INT32(hashObject["toXCoord"]);
					attackers[i].toYCoord = Global.INT32(hashObject["toYCoord"]);
					// fromAlliCastleLev is set only when "castle" is present and non-empty, and
					// otherwise keeps its default.
					if (!RuntimeServices.EqualityOperator(hashObject["castle"], null) && !hashObject["castle"].IsEmpty)
					{
						attackers[i].fromAlliCastleLev = Global.INT32(hashObject["castle"]["lv"]);
					}
					researchList.Clear();
					// A missing "tech" table gives an empty key array, so the loop below does not
					// run and research becomes an empty array.
					object techKeysValue = (hashObject["tech"] != null) ? (object)_Global.GetObjectKeys(hashObject["tech"]) : new object[0];
					if (!(techKeysValue is Array))
					{
						techKeysValue = RuntimeServices.Coerce(techKeysValue, typeof(Array));
					}
					Array techKeys = (Array)techKeysValue;
					for (int j = 0; j < techKeys.length; j++)
					{
						AlliWarDataClass.ResearchData researchData = new AlliWarDataClass.ResearchData();
						// Research keys are "t" followed by the id, so splitting on 't' and taking
						// the second part gives the id. Example: "t12" splits into "" and "12",
						// giving researchId 12 with the level taken from that key's value.
						researchData.researchId = Global.INT32(((string)techKeys[j]).Split('t')[1]);
						researchData.researchLev = Global.INT32(hashObject["tech"][(string)techKeys[j]]);
						researchList.Add(researchData);
					}
					attackers[i].research = researchList.ToArray();
					troopList.Clear();
					// "troop" is two levels deep: group key, then unit key, then amount. Groups
					// whose value is null contribute no units.
					object troopKeysValue = (hashObject["troop"] != null) ? (object)_Global.GetObjectKeys(hashObject["troop"]) : new object[0];
					if (!(troopKeysValue is Array))
					{
						troopKeysValue = RuntimeServices.Coerce(troopKeysValue, typeof(Array));
					}
					Array troopKeys = (Array)troopKeysValue;
					for (int k = 0; k < troopKeys.length; k++)
					{
						object unitKeysValue;
						if (hashObject["troop"][(string)troopKeys[k]] != null)
						{
							HashObject troopTable = hashObject["troop"];
							object troopKey = troopKeys[k];
							if (!(troopKey is string))
							{
								troopKey = RuntimeServices.Coerce(troopKey, typeof(string));
							}
							unitKeysValue = _Global.GetObjectKeys(troopTable[(string)troopKey]);
						}
						else
						{
							unitKeysValue = new object[0];
						}
						if (!(unitKeysValue is Array))
						{
							unitKeysValue = RuntimeServices.Coerce(unitKeysValue, typeof(Array));
						}
						Array unitKeys = (Array)unitKeysValue;
						for (int l = 0; l < unitKeys.length; l++)
						{
							AlliWarDataClass.TroopData troopData = new AlliWarDataClass.TroopData();
							// Unit keys are "u" followed by the type id. Example: "u7" gives
							// troopId 7. Every unit takes the entry's fromRace, so all troops of
							// one attacker share a race.
							troopData.troopId = Global.INT32(((string)unitKeys[l]).Split('u')[1]);
							troopData.amount = Global.INT32(hashObject["troop"][(string)troopKeys[k]][(string)unitKeys[l]]);
							troopData.raceId = Global.INT32(hashObject["fromRace"]);
							troopList.Add(troopData);
						}
					}
					attackers[i].troops = troopList.ToArray();
				}
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAttackers(attackers);
			}
		}), (ICallable)null);
	}
	/// <summary>
	/// Builds one honor-ranking row. "reward" is indexed without a null check, so the row data must
	/// carry it. A missing "alliance" or "user" section yields an empty reward array instead of
	/// null, so readers can iterate without checks.
	/// </summary>
	public virtual AlliWarDataClass.ItemAlliHonorRankData ParseItemAlliHonorRankData(HashObject data)
	{
		AlliWarDataClass.ItemAlliHonorRankData itemAlliHonorRankData = new AlliWarDataClass.ItemAlliHonorRankData();
		itemAlliHonorRankData.rank = Global.INT32(data["rank"]);
		itemAlliHonorRankData.allianceName = Global.ToString(data["name"]);
		itemAlliHonorRankData.score = Global.INT32(data["score"]);
		HashObject reward = data["reward"];
		itemAlliHonorRankData.rewards = new AlliWarDataClass.AlliRankAwardData();
		if (reward["alliance"] != null)
		{
			// Each reward value is coerced to HashObject. Its "id" becomes the icon id and its
			// "num" becomes the count, in the order GetObjectValues returns them.
			Array allianceRewards = (Array)(System.Array)Global.GetObjectValues(reward["alliance"]);
			itemAlliHonorRankData.rewards.alliReward = new AlliWarDataClass.ItemRewardData[allianceRewards.length];
			HashObject allianceReward = null;
			for (int i = 0; i < allianceRewards.length; i++)
			{
				object allianceEntry = allianceRewards[i];
				if (!(allianceEntry is HashObject))
				{
					allianceEntry = RuntimeServices.Coerce(allianceEntry, typeof(HashObject));
				}
				allianceReward = (HashObject)allianceEntry;
				itemAlliHonorRankData.rewards.alliReward[i] = new AlliWarDataClass.ItemRewardData();
				itemAlliHonorRankData.rewards.alliReward[i].iconId = Global.INT32(allianceReward["id"]);
				itemAlliHonorRankData.rewards.alliReward[i].num = Global.INT32(allianceReward["num"]);
			}
		}
		else
		{
			itemAlliHonorRankData.rewards.alliReward = new AlliWarDataClass.ItemRewardData[0];
		}
		if (reward["user"] != null)
		{
			Array userRewards = (Array)(System.Array)Global.GetObjectValues(reward["user"]);
			itemAlliHonorRankData.rewards.personalReward = new AlliWarDataClass.ItemRewardData[userRewards.length];
			HashObject userReward = null;
			for (int j = 0; j < userRewards.length; j++)
			{
				object userEntry = userRewards[j];
				if (!(userEntry is HashObject))
				{
					userEntry = RuntimeServices.Coerce(userEntry, typeof(HashObject));
				}
				userReward = (HashObject)userEntry;
				itemAlliHonorRankData.rewards.personalReward[j] = new AlliWarDataClass.ItemRewardData();
				itemAlliHonorRankData.rewards.personalReward[j].iconId = Global.INT32(userReward["id"]);
				itemAlliHonorRankData.rewards.personalReward[j].num = Global.INT32(userReward["num"]);
			}
		}
		else
		{
			itemAlliHonorRankData.rewards.personalReward = new AlliWarDataClass.ItemRewardData[0];
		}
		return itemAlliHonorRankData;
	}
	/// <summary>
	/// Requests the alliance honor ranking for event 5. curPage and maxPage come from the reply's
	/// "page" and "total", and each rank entry goes through ParseItemAlliHonorRankData.
	/// </summary>
	public virtual void ReqAllianceHonorRank(int page)
	{
		string url = "allianceWarEvent.php";
		Hash @params = new Hash();
		@params.Add("type", "ranking");
		@params.Add("eventId", 5);
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				HashObject hashObject = result["ranking"];
				AlliWarDataClass.AlliHonorRankData alliHonorRankData = new AlliWarDataClass.AlliHonorRankData();
				alliHonorRankData.curPage = Global.INT32(hashObject["page"]);
				alliHonorRankData.maxPage = Global.INT32(hashObject["total"]);
				Array ranks = (Array)(System.Array)Global.GetObjectValues(hashObject["ranks"]);
				alliHonorRankData.data = new AlliWarDataClass.ItemAlliHonorRankData[ranks.length];
				for (int i = 0; i < ranks.length; i++)
				{
					object entry = ranks[i];
					if (!(entry is HashObject))
					{
						entry = RuntimeServices.Coerce(entry, typeof(HashObject));
					}
					alliHonorRankData.data[i] = this.ParseItemAlliHonorRankData((HashObject)entry);
				}
				// myData stays unset unless the reply carries a non-empty "myScore", which is
				// parsed with the same helper as the ranking rows.
				if (hashObject["myScore"] != null && !hashObject["myScore"].IsEmpty)
				{
					alliHonorRankData.myData = this.ParseItemAlliHonorRankData(hashObject["myScore"]);
				}
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAllianceHonorRank(alliHonorRankData);
			}
		}), (ICallable)null);
	}
	/// <summary>
	/// Reads the player's honor totals. An ok reply with empty data notifies nobody.
	/// </summary>
	public virtual void ReqPersonalHonor()
	{
		string url = "allianceHonor.php";
		Hash @params = new Hash();
		@params.Add("_ac", "privateStat");
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				HashObject hashObject = result["data"];
				if (hashObject != null && !hashObject.IsEmpty)
				{
					AlliWarDataClass.PersonalHonorData personalHonorData = new AlliWarDataClass.PersonalHonorData();
					personalHonorData.totalHonor = Global.INT32(hashObject["p_htotal"]);
					personalHonorData.honorFromAttack = Global.INT32(hashObject["p_hattack"]);
					personalHonorData.honorFromSiege = Global.INT32(hashObject["p_hsiege"]);
					SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqPersonalHonor(personalHonorData);
				}
			}
		}), (ICallable)new CompilerGenerated.ErrorCallable(delegate(string errMsg, string errCode)
		{
			// Here error code 132 is matched as the string "132", not converted to a number, and
			// it sends a default PersonalHonorData to the controller. Other codes only show a
			// localized message.
			if (RuntimeServices.EqualityOperator(errCode, "132"))
			{
				AlliWarDataClass.PersonalHonorData emptyHonorData = new AlliWarDataClass.PersonalHonorData();
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqPersonalHonor(emptyHonorData);
			}
			else
			{
				string errorMessage = fortress.Data.getArString("Error.err_" + errCode);
				if (errorMessage != null)
				{
					ErrorMgr.instance().PushError(string.Empty, errorMessage);
				}
			}
		}));
	}
	/// <summary>
	/// Fetches the player's reward state for event 5, then fills in the prize, the honor-to-AP
	/// conversion and the alliance bonus items unless the reward is already dealt.
	/// </summary>
	public virtual void ReqAllianceWarRewardData()
	{
		string url = "allianceWarEvent.php";
		Hash @params = new Hash();
		@params.Add("type", "playerReward");
		@params.Add("eventId", 5);
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				AlliWarDataClass.RewardData rewardData = new AlliWarDataClass.RewardData();
				// A status below 2 marks the reward Dealt and skips all remaining parsing.
				// Example: status 1 gives Dealt, while status 2 leads on to reading "prize".
				if (Global.INT32(result["status"]) < 2)
				{
					rewardData.awardState = AlliWarDataClass.RewardData.AwardState.Dealt;
				}
				if (rewardData.awardState != AlliWarDataClass.RewardData.AwardState.Dealt)
				{
					// The state is then overwritten by "prize" cast straight to the AwardState
					// enum, so the server's prize numbers must match the enum values.
					rewardData.awardState = (AlliWarDataClass.RewardData.AwardState)Global.INT32(result["prize"]);
					if (result["honor2ap"] != null)
					{
						rewardData.totalHonor = Global.INT32(result["honor2ap"]["hp"]);
						rewardData.convertedAP = Global.INT32(result["honor2ap"]["ap"]);
					}
					// The keys of "rewards" are item ids and the values are counts. Example:
					// {"3001": 2} gives iconId 3001 with num 2, and a missing "rewards" gives an
					// empty bonus array.
					object keys = (result["rewards"] != null) ? (object)_Global.GetObjectKeys(result["rewards"]) : new object[0];
					if (!(keys is Array))
					{
						keys = RuntimeServices.Coerce(keys, typeof(Array));
					}
					Array rewardKeys = (Array)keys;
					rewardData.allianceBonus = new AlliWarDataClass.ItemRewardData[rewardKeys.length];
					for (int i = 0; i < rewardKeys.length; i++)
					{
						rewardData.allianceBonus[i] = new AlliWarDataClass.ItemRewardData();
						rewardData.allianceBonus[i].iconId = Global.INT32(rewardKeys[i]);
						rewardData.allianceBonus[i].num = Global.INT32(result["rewards"][(string)rewardKeys[i]]);
					}
				}
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAllianceWarRewardData(rewardData);
			}
		}), (ICallable)null);
	}
	/// <summary>
	/// Claims the event-5 reward. On success each returned item is added to the local MyItems
	/// inventory before the bonus message is shown and the controller is told true. A non-ok reply
	/// does nothing.
	/// </summary>
	public virtual void ReqClaimReward()
	{
		string url = "allianceWarEvent.php";
		Hash @params = new Hash();
		@params.Add("type", "claim");
		@params.Add("eventId", 5);
		UnityNet.reqWWW(url, (object)@params, (ICallable)new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				if (result["reward"] != null)
				{
					// Each reward entry is coerced to HashObject, and its itemId and quantity are
					// applied one at a time, so repeated item ids add up.
					Array rewards = (Array)(System.Array)Global.GetObjectValues(result["reward"]);
					for (int i = 0; i < rewards.length; i++)
					{
						object entry = rewards[i];
						if (!(entry is HashObject))
						{
							entry = RuntimeServices.Coerce(entry, typeof(HashObject));
						}
						HashObject hashObject = (HashObject)entry;
						int itemId = Global.INT32(hashObject["itemId"]);
						int quantity = Global.INT32(hashObject["quantity"]);
						MyItems.instance().AddItem(itemId, quantity);
					}
				}
				MenuMgr.instance.PushMessage(fortress.Data.getArString("Allw.BonusPop"));
				SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqClaimReward(true);
			}
		}), (ICallable)null);
	}
}
