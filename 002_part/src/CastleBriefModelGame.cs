/*
 * Alliance castle model backed by allianceCastle.php and buildCastle.php. Initialize runs once and
 * requests castle info. RequestInitOK resets all cached state and fills it from an existing castle
 * (currentInfo). When there is no castle, it uses the player's qualification and the wilderness
 * tiles that can host one instead. It then parses the next level and its requirements. Build and
 * donate requests report through the base class's OK and Failed hooks. A donation that levels the
 * castle up requests castle info again, so the state is rebuilt from the server.
 */
using fortress;
using fortress.Models.AllianceWar.Castle;
using fortress.Models.CommonData;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Boo.Lang;

[Serializable]
public class CastleBriefModelGame : CastleBriefModel
{
	/// <summary>
	/// Candidate castle sites, filled only when no castle exists and the player is both qualified
	/// and allowed to build.
	/// </summary>
	private IList<MapTileData> mapTileData;
	private IList<RequirementData> requirementList;
	/// <summary>
	/// expBundle of the current level, returned by GetDonateBundleCount; zero when no castle
	/// exists.
	/// </summary>
	private int donateBundleCount;

	public override void Initialize()
	{
		// Once initialized is set, later calls skip both the base setup and the network request.
		if(initialized)
			return;
		base.Initialize();
		RequestCastleInfo();
	}

	public override void RequestCastleInfo()
	{
		string url = "allianceCastle.php";
		Hash param = new Hash();
		param.Add("_ac", "castleInfo");
		UnityNet.reqWWW(url, param, delegate(HashObject result) {
			RequestInitOK(result);
		});
	}

	public virtual void Reset()
	{
		mapTileData = null;
		requirementList = null;
		donateBundleCount = 0;

		maxLevel = 0;
		qualified = false;
		allowed = false;
		castleInfoData = null;
		currentLevelInfo = null;
		nextLevelInfo = null;
	}

	public virtual void RequestInitOK(HashObject result)
	{
		// A false ok calls OnInitFailed; an ok result without data calls neither hook.
		if((bool)result["ok"].Value)
		{
			HashObject data = result["data"];
			if(data != null)
			{
				// Reset clears every cached field before parsing, so nothing from an earlier
				// response, such as one requested after a level-up, survives.
				Reset();
				maxLevel = Global.INT32(data["maxLevel"]);
				gainHpRatio = Global.INT32(data["marble2pep"]);
				if(data["currentInfo"] != null)
				{
					ParseCastleInfoData(data);
					currentLevelInfo = ParseLevelInfo(data["currentInfo"]);
					donateBundleCount = Global.INT32(data["currentInfo"]["expBundle"]);
				}else{
					qualified = CheckQualified();
					allowed = CheckBuildAllowed();
					if(qualified && allowed)
						ParseMapTile();
				}

				nextLevelInfo = null;
				// With current level 3 and maxLevel 5, the next info is numbered 4. With no castle
				// it is level 1. At level 5, nextLevelInfo stays null and no requirements are
				// parsed.
				if(currentLevelInfo == null || currentLevelInfo.level < maxLevel)
				{
					if(data["nextLevelInfo"] != null)
					{
						nextLevelInfo = ParseLevelInfo(data["nextLevelInfo"]);
						if(currentLevelInfo != null)
							nextLevelInfo.level = currentLevelInfo.level+1;
						else
							nextLevelInfo.level = 1;
						ParseUpgradeRequirement(data);
					}
				}
				OnInitOK();
			}
		}else{
			OnInitFailed();
		}
	}

	public virtual bool CheckQualified()
	{
        return Alliance.getInstance().myAlliance.isChairman();
	}

	public virtual bool CheckBuildAllowed()
	{
		// Building is allowed only while the alliance war is not open and its switch is on.
		var allowed = !(SingletonMonoBehaviour<fortress.Controllers.AllianceWar.AllianceWarController>.Instance.IsAllianceWarOpen);
		if(allowed)
		{
			allowed = SingletonMonoBehaviour<fortress.Controllers.AllianceWar.AllianceWarController>.Instance.IsAllianceWarSwitchOn;
		}
		return allowed;
	}

