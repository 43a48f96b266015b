using System;
using System.Collections;
using Boo.Lang;
using fortress;
using UnityEngine;

/// <summary>
/// The player's alliance: its information (myAlliance, the leaders, the players asking to join,
/// the diplomacy), and the requests that create, join, leave and run it, invite players and post to
/// it. The membership itself is the seed's: seed.player.allianceId and officerType (1 chancellor,
/// 2 vice chancellor, 3 officer, 4 defense minister, 5 deputy defense minister, 6 member) and
/// seed.allianceDiplomacies; each answer that changes it carries the new values, which are written
/// back into the seed. The alliance's information is loaded by reqAllianceInfo, which tells the
/// menus with the notification "alliance_info_loaded".
/// </summary>
[Serializable]
public class Alliance
{
	private static Alliance instance;

	public AllianceVO myAlliance;
	public bool hasGetAllianceInfo;
	// AllianceMemberVO: the officers (types 1 to 5) and the players asking to join.
	public UnityScript.Lang.Array allianceOfficers = new UnityScript.Lang.Array();
	public UnityScript.Lang.Array pendingApprovals = new UnityScript.Lang.Array();
	// DipAllianceVO: the alliances the player's alliance stands in a relation to.
	public UnityScript.Lang.Array dipAllianceList = new UnityScript.Lang.Array();
	// Whether the join screens tell of the free teleport that joining gives.
	public bool showFreeTeleportTips;

	// Seconds a player who leaves waits before joining again (0: none), from the server's settings.
	protected long joinCoolDown;
	// How many vice chancellors an alliance may have.
	protected int maxViceChancellor = 1;
	// The page of members loaded last, where a promoted member is found.
	protected UnityScript.Lang.Array memberList = new UnityScript.Lang.Array();

	public static Alliance getInstance()
	{
		if (instance == null)
			instance = new Alliance();
		return instance;
	}

	/// <summary>At the game's start: nothing of the alliance is loaded yet.</summary>
	public virtual void init(HashObject seed)
	{
		myAlliance = null;
		hasGetAllianceInfo = false;
		allianceOfficers = new UnityScript.Lang.Array();
		pendingApprovals = new UnityScript.Lang.Array();
		dipAllianceList = new UnityScript.Lang.Array();
		memberList = new UnityScript.Lang.Array();
		if (seed["serverSetting"] != null)
			UpdateServerSetting(seed["serverSetting"]);
	}

	/// <summary>
	/// The server's alliance settings: "allianceJoinCooldown" (seconds), "allianceMaxViceChancellor"
	/// and "allianceFreeTeleportTips"; a setting the server leaves out keeps its value.
	/// </summary>
	public virtual void UpdateServerSetting(HashObject setting)
	{
		if (setting == null)
			return;
		if (setting["allianceJoinCooldown"] != null)
			joinCoolDown = Global.INT64(setting["allianceJoinCooldown"]);
		if (setting["allianceMaxViceChancellor"] != null)
			maxViceChancellor = Global.INT32(setting["allianceMaxViceChancellor"]);
		if (setting["allianceFreeTeleportTips"] != null)
			showFreeTeleportTips = Global.ToBool(setting["allianceFreeTeleportTips"]);
	}

	#region the player's membership

	public virtual int MyAllianceId
	{
		get
		{
			HashObject seed = GameMain.instance().getSeed();
			return seed == null || seed["player"] == null ? 0 : Global.INT32(seed["player"]["allianceId"]);
		}
	}

	/// <summary>The player's rank in the alliance; 0 outside any.</summary>
	public virtual int MyOfficerType
	{
		get
		{
			HashObject seed = GameMain.instance().getSeed();
			return seed == null || seed["player"] == null ? 0 : Global.INT32(seed["player"]["officerType"]);
		}
	}

	public virtual bool hasAllianceInSeed()
	{
		return MyAllianceId > 0;
	}

