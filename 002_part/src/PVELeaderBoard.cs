/*
 * Keeps PVE leaderboard state in static fields shared by all callers. ReqPVELeaderBoard sends a
 * page request. LeaderBoardCallback parses the reply into RankItem rows in source, records the
 * current player's row, and updates curRank, oldRank and nextRank from the tier table built by
 * GetPVEConfig. It then hands the page to the caller's callback. GetRankConfig maps a value onto
 * that tier table.
 */
using UnityEngine;
using fortress;
using System;
using System.Linq;

public static class PVELeaderBoard {

	public static class Type
	{
		public static string World = "world";
		public static string Alliance = "alliance";
		public static string League = "league";
	}
	
	public static int curPage = 0;

	private static UnityScript.Lang.Array source = new UnityScript.Lang.Array();
	private static UnityScript.Lang.Array rankSource = new UnityScript.Lang.Array();

	public static RankItem curItem = new RankItem();
	public static RankConfig oldRank = new RankConfig();
	public static RankConfig curRank = new RankConfig();
	public static RankConfig nextRank = new RankConfig();

	public static void SetCurItem(RankItem item)
	{
		curItem = item;
	}

	public static RankConfig GetCurRank()
	{
		return curRank;
	}

	public static RankConfig GetOldRank()
	{
		return oldRank;
	}

	/// <summary>
	/// Any key other than the nine tier keys gives an empty string.
	/// </summary>
	public static string GetRankIconName(string key)
	{
		switch (key) {
		case "PVERank.Tier1" :
			return "Wizard";
		case "PVERank.Tier2" :
			return "GrandMaster";
		case "PVERank.Tier3" :
			return "Master";
		case "PVERank.Tier4" :
			return "Diamond";
		case "PVERank.Tier5" :
			return "Platinum";
		case "PVERank.Tier6" :
			return "Gold";
		case "PVERank.Tier7" :
			return "Silver";
		case "PVERank.Tier8" :
			return "Bronze";
		case "PVERank.Tier9" :
			return "Beginner";
		default :
			return string.Empty;
		}
	}

	/// <summary>
	/// pageIndex is 1-based here; the request sends it minus one, and the callback increments the
	/// reply's page back.
	/// </summary>
	public static void ReqPVELeaderBoard(Boo.Lang.ICallable okCallback, string type, string mapID, string allianceID, int pageIndex, int pageSize, int timePeriodId, bool isElitePVE)
	{
		UnityScript.Lang.Array dataArray = new UnityScript.Lang.Array();
		dataArray.Add(type);
		dataArray.Add(mapID);
		dataArray.Add(allianceID);
		dataArray.Add(pageIndex - 1);
		dataArray.Add(pageSize);

		// The time period is appended only when it is non-zero, so the request carries five or six
		// positional values.
		if (0 != timePeriodId)
			dataArray.Add(timePeriodId);

		Boo.Lang.ICallable completeCallback = new LeaderBoardCallback(okCallback);

		if(isElitePVE)
		{
			UnityNet.reqPVELeaderboardInfo_Elite(dataArray, completeCallback);
		}
		else
		{
			UnityNet.reqPVELeaderboardInfo(dataArray, completeCallback);
		}
	}

	private class LeaderBoardCallback : Boo.Lang.ICallable
	{
		private Boo.Lang.ICallable okCallback;

		public LeaderBoardCallback(Boo.Lang.ICallable okCallback)
		{
			this.okCallback = okCallback;
		}

		public object Call(object[] args)
		{
			OnResult((null != args && args.Length > 0) ? args[0] as HashObject : null);
			return null;
		}