	public virtual void ParseMapTile()
	{
		int id = 0;
		HashObject seed = GameMain.instance().getSeed();
		HashObject cities = seed["cities"];
		mapTileData = new List<MapTileData>();
		// Cities are keyed by index strings "0", "1" and so on. Each city's element "0" is its id,
		// which selects the seed wilderness entry "city<id>".
		for(int i = 0; i < cities.Table.Count; ++i)
		{
			if(cities[string.Empty + i] != null)
			{
				id = (int)Global.INT32(cities[string.Empty + i][string.Empty + 0]);
				HashObject normalWilderness = seed["wilderness"]["city" + id];
				if(normalWilderness != null)
				{
					HashObject wilderness = null;
					int tileType;
					foreach(System.Collections.DictionaryEntry tuple in normalWilderness.Table as System.Collections.Hashtable) {
						wilderness = tuple.Value as HashObject;
						tileType = (int)Global.INT32(wilderness["tileType"]);
						// Only tile types 10 through 40 inclusive are kept.
						if(tileType >= 10 && tileType <= 40)
						{
							var data = new MapTileData();
							data.tileType = tileType;
							data.level = (int)Global.INT32(wilderness["tileLevel"]);
							data.coordX = (int)Global.INT32(wilderness["xCoord"]);
							data.coordY = (int)Global.INT32(wilderness["yCoord"]);
							data.tileId = (int)Global.INT32(wilderness["tileId"]);
							mapTileData.Add(data);
							
						}
					}
				}
			}
		}

	}

	public virtual void ParseUpgradeRequirement(HashObject data)
	{
		if(data != null)
		{
			if(requirementList == null)
				requirementList = new List<RequirementData>();
			// The same list instance is cleared and refilled, so GetUpgradeRequire always returns
			// that one object.
			requirementList.Clear();
			HashObject nextLevelInfo = data["nextLevelInfo"];
			if(nextLevelInfo != null)
			{
				if(nextLevelInfo["reqAlliLevel"] != null)
					requirementList.Add(new RequirementData(Constant.RequireCategory.LEVEL_REQ, (int)Global.INT32(data["curAlliLevel"]), (int)Global.INT32(nextLevelInfo["reqAlliLevel"])));
				
				if(nextLevelInfo["reqBuff"] != null)
					requirementList.Add(BuildSplitRequirement(Constant.RequireCategory.GLORY_REQ, Global.ToString(data["curBuff"]), Global.ToString(nextLevelInfo["reqBuff"])));
				
				// The endorsement entry applies only when building a new castle (no currentInfo).
				// It compares the alliance's ExpendPoint with buildCostAP.
				if(data["currentInfo"] == null && data["buildCostAP"] != null)
					requirementList.Add(new RequirementData(Constant.RequireCategory.ENDORSEMENT, (int)AllianceExtInfo.instance().ExpendPoint, Global.INT32(data["buildCostAP"])));
			}
		}
	}

	public static RequirementData BuildSplitRequirement(Constant.RequireCategory cat, string current, string required)
	{
		// Current "2_40" with required "2_60" yields RequirementData(cat, 2, 40, 60). An empty
		// string, or one that does not split into exactly two parts on '_', yields null.
		if(string.IsNullOrEmpty(required) || string.IsNullOrEmpty(current))
			return null;

		var reqs = required.Split('_');
		var currs = current.Split('_');

		return (reqs.Length == 2 && currs.Length == 2) ? new RequirementData(
			cat,
			(int)Global.INT32(reqs[0]),
			(int)Global.INT32(currs[1]),
			(int)Global.INT32(reqs[1])
		) : null;
	}

	public virtual CastleLevelInfo ParseLevelInfo(HashObject data)
	{
		CastleLevelInfo levelInfo = new CastleLevelInfo();
		levelInfo.level = (int)Global.INT32(data["level"]);
		levelInfo.wallHp = (int)Global.INT32(data["hp"]);
		levelInfo.attack = (int)Global.INT32(data["attack"]);

		return levelInfo;
	}

	public virtual void ParseCastleInfoData(HashObject inData)
	{

		if(castleInfoData == null)
			castleInfoData = new CastleInfoData();

		HashObject currentInfo = inData["currentInfo"] as HashObject;
		castleInfoData.cityName = Global.GetString(currentInfo["name"]);
		castleInfoData.coordX = (int)Global.INT32(currentInfo["xcoord"]);
		castleInfoData.coordY = (int)Global.INT32(currentInfo["ycoord"]);
		castleInfoData.tileId = (int)Global.INT32(currentInfo["tileId"]);


		// Experience progress is set only when a next level exists; otherwise curExp and
		// levelupExp are not written.
		if(inData["nextLevelInfo"] != null)
		{
			castleInfoData.currentExp = (int)Global.INT32(currentInfo["curExp"]);
			castleInfoData.levelupExp = (int)Global.INT32(inData["nextLevelInfo"]["reqExp"]);
		}
	}

