/*
 * Requests one page of a leaderboard from the server and turns the reply into a list of row
 * objects. ReqLeaderBoard sends the query. Its callback works out how many rows the requested page
 * holds and parses that many: GloryVo rows for the glory board, MightItem rows for any other type.
 * It caches the list and the server's update time in static fields, then passes the list to the
 * caller.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using fortress;
using fortress.Models.Glory;
using System;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

public static class Leaderboard
{
	/// <summary>
	/// Board names for the type argument; only Glory changes how the reply is parsed.
	/// </summary>
	public static class Type
	{
		[System.NonSerialized]
		public static string Might = "might";

		[System.NonSerialized]
		public static string Killed = "killed";

		[System.NonSerialized]
		public static string Gained = "gained";

		[System.NonSerialized]
		public static string Glory = "glory";
	}

	public static class TypeInt
	{
		[System.NonSerialized]
		public static int MightInt = 1;

		[System.NonSerialized]
		public static int KilledInt = 2;

		[System.NonSerialized]
		public static int GainedInt = 3;

		[System.NonSerialized]
		public static int GloryInt = 4;
	}

	public static class DateType
	{
		[System.NonSerialized]
		public static string All = "all";

		[System.NonSerialized]
		public static string LastWeek = "lastweek";

		[System.NonSerialized]
		public static string ThisWeek = "thisweek";
	}

	/// <summary>
	/// Server update time of the leaderboard data, taken from the reply's "lastUpdate". It stays 0
	/// until a successful reply carries that field.
	/// </summary>
	[System.NonSerialized]
	private static long lastUpdate = 0L;

	/// <summary>
	/// Rows of the most recently received page, replaced on each successful reply.
	/// </summary>
	[System.NonSerialized]
	private static Array source = new Array();

	public static long GetLastUpdate()
	{
		return Leaderboard.lastUpdate;
	}

	/// <summary>
	/// pageIndex counts from 1 but is sent counting from 0. The first request argument is 2 when a
	/// non-empty keyword is given and 1 otherwise. The callback runs only when the reply's "ok" is
	/// true. It receives the rows, the total player count, the page size, the 1-based page index
	/// and the raw reply.
	/// </summary>
	public static void ReqLeaderBoard(ICallable okCallback, int pageIndex, string keyword, string type, string date)
	{
		ActionType request_type = ActionType.Browse;
		Array requestArgs = new Array();
		if (keyword != null && !(keyword == string.Empty))
		{
			requestArgs.Add(2);
		}
		else
		{
			requestArgs.Add(1);
		}
		requestArgs.Add(pageIndex - 1);
		requestArgs.Add(keyword);
		requestArgs.Add(type);
		requestArgs.Add(date);
		UnityNet.reqLeaderboardInfo(requestArgs, new CompilerGenerated.HashObjectCallable(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				if (result["lastUpdate"] != null)
				{
					Leaderboard.lastUpdate = _Global.INT64(result["lastUpdate"]);
				}
				int totalPlayers = _Global.INT32(result["totalPlayer"]);
				int pageSize = _Global.INT32(result["pageSize"]);
				// The page count rounds up: 45 players at 20 per page give 2 full pages plus 1, so
				// 3.
				int pageCount = _Global.INT32(totalPlayers / pageSize) + ((totalPlayers % pageSize <= 0) ? 0 : 1);
				HashObject list = result["leaderboard"];
				int count = pageSize;
				// Only the last page can be short. In that example, page 3 holds 45 % 20 = 5 rows
				// and every other page holds 20. With no players there are no rows.
				if (pageIndex == pageCount && totalPlayers % pageSize > 0)
				{
					count = totalPlayers % pageSize;
				}
				else if (totalPlayers == 0)
				{
					count = 0;
				}
				if (type.Equals(Leaderboard.Type.Glory))
				{
					Leaderboard.source = Leaderboard.ParseResponseDataForGlory(list, count);
				}
				else
				{
					Leaderboard.source = Leaderboard.ParseResponseDataForMight(list, count);
				}
				if (okCallback != null)
				{
					okCallback.Call(new object[]
					{
						Leaderboard.source,
						totalPlayers,
						pageSize,
						pageIndex,
						result
					});
				}
			}
		}), null);
	}

	/// <summary>
	/// Builds up to count GloryVo rows, read from keys made of _Global.ap plus 0 to count-1.
	/// Missing entries are skipped, so the list can be shorter than count. Alliance name is
	/// optional, and the buff fields are set only when both the buff value and the buff type are
	/// present.
	/// </summary>
	private static Array ParseResponseDataForGlory(HashObject list, int count)
	{
		Array entries = new Array();
		for (int i = 0; i < count; i++)
		{
			if (list[_Global.ap + i] != null)
			{
				GloryVo gloryVo = new GloryVo();
				gloryVo.userId = _Global.INT32(list[_Global.ap + i]["userId"]);
				gloryVo.raceId = _Global.INT32(list[_Global.ap + i]["race"]);
				gloryVo.rank = _Global.INT32(list[_Global.ap + i]["rank"]);
				object displayName = list[_Global.ap + i]["displayName"].Value;
				gloryVo.userName = ((!(displayName is string)) ? ((string)RuntimeServices.Coerce(displayName, typeof(string))) : ((string)displayName));
				gloryVo.glory = _Global.INT64(list[_Global.ap + i]["glory"]);
				gloryVo.allianceId = _Global.INT32(list[_Global.ap + i]["allianceId"]);
				if (list[_Global.ap + i]["allianceName"] != null)
				{
					object allianceName = list[_Global.ap + i]["allianceName"].Value;
					gloryVo.allianceName = ((!(allianceName is string)) ? ((string)RuntimeServices.Coerce(allianceName, typeof(string))) : ((string)allianceName));
				}
				object gloryIcon = list[_Global.ap + i]["gloryIcon"].Value;
				gloryVo.badgeName = ((!(gloryIcon is string)) ? ((string)RuntimeServices.Coerce(gloryIcon, typeof(string))) : ((string)gloryIcon));
				if (list[_Global.ap + i]["gloryBuffValue"] != null && list[_Global.ap + i]["gloryBuffType"] != null)
				{
					gloryVo.gloryBuffValue = _Global.ToString(list[_Global.ap + i]["gloryBuffValue"].Value);
					gloryVo.gloryBuffType = _Global.INT32(list[_Global.ap + i]["gloryBuffType"]);
				}
				entries.push(gloryVo);
			}
		}
		return entries;
	}

	/// <summary>
	/// Uses the same indexing to build MightItem rows. Display name and alliance name are optional,
	/// and the numeric fields are converted with the _Global helpers.
	/// </summary>
	private static Array ParseResponseDataForMight(HashObject list, int count)
	{
		Array entries = new Array();
		for (int i = 0; i < count; i++)
		{
			MightItem mightItem = new MightItem();
			if (list[_Global.ap + i] != null)
			{
				if (list[_Global.ap + i]["displayName"] != null)
				{
					object displayName = list[_Global.ap + i]["displayName"].Value;
					mightItem.Name = ((!(displayName is string)) ? ((string)RuntimeServices.Coerce(displayName, typeof(string))) : ((string)displayName));
				}
				if (list[_Global.ap + i]["allianceName"] != null)
				{
					object allianceName = list[_Global.ap + i]["allianceName"].Value;
					mightItem.AllianceName = ((!(allianceName is string)) ? ((string)RuntimeServices.Coerce(allianceName, typeof(string))) : ((string)allianceName));
				}
				mightItem.AllianceId = _Global.INT32(list[_Global.ap + i]["allianceId"]);
				mightItem.Might = _Global.INT64(list[_Global.ap + i]["might"]);
				mightItem.Rank = _Global.INT32(list[_Global.ap + i]["rank"]);
				mightItem.UserId = _Global.INT32(list[_Global.ap + i]["userId"]);
				mightItem.Race = _Global.INT32(list[_Global.ap + i]["race"]);
				entries.push(mightItem);
			}
		}
		return entries;
	}
}
