/*
 * Turns a server HashObject into one PVE level record and keeps its time-dependent and battle
 * state. The constructor branches on the "type" value. "allianceboss" levels read a countdown, a
 * boss round, a position and current boss hit points. Every other type reads its rewards, drop
 * items, distance and location from the map data. Both paths then read the same optional display
 * and time keys. After construction, Update counts the alliance boss countdown down, syncRes
 * overwrites the resource rewards, and SetEnemiesDetail fills the enemy list that
 * CheckHasEnemiesDetail and EnemiesDetail later expose.
 */
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System;
using System.Collections;
using System.Text;
using Boo.Lang;
using fortress;
using UnityEngine;

[Serializable]
public class PVELevel
{
	[Serializable]
	public class lScoreDetail
	{
		public long lid;

		public long s1;

		public long s2;

		public long s3;

		public long st;

		public long s1t;

		public long s2t;

		public long s3t;

		public long stt;

		/// <summary>
		/// Sets only the level id; the eight score fields keep whatever values they already had.
		/// </summary>
		public virtual void mergeData(long levelId)
		{
			this.lid = levelId;
		}

		/// <summary>
		/// Current scores come from "detail" and "st". The parallel "t" fields come from "detailt"
		/// and "stt", using the same three sub keys.
		/// </summary>
		public virtual void mergeData(long levelId, HashObject ls)
		{
			this.lid = levelId;
			this.s1 = Global.INT64(ls["detail"]["ua"].Value);
			this.s2 = Global.INT64(ls["detail"]["ud"].Value);
			this.s3 = Global.INT64(ls["detail"]["tm"].Value);
			this.st = Global.INT64(ls["st"].Value);
			this.s1t = Global.INT64(ls["detailt"]["ua"].Value);
			this.s2t = Global.INT64(ls["detailt"]["ud"].Value);
			this.s3t = Global.INT64(ls["detailt"]["tm"].Value);
			this.stt = Global.INT64(ls["stt"].Value);
		}

		public lScoreDetail() : base()
		{
		}
	}

	[Serializable]
	public class lEnemyDetail
	{
		public string troopName;

		public int troopCount;
	}

	/// <summary>
	/// IsLocked tests only the locked value. The constructor starts every level at invisible, and
	/// alliance bosses at normal.
	/// </summary>
	[Serializable]
	public enum renderState
	{
		invisible,
		firstshow,
		locked,
		unlock,
		hilight,
		h2normal,
		normal
	}

	public long bossTypeID;

	public long Id;

	public string type;

	public PVELevel.renderState showState;

	public bool isStoryShow;

	public int x;

	public int y;

	public int Distance;

	public int curMapID;

	public PVEManager.lItemPos levelPos;

	public string Icon;

	public int Location;

	public string headInMap;

	public HashObject Guides;

	public long BossHP;

	public long curBossHP;

	public PVELevel.lScoreDetail ScoreDetail;

	public string kLevel;

	public int gotKeyCount;

	public long[] Res;

	public long Might;

	public string kicon;

	public string Figure;

	public bool Repeatable;

	public int xp;

	public int resultXp;

	public int staminaCost;

	public int[] PrizeIdArray;

	public int[] PrizeCountArray;

	public int[] PrizeResultIdArray;

	public int[] PrizeResultCountArray;

	public int[] DropItemIds;

	public long MarchTime;

	public int PrizeId;

	public int PrizeResultId;

	public int PrizeCount;

	public int marchId;

	public bool winABattle;

	public long lastTime;

	public string bossName;

	public int bossRound;

	public long creteTime;

	public bool passed;

	public string name_key;

	public string desc_key;

	public string displayHero;

	public int displayItem;

	public int[] displayGear;

	public long startTime;

	public long endTime;

	public string glory;

	public int gloryTimes;

	public int gloryLimit;

	public string extraGlory;

	/// <summary>
	/// Set only for alliance bosses whose data carries a "campaignType" key; otherwise it stays 0.
	/// </summary>
	private int campaignType;

	/// <summary>
	/// Stays null until SetEnemiesDetail receives data with an "info" key.
	/// </summary>
	private UnityScript.Lang.Array enemiesDetail;