	public override IList<RequirementData> GetUpgradeRequire()
	{
		return requirementList;
	}

	public override IList<MapTileData> GetMapTiles()
	{
		return mapTileData;
	}

	public override void RequestBuildCastle(int tileId, string name)
	{
		string url = "buildCastle.php";
        Action<string, string> eh = delegate(string msg, string code) {
			string err = Data.getArString("Error.err_" + code);
			// The error code selects a localized message, which is shown only if one is found;
			// OnBuildFailed runs either way.
			if(err != null)
				ErrorMgr.instance().PushError(string.Empty, err);
			OnBuildFailed();
		};

		Hash param = new Hash();
		param.Add("cid", GameMain.instance().getCurCityId());
		param.Add("tid", tileId);
		param.Add("cname", name);
		UnityNet.reqWWW(url, param, (result) => {OnBuildReqOK(result);}, eh);
	}

	public virtual void OnBuildReqOK(HashObject result)
	{
		MapTileData mapTile = new MapTileData();
		mapTile.coordX = (int)Global.INT32(result["xCoord"]);
		mapTile.coordY = (int)Global.INT32(result["yCoord"]);
		OnBuildOK(mapTile);
	}
	
	public override void RequestDonateMarble()
	{
		string url = "allianceCastle.php";
		Action<string, string> eh = delegate(string msg, string code) {
			string err = Data.getArString("Error.err_" + code);
			if(err != null)
				ErrorMgr.instance().PushError(string.Empty, err);
			OnDonateFailed();
		};
		
		Hash param = new Hash();
		param.Add("_ac", "upgrade");
		UnityNet.reqWWW(url, param, (result) => {OnDonateReqOK(result);}, eh);
	}

	public virtual void OnDonateReqOK(HashObject result)
	{
		HashObject data = result["data"];
		if(data != null)
		{
			int itemUse = (int)Global.INT32(data["itemUse"]);
			// Used items are subtracted locally. A level-up promotes nextLevelInfo and re-requests
			// castle info; otherwise only the current experience is updated.
			if(itemUse > 0)
			{
				MyItems.instance().subtractItem(GetDonateItemId(), itemUse);
			}
			if(Global.ToBool(data["isLevelUp"]))
			{
				currentLevelInfo = nextLevelInfo;
				RequestCastleInfo();
			}else{
				castleInfoData.currentExp = (int)Global.INT32(data["curlvep"]);
			}

			OnDonateOK();
			// With itemUse 3 and gainHpRatio 10, MyExpendPoint grows by 30 and the toaster shows 3
			// and 30.
			AllianceExtInfo.instance().MyExpendPoint += itemUse * gainHpRatio;
			MenuMgr.instance.PushMessage(string.Format(Data.getArString("AlliCastle.DonateToaster"), itemUse, itemUse*gainHpRatio));
		}
	}
	
	public override void JumpToMapView(int coordX, int coordY)
	{
		CoHelper.Instance.StartCo(CoJumpToMapView(coordX, coordY));
	}
	
	public virtual IEnumerator CoJumpToMapView(int coordX, int coordY)
	{
		// Waits 0.3 seconds, then pops to MainChrom before moving the map.
		yield return new WaitForSeconds(0.3f);
		MenuMgr.instance.pop2Menu("MainChrom");
		GameMain.instance().gotoMap(coordX, coordY);
	}

	public override void JumpToMapView()
	{
		// Centres on the current city, truncating its float coordinates to int.
		Vector2 tileCoord = GameMain.instance().getCurCityCoor(GameMain.instance().getCurCityId());
		JumpToMapView((int)tileCoord.x, (int)tileCoord.y);
	}
	
	public override int GetDonateBundleCount()
	{
		return donateBundleCount;
	}

	public override int GetDonateItemCount()
	{
		return (int)MyItems.instance().countForItem(GetDonateItemId());
	}
	
	public override void PushInGameHelp()
	{
		InGameHelpSetting param = new InGameHelpSetting();
		param.type = "other";
		param.key = "castle";
		param.name = Data.getArString("Alliance.AllianceCastle");
		MenuMgr.instance.PushMenu("InGameHelp", param, "trans_horiz");
	}
}