		private void OnResult(HashObject result)
		{
			// A missing reply, or one whose ok is false, leaves all state unchanged and the
			// caller's callback is not run.
			if (null == result)
				return;

			if (Convert.ToBoolean(result["ok"].Value))
			{
				int pageSz = (fortress.Global.INT32(result["page_size"]));
				int pageIdx = (fortress.Global.INT32(result["page"]));
				pageIdx++;
				int totalSize = (fortress.Global.INT32(result["total_amount"]));
				object resultType = result["type"].Value;

				// World boards are capped at 100 entries.
				if (Equals(resultType, PVELeaderBoard.Type.World) && totalSize > 100)
					totalSize = 100;

				// pageAmount rounds up. For example, 45 entries at 20 per page give 3 pages; the
				// third page reads 45 % 20 = 5 rows and the others read 20.
				int pageAmount = (int)(fortress.Global.INT32(totalSize / pageSz)) + (int)((bool)(totalSize % pageSz > 0) ? 1 : 0);
				HashObject infoArray = (result["rank_list"]);

				int curCount = pageSz;
				if (pageIdx == pageAmount && totalSize % pageSz > 0)
					curCount = totalSize % pageSz;
				else if (totalSize == 0)
					curCount = 0;

				source = new UnityScript.Lang.Array();
				UnityScript.Lang.Array pveConfigs = GetPVEConfig();

				// An empty page resets curRank to the unset config.
				if (curCount == 0)
					curRank = new RankConfig();

				for (int i = 0; i < curCount; i++)
				{
					RankItem item = new RankItem();
					if (null != (infoArray[Global.ap + i]))
					{
						item.Rank = (fortress.Global.INT32(infoArray[Global.ap + i]["ord"]));
						item.UserId = (fortress.Global.INT32(infoArray[Global.ap + i]["uid"]));
						item.Score = (fortress.Global.INT64(infoArray[Global.ap + i]["score"]));
						item.Name = (string)(infoArray[Global.ap + i]["name"].Value);
						
						item.AllianceID = (string.Empty + (fortress.Global.INT32(infoArray[Global.ap + i]["aid"])));
						
						item.Race = (fortress.Global.INT32(infoArray[Global.ap + i]["race"]));

						// On league boards, a stored PVERank of -1 means no rank was recorded yet,
						// so the old and current tiers both come from this row. Later replies
						// replace the stored rank only when the tier level changes, so oldRank
						// always ends with curRank's level. nextRank is set only above level 1,
						// from the config list entry at level - 2.
						if (SELSARENPlayer.CurrentPlayer.Tvuid == item.UserId)
						{
							SetCurItem(item);
							if (Equals(resultType, PVELeaderBoard.Type.League))
							{
								if (SELSARENPlayer.CurrentPlayer.PVERank == -1)
								{
									SELSARENPlayer.CurrentPlayer.PVERank = item.Rank;
									oldRank = (GetRankConfig(item.Rank));
									curRank = oldRank;
									if (curRank.level > 1)
									{
										nextRank = (RankConfig)(pveConfigs[curRank.level - 2]);
									}
								}
								else
								{
									curRank = (GetRankConfig(item.Rank));
									if (curRank.level > 1)
										nextRank = (RankConfig)pveConfigs[curRank.level - 2];
									
									oldRank = (GetRankConfig(SELSARENPlayer.CurrentPlayer.PVERank));
									if (curRank.level != oldRank.level)
									{
										oldRank = curRank;
										SELSARENPlayer.CurrentPlayer.PVERank = item.Rank;
									}
								}
							}
							else
								curRank = (GetRankConfig(item.Rank));
							}
						
						source.push(item);
					}
				}

				if (null != okCallback)
					okCallback.Call(new object[] { source, totalSize, pageSz, pageIdx });
			}
		}
	}

	/// <summary>
	/// Rebuilds the tier list on each call from entries t1 to t23 of the game data, skipping
	/// missing entries and setting level to the entry number. It returns a copy of the array.
	/// </summary>
	public static UnityScript.Lang.Array GetPVEConfig()
	{
		HashObject pveConfig = Datas.instance().getGameData()["pveTierConfig"];

		int count = 23;
		rankSource = new UnityScript.Lang.Array();
		for (int i = 1; i < count + 1; i++)
		{
			RankConfig config = new RankConfig();
			if (null != pveConfig["t" + i])
			{
				config.name = (string)(pveConfig["t" + i]["name"].Value);
				config.scoreFrom = (fortress.Global.INT32(pveConfig["t" + i]["from"]));
				config.scoreTo = (fortress.Global.INT32(pveConfig["t" + i]["to"]));
				config.grade = (fortress.Global.INT32(pveConfig["t" + i]["grade"]));
				
				config.level = i;
				rankSource.push(config);
				
				
			}
		}
		return rankSource.slice(0);
	}

	/// <summary>
	/// Picks the first tier whose scoreTo is at least the value; with tiers ending at 10 and 50, a
	/// value of 30 gives the second tier.
	/// </summary>
	public static RankConfig GetRankConfig(int score)
	{	
		UnityScript.Lang.Array pveConfigs = GetPVEConfig();
		
		int index = 0;
		for (; index < pveConfigs.length; index++)
		{
			RankConfig config = pveConfigs[index] as RankConfig;
			if (score <= config.scoreTo)
			{
				break;
			}
		}
		
		// A value above every tier's scoreTo falls back to the last tier, or to an empty config
		// when there are no tiers.
		if (index >= pveConfigs.length)
			return pveConfigs.length > 0 ? (RankConfig)pveConfigs[pveConfigs.length - 1] : new RankConfig();
		return (RankConfig)pveConfigs[index];
	}

}

/// <summary>
/// Defaults of -1 and empty strings mark a row that has not been filled from a reply.
/// </summary>
[Serializable]
public class RankItem
{
	public int Rank;
	public int UserId;
	public long Score;
	public string Name;
	public string AllianceID;
	public int Race;

	public RankItem()
	{
		Rank = -1;
		UserId = -1;
		Score = -1;
		Name = string.Empty;
		AllianceID = string.Empty;
		Race = -1;
	}
}

/// <summary>
/// Every field defaults to -1, so an unset config has level -1 and fails the level &gt; 1 checks.
/// </summary>
[Serializable]
public class RankConfig
{
	public string name;
	public int scoreFrom;
	public int scoreTo;
	public int grade;
	public int level;

	public RankConfig()
	{
		name = string.Empty;
		scoreFrom = -1;
		scoreTo = -1;
		grade = -1;
		level = -1;
	}
}