	public virtual bool IsChancellor()
	{
		return MyAllianceId > 0 && MyOfficerType == 1;
	}

	/// <summary>
	/// Whether the player has no say over the players asking to join (outside any alliance, or not
	/// its chancellor or vice chancellor): their applications are none of the player's business.
	/// </summary>
	public virtual bool IsViolence()
	{
		int officerType = MyOfficerType;
		return MyAllianceId <= 0 || (officerType != 1 && officerType != 2);
	}

	/// <summary>
	/// Whether the alliance notice (a locale key) is one for rank 4 and up, the chancellor and the
	/// vice chancellor, who answer the alliance's requests: the player gets it only at that rank.
	/// </summary>
	public static bool CheckIsR4(string notice)
	{
		int officerType = getInstance().MyOfficerType;
		return !string.IsNullOrEmpty(notice) && getInstance().MyAllianceId > 0 && (officerType == 1 || officerType == 2);
	}

	/// <summary>The title of an officer type, as the member screens show it.</summary>
	public static string OfficerTitle(int officerType)
	{
		return Data.getArString("allianceTitle.title" + officerType);
	}

	/// <summary>The name of the rank's icon under Textures/UI/icon/; a member (6) or no rank has none.</summary>
	public static string IconForAlliance(int officerType)
	{
		switch (officerType)
		{
			case 1:
				return "icon_Chancellor";
			case 2:
				return "icon_ViceChancellor";
			case 3:
				return "icon_Officer";
			case 4:
				return "icon_DefenseMinister";
			case 5:
				return "icon_DeputyDefenseMinister";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// The time a player who leaves now must wait before joining another alliance, as the leave
	/// dialog shows it; null where the server sets none.
	/// </summary>
	public virtual string getjoinCoolDown()
	{
		return joinCoolDown > 0 ? Global.timeFormatStr(joinCoolDown) : null;
	}

	/// <summary>Whether a member may still be made vice chancellor.</summary>
	public virtual bool isAvailablePosForViceChancellor()
	{
		int count = 0;
		for (int i = 0; i < allianceOfficers.length; i++)
		{
			if ((allianceOfficers[i] as AllianceMemberVO).positionType == 2)
				count++;
		}
		return count < maxViceChancellor;
	}

	/// <summary>
	/// The player's alliance and rank as an answer (or the update of the seed) gives them
	/// ("allianceId", "officerType"): written into the seed; another alliance than the one loaded
	/// drops what was loaded of it.
	/// </summary>
	public virtual void UpdateMyAllianceDataFromUpdateSeed(HashObject player)
	{
		HashObject seedPlayer = GameMain.instance().getSeed()["player"];
		int oldId = Global.INT32(seedPlayer["allianceId"]);
		int newId = Global.INT32(player["allianceId"]);
		seedPlayer["allianceId"] = new HashObject(newId);
		if (player["officerType"] != null)
			seedPlayer["officerType"] = new HashObject(Global.INT32(player["officerType"]));
		if (oldId != newId)
		{
			myAlliance = null;
			hasGetAllianceInfo = false;
			allianceOfficers = new UnityScript.Lang.Array();
			pendingApprovals = new UnityScript.Lang.Array();
			dipAllianceList = new UnityScript.Lang.Array();
			memberList = new UnityScript.Lang.Array();
		}
		else if (myAlliance != null)
		{
			myAlliance.setUserOfficerType(MyOfficerType);
		}
	}

	/// <summary>
	/// The membership and the diplomacies an answer carries go into the seed; the seed holds
	/// diplomacies only while the player has an alliance, so a membership without them drops them.
	/// </summary>
	protected virtual void applyMembership(HashObject result)
	{
		if (result["allianceDiplomacies"] != null || result["player"] != null)
			GameMain.instance().getSeed()["allianceDiplomacies"] = result["allianceDiplomacies"];
		if (result["player"] != null)
			UpdateMyAllianceDataFromUpdateSeed(result["player"]);
	}

	protected virtual string MyAllianceName()
	{
		if (myAlliance != null)
			return myAlliance.name;
		HashObject names = GameMain.instance().getSeed()["allianceNames"];
		return names == null ? string.Empty : Global.GetString(names["a" + MyAllianceId]);
	}

	#endregion

	#region the alliance's information

	public virtual void reqAllianceInfo()
	{
		reqAllianceInfo(null);
	}

	/// <summary>
	/// Loads the player's alliance (none outside one): the alliance, its leaders, the players asking
	/// to join, its diplomacy and its points and buffs (AllianceExtInfo); then the menus hear
	/// "alliance_info_loaded" and resultFunc, where given, is called.
	/// </summary>
	public virtual void reqAllianceInfo(ICallable resultFunc)
	{
		UnityNet.reqWWW("allianceInfo.php", new Hashtable(), delegate(HashObject result)
		{
			applyMembership(result);
			if (result["alliance"] != null)
			{
				HashObject row = result["alliance"];
				myAlliance = new AllianceVO();
				myAlliance.mergeDataFromOthers(row);
				myAlliance.setUserOfficerType(MyOfficerType);
				myAlliance.allianceBossNum_normal = Global.INT32(row["bossNum"]);
				myAlliance.allianceBossNum_elite = Global.INT32(row["bossNumElite"]);
				myAlliance.allianceBossReward_normal = Global.INT32(row["rewardNum"]);
				myAlliance.allianceBossReward_elite = Global.INT32(row["rewardNumElite"]);
			}
			else
			{
				myAlliance = null;
			}
			allianceOfficers = ParseMembers(result["officers"]);
			pendingApprovals = ParseMembers(result["pending"]);
			dipAllianceList = ParseDiplomacies(result["diplomacy"]);
			if (result["ext"] != null)
				AllianceExtInfo.Init(result["ext"]);
			hasGetAllianceInfo = true;
			MenuMgr.getInstance().sendNotification("alliance_info_loaded", null);
			if (resultFunc != null)
				resultFunc.Call(new object[0]);
		}, ShowError);
	}

	/// <summary>
	/// One page of the alliances, those whose name holds searchStr where it is not empty, ordered by
	/// their place among all alliances (which the rows show as their number).
	/// </summary>
	public virtual void reqAllianceGetOtherInfO(int page, string searchStr, Action<HashObject, UnityScript.Lang.Array> resultFunc)
	{
		Hashtable form = new Hashtable();
		form["page"] = page;
		form["search"] = searchStr;
		UnityNet.reqWWW("allianceList.php", form, delegate(HashObject result)
		{
			UnityScript.Lang.Array list = new UnityScript.Lang.Array();
			object[] rows = Global.GetObjectValues(result["alliances"]);
			if (rows != null)
			{
				foreach (object row in rows)
				{
					AllianceVO vo = new AllianceVO();
					vo.mergeDataFromOthers(row);
					vo.topIndex = vo.ranking;
					list.push(vo);
				}
			}
			resultFunc(result, list);
		}, ShowError);
	}

	/// <summary>The alliances whose name holds name, for the diplomacy screen.</summary>
	public virtual void reqAllianceSearch(string name, Action<UnityScript.Lang.Array> resultFunc)
	{
		Hashtable form = new Hashtable();
		form["name"] = name;
		UnityNet.reqWWW("allianceSearch.php", form, delegate(HashObject result)
		{
			resultFunc(ParseDiplomacies(result["alliances"]));
		}, ShowError);
	}

	/// <summary>One page of the members: the page, the number of pages, the members.</summary>
	public virtual void reqAllianceMemberList(int page, Action<int, int, UnityScript.Lang.Array> resultFunc)
	{
		Hashtable form = new Hashtable();
		form["page"] = page;
		UnityNet.reqWWW("allianceMembers.php", form, delegate(HashObject result)
		{
			memberList = ParseMembers(result["members"]);
			resultFunc(Global.INT32(result["currentPage"]), Global.INT32(result["noOfPages"]), memberList);
		}, ShowError);
	}

	/// <summary>The other members, each as it comes ("userId", "displayName", "might").</summary>
	public virtual void reqAllianceMemberNames(Action<UnityScript.Lang.Array> resultFunc)
	{
		UnityNet.reqWWW("allianceMemberNames.php", new Hashtable(), delegate(HashObject result)
		{
			object[] rows = Global.GetObjectValues(result["members"]);
			resultFunc(rows == null ? new UnityScript.Lang.Array() : new UnityScript.Lang.Array((IEnumerable)rows));
		}, ShowError);
	}

	/// <summary>A player's profile, with the rank the player holds in the alliance.</summary>
	public virtual void reqGetUserGeneralInfo(int userId, Action<GeneralUserInfoVO> resultFunc)
	{
		Hashtable form = new Hashtable();
		form["userId"] = userId;
		UnityNet.reqWWW("allianceUserInfo.php", form, delegate(HashObject result)
		{
			resultFunc(new GeneralUserInfoVO(result["userInfo"]));
		}, ShowError);
	}

	// Rows of members ("userId", "name", "might", "cities", "race", "officerType", "lastLogin").
	protected virtual UnityScript.Lang.Array ParseMembers(HashObject rows)
	{
		UnityScript.Lang.Array list = new UnityScript.Lang.Array();
		object[] values = Global.GetObjectValues(rows);
		if (values == null)
			return list;
		foreach (object value in values)
		{
			HashObject row = value as HashObject;
			AllianceMemberVO member = new AllianceMemberVO();
			member.userId = Global.INT32(row["userId"]);
			member.name = Global.GetString(row["name"]);
			member.might = Global.INT64(row["might"]);
			member.cities = Global.INT32(row["cities"]);
			member.race = Global.INT32(row["race"]);
			member.positionType = Global.INT32(row["officerType"]);
			member.lastLogin = Global.INT64(row["lastLogin"]) > 0 ? Global.DateTime(Global.INT64(row["lastLogin"])) : string.Empty;
			list.push(member);
		}
		return list;
	}

	// Rows of alliances with their relation to the player's ("status").
	protected virtual UnityScript.Lang.Array ParseDiplomacies(HashObject rows)
	{
		UnityScript.Lang.Array list = new UnityScript.Lang.Array();
		object[] values = Global.GetObjectValues(rows);
		if (values == null)
			return list;
		foreach (object value in values)
		{
			HashObject row = value as HashObject;
			DipAllianceVO dip = new DipAllianceVO();
			dip.allianceId = Global.INT32(row["allianceId"]);
			dip.name = Global.GetString(row["allianceName"]);
			dip.host = Global.GetString(row["leaderName"]);
			dip.founderName = Global.GetString(row["founderName"]);
			dip.membersCount = Global.INT32(row["membersCount"]);
			dip.might = Global.INT64(row["might"]);
			dip.ranking = Global.INT32(row["ranking"]);
			dip.status = Global.INT32(row["status"]);
			list.push(dip);
		}
		return list;
	}

	#endregion

	#region joining and leaving

	/// <summary>Founds an alliance with the player as its chancellor, then loads it.</summary>
	public virtual void reqCreateAlliance(string name, string description, int cityId, Action resultFunc)
	{
		Hashtable form = new Hashtable();
		form["name"] = name;
		form["description"] = description;
		form["cityId"] = cityId;
		UnityNet.reqWWW("allianceCreate.php", form, delegate(HashObject result)
		{
			applyMembership(result);
			resultFunc();
			reqAllianceInfo();
		}, ShowError);
	}

	/// <summary>Asks to join the alliance; its leaders get the subject and the message as mail.</summary>
	public virtual void reqJoinAlliance(string subject, int allianceId, string message, Action resultFunc)
	{
		Hashtable form = new Hashtable();
		form["allianceId"] = allianceId;
		form["subject"] = subject;
		form["message"] = message;
		UnityNet.reqWWW("allianceJoin.php", form, delegate(HashObject result)
		{
			resultFunc();
		}, ShowError);
	}

	/// <summary>The player leaves the alliance (its last member ends it).</summary>
	public virtual void reqLeaveAlliance(Action resultFunc)
	{
		UnityNet.reqWWW("allianceLeave.php", new Hashtable(), delegate(HashObject result)
		{
			applyMembership(result);
			AllianceExtInfo.Clear();
			resultFunc();
		}, ShowError);
	}

	/// <summary>Takes in ("approve") or turns away ("reject") the players asking to join.</summary>
	public virtual void reqPendingAction(UnityScript.Lang.Array userIds, string action, Action resultFunc)
	{
		Hashtable form = new Hashtable();
		form["userIds"] = userIds.join(",");
		form["action"] = action;
		UnityNet.reqWWW("alliancePendingAction.php", form, delegate(HashObject result)
		{
			for (int i = pendingApprovals.length - 1; i >= 0; i--)
			{
				int userId = (pendingApprovals[i] as AllianceMemberVO).userId;
				for (int j = 0; j < userIds.length; j++)
				{
					if (Global.INT32(userIds[j]) == userId)
					{
						pendingApprovals.splice(i, 1);
						break;
					}
				}
			}
			if (myAlliance != null && result["membersCount"] != null)
				myAlliance.membersCount = Global.INT32(result["membersCount"]);
			resultFunc();
		}, ShowError);
	}

	#endregion

	#region ranks

	/// <summary>
	/// Gives a member the rank newType (the chancellor handing over rank 1 becomes a member);
	/// resultFunc gets the new rank.
	/// </summary>
	public virtual void reqAlliancePromoteMembers(int userId, int officerType, int newType, Action<int> resultFunc)
	{
		Hashtable form = new Hashtable();
		form["userId"] = userId;
		form["officerType"] = officerType;
		form["newOfficerType"] = newType;
		UnityNet.reqWWW("alliancePromote.php", form, delegate(HashObject result)
		{
			applyMembership(result);
			resultFunc(newType);
		}, ShowError);
	}

	/// <summary>The chancellor hands rank 1 to userId and takes the rank myNewType.</summary>
	public virtual void reqAllianceNewChancellor(string userId, string displayName, int myNewType, Action resultFunc)
	{
		Hashtable form = new Hashtable();
		form["userId"] = userId;
		form["officerType"] = myNewType;
		UnityNet.reqWWW("allianceNewChancellor.php", form, delegate(HashObject result)
		{
			applyMembership(result);
			removeLeaderByType(1);
			addLeaderbyId(Global.INT32(userId), 1);
			resultFunc();
		}, ShowError);
	}

	/// <summary>Puts a member out of the alliance.</summary>
	public virtual void reqAllianceRemoveMember(int userId, int oldOfficerType, int officerType, Action resultFunc)
	{
		Hashtable form = new Hashtable();
		form["userId"] = userId;
		form["officerType"] = officerType;
		UnityNet.reqWWW("allianceRemoveMember.php", form, delegate(HashObject result)
		{
			removeLeaderById(userId);
			if (myAlliance != null && result["membersCount"] != null)
				myAlliance.membersCount = Global.INT32(result["membersCount"]);
			resultFunc();
		}, ShowError);
	}

	public virtual void removeLeaderById(int userId)
	{
		for (int i = allianceOfficers.length - 1; i >= 0; i--)
		{
			if ((allianceOfficers[i] as AllianceMemberVO).userId == userId)
				allianceOfficers.splice(i, 1);
		}
	}

	public virtual void removeLeaderByType(int officerType)
	{
		for (int i = allianceOfficers.length - 1; i >= 0; i--)
		{
			if ((allianceOfficers[i] as AllianceMemberVO).positionType == officerType)
				allianceOfficers.splice(i, 1);
		}
	}

	/// <summary>
	/// Lists the member among the leaders with the rank officerType (a leader already listed
	/// changes rank), as the loaded members know the member.
	/// </summary>
	public virtual void addLeaderbyId(int userId, int officerType)
	{
		AllianceMemberVO member = null;
		for (int i = 0; i < allianceOfficers.length && member == null; i++)
		{
			if ((allianceOfficers[i] as AllianceMemberVO).userId == userId)
				member = allianceOfficers[i] as AllianceMemberVO;
		}
		if (member != null)
		{
			member.positionType = officerType;
			return;
		}
		for (int i = 0; i < memberList.length && member == null; i++)
		{
			if ((memberList[i] as AllianceMemberVO).userId == userId)
				member = memberList[i] as AllianceMemberVO;
		}
		if (member == null)
			return;
		member.positionType = officerType;
		allianceOfficers.push(member);
	}

	#endregion

	#region diplomacy

	/// <summary>
	/// Sets the relation of the player's alliance to the alliances (1 friendly, 0 neutral,
	/// 2 hostile); a friendship stays pending until the other alliance gives it back.
	/// </summary>
	public virtual void reqSetAllianceDiplomacies(UnityScript.Lang.Array allianceIds, int status, Action resultFunc)
	{
		Hashtable form = new Hashtable();
		form["allianceIds"] = allianceIds.join(",");
		form["status"] = status;
		UnityNet.reqWWW("allianceDiplomacy.php", form, delegate(HashObject result)
		{
			applyMembership(result);
			dipAllianceList = ParseDiplomacies(result["diplomacy"]);
			resultFunc();
		}, ShowError);
	}

	#endregion

	#region invitations and mail

	/// <summary>Whether the player may invite the user: a leader of an alliance inviting a player of none.</summary>
	public virtual bool CanInviteUser(UserDetailInfo user)
	{
		return user != null && CanInviteUser(user.userId, user.allianceId);
	}

	public virtual bool CanInviteUser(int userId, int allianceId)
	{
		int officerType = MyOfficerType;
		return MyAllianceId > 0 && (officerType == 1 || officerType == 2) && allianceId == 0 && userId > 0 && userId != Datas.instance().tvuid();
	}

	public virtual void DoInviteUser(UserDetailInfo user)
	{
		DoInviteUser(user.userName, user.userId);
	}

	/// <summary>Opens the mail to write the invitation to the player (sent by SendInvite).</summary>
	public virtual void DoInviteUser(string userName, int userId)
	{
		Hash param = new Hash();
		param["subMenu"] = "compose";
		param["type"] = ComposeObj.InviteMail;
		param["param"] = userId;
		param["name"] = userName;
		param["readonlyto"] = true;
		param["title"] = Data.getArString("Common.InviteAlliance");
		param["subject"] = Data.getArString("Common.InviteAlliance");
		param["messageBody"] = MyAllianceName();
		MenuMgr.getInstance().PushMenu("EmailMenu", param);
	}

	/// <summary>
	/// Sends the invitation to the alliance as mail to the player userId (the compose screen's
	/// param); resultFunc gets the answer.
	/// </summary>
	public virtual void SendInvite(string name, string subject, string message, ICallable resultFunc, object userId)
	{
		Hashtable form = new Hashtable();
		form["to"] = name;
		form["userId"] = userId;
		form["subject"] = subject;
		form["message"] = message;
		UnityNet.reqWWW("allianceInvite.php", form, delegate(HashObject result)
		{
			if (resultFunc != null)
				resultFunc.Call(new object[] { result });
		}, ShowError);
	}

	/// <summary>Takes the invitation of userId into allianceId: the player joins it (leaving the one held).</summary>
	public virtual void DoAccept(int userId, int allianceId, ICallable resultFunc)
	{
		Hashtable form = new Hashtable();
		form["inviterId"] = userId;
		form["allianceId"] = allianceId;
		form["answer"] = "accept";
		UnityNet.reqWWW("allianceInviteAnswer.php", form, delegate(HashObject result)
		{
			applyMembership(result);
			reqAllianceInfo();
			if (resultFunc != null)
				resultFunc.Call(new object[0]);
		}, ShowError);
	}

	/// <summary>Turns the invitation of userId into allianceId down.</summary>
	public virtual void DoRefuse(int userId, int allianceId)
	{
		Hashtable form = new Hashtable();
		form["inviterId"] = userId;
		form["allianceId"] = allianceId;
		form["answer"] = "refuse";
		UnityNet.reqWWW("allianceInviteAnswer.php", form, delegate(HashObject result)
		{
		}, ShowError);
	}

	/// <summary>
	/// Mail from the alliance's screens: to the player toIds (type "user") or to every member of the
	/// alliance toIds (type "allianceall"); tileId names the map tile the mail is about, if any.
	/// </summary>
	public virtual void reqAllianceSendMessage(int toIds, string tileId, string subject, string message, string type, ICallable resultFunc)
	{
		Hashtable form = new Hashtable();
		form["toIds"] = toIds;
		form["tileId"] = tileId;
		form["subject"] = subject;
		form["message"] = message;
		form["type"] = type;
		UnityNet.reqWWW("allianceMessage.php", form, delegate(HashObject result)
		{
			if (resultFunc != null)
				resultFunc.Call(new object[0]);
		}, ShowError);
	}

	#endregion

	#region help

	/// <summary>
	/// Asks the members to help with the building or research the queue item holds in the current
	/// city; resultFunc gets the answer.
	/// </summary>
	public virtual void reqAllianceHelp(QueueItem item, Action<HashObject> resultFunc)
	{
		Hashtable form = new Hashtable();
		form["cityId"] = GameMain.instance().getCurCityId();
		form["type"] = (int)item.classType == Constant.SPEED_UP_TYPE_RESEARCH ? 2 : 1;
		form["dataId"] = item.id;
		form["dataLv"] = item.level;
		form["dataType"] = item.itemType;
		UnityNet.reqWWW("allianceHelp.php", form, resultFunc, ShowError);
	}

	/// <summary>
	/// The help the members gave since the last look ({"city&lt;id&gt;": {"b_&lt;id&gt;" or
	/// "t_&lt;id&gt;": [help...]}}): each help shortens the building or research of that city's
	/// queue; then the speed-up screens hear of it.
	/// </summary>
	public virtual void updateAllianceHelpData(HashObject helpObj)
	{
		foreach (object cityKey in Global.GetObjectKeys(helpObj))
		{
			string city = cityKey as string;
			int cityId = Global.INT32(city.Substring("city".Length));
			HashObject items = helpObj[city];
			foreach (object itemKey in Global.GetObjectKeys(items))
			{
				bool building = (itemKey as string).StartsWith("b_");
				object[] helps = Global.GetObjectValues(items[itemKey as string]);
				if (helps == null)
					continue;
				foreach (object help in helps)
				{
					if (building)
						BuildingQueueMgr.instance().updateBuildingQueueWithHelpData(cityId, help as HashObject);
					else
						Research.instance().updateSearchWithHelpData(cityId, help as HashObject);
				}
			}
		}
		MenuMgr.getInstance().sendNotification(Constant.Notice.ALLIANCE_HELP_ARRIVED, null);
	}

	#endregion

	protected virtual void ShowError(string errorMsg, string errorCode)
	{
		ErrorMgr.instance().PushError(string.Empty, UnityNet.localError(errorCode, errorMsg));
	}
}