	public PVELevel(HashObject data) : base()
	{
		// Each prize array has exactly two slots, so at most two "showDropItem" entries are ever
		// stored.
		this.PrizeIdArray = new int[2];
		this.PrizeCountArray = new int[2];
		this.PrizeResultIdArray = new int[2];
		this.PrizeResultCountArray = new int[2];
		this.bossName = string.Empty;
		this.name_key = string.Empty;
		this.desc_key = string.Empty;
		this.displayHero = string.Empty;
		this.glory = "0";
		this.extraGlory = "0";
		this.Id = Global.INT64(data["id"]);
		// Integer division gives the map id, e.g. Id 12005 becomes map 12.
		this.curMapID = (int)(this.Id / 1000L);
		this.showState = PVELevel.renderState.invisible;
		this.kicon = string.Empty;
		if (!RuntimeServices.EqualityOperator(data["kicon"], null))
		{
			this.kicon = (string)data["kicon"].Value;
		}
		this.headInMap = string.Empty;
		if (!RuntimeServices.EqualityOperator(data["headInMap"], null))
		{
			this.headInMap = (string)data["headInMap"].Value;
		}
		this.Might = Global.INT64(data["npc_might"].Value);
		// This default holds unless the level is a "boss" or "allianceboss", which overwrite it
		// below.
		this.BossHP = 9999;
		this.Icon = (string)data["icon"].Value;
		this.winABattle = true;
		this.ScoreDetail = new PVELevel.lScoreDetail();
		this.type = (string)data["type"].Value;
		this.kLevel = Global.GetString(data["klv"].Value);
		if (!RuntimeServices.EqualityOperator(data["energy"], null))
		{
			this.staminaCost = Global.INT32(data["energy"].Value);
		}
		if (this.type == "allianceboss")
		{
			// creteTime is stamped with the current time so the first Update measures elapsed time
			// from construction.
			this.lastTime = Global.INT64(data["lastTime"]);
			this.creteTime = GameMain.unixtime();
			this.PrizeId = Global.INT32(data["bestRewards"]);
			this.bossRound = Global.INT32(data["round"]);
			this.Repeatable = true;
			// Position is read only when both keys exist; otherwise x and y stay 0.
			if (data["x"] != null && data["y"] != null)
			{
				this.x = Global.INT32(data["x"]);
				this.y = Global.INT32(data["y"]);
			}
			this.showState = PVELevel.renderState.normal;
			this.Distance = 1;
			this.Res = new long[5];
			this.Guides = null;
			this.bossName = data["bossName"].Value.ToString();
			// The unit count is read as a 32-bit value and widened; the current hit points come
			// from "hp" as a 64-bit value.
			this.BossHP = (long)Global.INT32(data["unitNum"]);
			this.curBossHP = Global.INT64(data["hp"]);
			this.bossTypeID = Global.INT64(data["bossID"]);
			if (!RuntimeServices.EqualityOperator(data["campaignType"], null))
			{
				this.CampaignType = Global.INT32(data["campaignType"].Value);
			}
		}
		else
		{
			if (this.type == "boss")
			{
				// A plain boss starts at full health: current hit points equal the maximum.
				this.BossHP = Global.INT64(data["npc_life"]);
				this.curBossHP = this.BossHP;
			}
			this.Guides = data["narrative"];
			this.isStoryShow = false;
			this.Res = new long[5];
			// Slots 0 to 4 hold gold, food, wood, stone and ore; syncRes later refills the same
			// slots from "gold" and "r1" to "r4".
			this.Res[0] = Global.INT64(data["reward"]["gold"]);
			this.Res[1] = Global.INT64(data["reward"]["food"]);
			this.Res[2] = Global.INT64(data["reward"]["wood"]);
			this.Res[3] = Global.INT64(data["reward"]["stone"]);
			this.Res[4] = Global.INT64(data["reward"]["ore"]);
			if (!RuntimeServices.EqualityOperator(data["kXp"], null))
			{
				this.xp = Global.INT32(data["kXp"].Value);
			}
			if (!RuntimeServices.EqualityOperator(data["showDropItem"], null))
			{
				UnityScript.Lang.Array dropItemKeys = _Global.GetObjectKeys(data["showDropItem"]);
				// A keyed "showDropItem" fills the two prize slots in key order, so with three
				// entries the third is dropped. A value without keys is instead read as a single
				// item id into PrizeId.
				if (dropItemKeys.length > 0)
				{
					int i = 0;
					IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(dropItemKeys);
					while (i < this.PrizeIdArray.Length && enumerator.MoveNext())
					{
						object key = enumerator.Current;
						HashObject dropItem = data["showDropItem"][(string)key];
						UnityRuntimeServices.Update(enumerator, key);
						this.PrizeIdArray[i] = Global.INT32(dropItem["itemId"].Value);
						this.PrizeCountArray[i] = Global.INT32(dropItem["count"].Value);
						i++;
					}
				}
				else
				{
					this.PrizeId = Global.INT32(data["showDropItem"]);
				}
			}
			else
			{
				this.PrizeId = 0;
			}
			if (!RuntimeServices.EqualityOperator(data["showDropItems"], null))
			{
				// The array size matches the table count, and each key is built from Global.ap
				// plus an index, so 3 entries read indices 0, 1 and 2.
				Hashtable dropItems = data["showDropItems"].Table;
				this.DropItemIds = new int[dropItems.Count];
				for (int i = 0; i < dropItems.Count; i++)
				{
					this.DropItemIds[i] = Global.INT32(dropItems[Boo.Lang.Runtime.RuntimeServices.op_Addition(Global.ap, i)]);
				}
			}
			this.Distance = Global.INT32(data["distance"]);
			this.Location = Global.INT32(data["location"]);
			if (!RuntimeServices.EqualityOperator(data["repeatable"], null))
			{
				// Only the exact value "1" makes the level repeatable. If the key is absent, the
				// field keeps its default of false.
				this.Repeatable = RuntimeServices.EqualityOperator(data["repeatable"].Value, "1");
			}
			this.x = Global.INT32(data["x"]);
			this.y = Global.INT32(data["y"]);
		}
		if (!RuntimeServices.EqualityOperator(data["knameId"], null))
		{
			this.name_key = (string)data["knameId"].Value;
		}
		if (!RuntimeServices.EqualityOperator(data["ldescId"], null))
		{
			this.desc_key = (string)data["ldescId"].Value;
		}
		if (!RuntimeServices.EqualityOperator(data["comboDisplayHero"], null))
		{
			HashObject displayHeroes = data["comboDisplayHero"];
			// Only the entry at index "0" is used, even when several display heroes are listed.
			this.displayHero = (string)displayHeroes[Boo.Lang.Runtime.RuntimeServices.op_Addition(Global.ap, "0")].Value;
		}
		if (!RuntimeServices.EqualityOperator(data["comboDisplayItem"], null))
		{
			HashObject displayItems = data["comboDisplayItem"];
			this.displayItem = Global.INT32(displayItems[Boo.Lang.Runtime.RuntimeServices.op_Addition(Global.ap, "0")].Value);
		}
		if (!RuntimeServices.EqualityOperator(data["comboGear"], null))
		{
			Hashtable gearIds = data["comboGear"].Table;
			this.displayGear = new int[gearIds.Count];
			// Uses the same index-keyed read as DropItemIds, but each value is read as 64 bits and
			// narrowed to int.
			int len = gearIds.Count;
			for (int i = 0; i < len; i++)
			{
				this.displayGear[i] = (int)Global.INT64(gearIds[Boo.Lang.Runtime.RuntimeServices.op_Addition(Global.ap, i)]);
			}
		}
		// startTime and endTime stay 0 when their keys are absent.
		if (!RuntimeServices.EqualityOperator(data["startTime"], null))
		{
			this.startTime = Global.INT64(data["startTime"]);
		}
		if (!RuntimeServices.EqualityOperator(data["endTime"], null))
		{
			this.endTime = Global.INT64(data["endTime"]);
		}
	}

	public virtual int CampaignType
	{
		get
		{
			return this.campaignType;
		}
		set
		{
			this.campaignType = value;
		}
	}

	public virtual UnityScript.Lang.Array EnemiesDetail
	{
		get
		{
			return this.enemiesDetail;
		}
	}

	public virtual void Update()
	{
		// Runs only while time remains. For example, lastTime 100, creteTime 1000 and now 1030
		// give a delta of 30, so lastTime becomes 70 and creteTime becomes 1030. The result is
		// clamped at 0.
		if (this.lastTime > 0)
		{
			long now = GameMain.unixtime();
			long deltatime = now - this.creteTime;
			this.creteTime = now;
			this.lastTime -= deltatime;
			if (this.lastTime < 0)
			{
				this.lastTime = 0;
			}
		}
	}

	public virtual string Name
	{
		get
		{
			// The localisation key joins a prefix with Id, e.g. Id 12005 gives
			// "pve_title.l_12005"; kName uses the "pve_kname.l_" prefix the same way.
			return Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition("pve_title.l_", this.Id));
		}
	}

	public virtual string kName
	{
		get
		{
			return Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition("pve_kname.l_", this.Id));
		}
	}

	public virtual void setBattleResult(bool param)
	{
		// winABattle starts as true in the constructor and changes only here.
		this.winABattle = param;
	}

	public virtual long Order
	{
		get
		{
			return this.Id;
		}
	}

	public virtual void syncRes(HashObject obj)
	{
		// Any array shorter than five slots is replaced before the five writes, so the indexes
		// below stay in range.
		if (this.Res.Length < 5)
		{
			this.Res = new long[5];
		}
		this.Res[0] = Global.INT64(obj["gold"]);
		this.Res[1] = Global.INT64(obj["r1"]);
		this.Res[2] = Global.INT64(obj["r2"]);
		this.Res[3] = Global.INT64(obj["r3"]);
		this.Res[4] = Global.INT64(obj["r4"]);
	}

	public virtual string MarchDes
	{
		get
		{
			// Always empty at this level of the class.
			return string.Empty;
		}
	}

	public virtual int ReportId
	{
		get
		{
			// Always 0 here.
			return 0;
		}
	}

	public virtual void SetMarchId(int id)
	{
		this.marchId = id;
	}

	public virtual int MarchId
	{
		get
		{
			return this.marchId;
		}
	}

	public virtual bool IsLocked
	{
		get
		{
			return this.showState == PVELevel.renderState.locked;
		}
	}

	/// <summary>
	/// Returns true only when a list exists and holds at least one entry.
	/// </summary>
	public virtual bool CheckHasEnemiesDetail()
	{
		bool result = !(this.enemiesDetail == null);
		if (result)
		{
			result = this.enemiesDetail.Count > 0;
		}
		return result;
	}

	public virtual void SetEnemiesDetail(HashObject result)
	{
		// When the result or its "info" key is missing, any earlier list is left unchanged;
		// otherwise it is rebuilt from scratch.
		if (result != null && !RuntimeServices.EqualityOperator(result["info"], null))
		{
			this.enemiesDetail = new UnityScript.Lang.Array();
			UnityScript.Lang.Array keys = _Global.GetObjectKeys(result["info"]);
			for (int i = 0; i < keys.Count; i++)
			{
				string key = (string)keys[i];
				// Every "r" is stripped from the key before parsing, e.g. "r3" gives unit id 3.
				int unitId = Global.INT32(Convert.ToString(key).Replace("r", string.Empty));
				UnityScript.Lang.Array subkeys = _Global.GetObjectKeys(result["info"][key]);
				for (int j = 0; j < subkeys.Count; j++)
				{
					string subkey = (string)subkeys[j];
					// Each sub key adds one entry. Its name is looked up with the unit id and
					// "unitName." plus the sub key, and its count comes from the nested value.
					string troopName = Data.getArString(unitId, Boo.Lang.Runtime.RuntimeServices.op_Addition("unitName.", subkey));
					PVELevel.lEnemyDetail info = new PVELevel.lEnemyDetail();
					info.troopName = troopName;
					info.troopCount = Global.INT32(result["info"][key][subkey]);
					this.enemiesDetail.Add(info);
				}
			}
		}
	}
}
