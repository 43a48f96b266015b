/*
 * Serializable JSON-mapped types for an alliance battle replay. JsonName attributes map short JSON
 * keys onto fields. ReplayData holds the list of entities and, for each round, a list of
 * per-entity hp results.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace fortress.Models.AllianceWar.BattleReplay
{
	/// <summary>
	/// 实体每一回合的伤害
	/// </summary>
	[Serializable]
	[JsonName("entityround")]
	public class EntityRoundData
	{
		[JsonName("id")]
		public string id;

		[JsonName("hp")]
		public int resultHp;

		public EntityRoundData() { }

		public EntityRoundData(string _id, int _hp)
		{
			this.id = _id;
			this.resultHp = _hp;
		}

		public override string ToString()
		{
			return "id=" + id + "\thp=" + resultHp;
		}
	}

	/// <summary>
	/// 回放实体的数据
	/// </summary>
	[Serializable]
	[JsonName("entityinfo")]
	public class EntityInfoData
	{
		[JsonName("id")]
		public string id;

		/// <summary>
		/// The JSON key "side" is read into a bool.
		/// </summary>
		[JsonName("side")]
		public bool attack;

		[JsonName("type")]
		public EntityType type;

		[JsonName("name")]
		public string name;

		[JsonName("race")]
		public  int race;

		[JsonName("ctype")]
		public int cityOrder;

		[JsonName("kname")]
		public int protoId;

		[JsonName("klv")]
		public int level;

		[JsonName("kstar")]
		public int starLevel;

		/// <summary>
		/// The JSON key "maxhp" fills hp.
		/// </summary>
		[JsonName("maxhp")]
		public int hp;
	}

	/// <summary>
	/// AllianceWarBattleReplayData: 联盟战斗回放数据
	/// </summary>
	[Serializable]
	[JsonName("ReplayData")]
	public class ReplayData
	{
		[JsonName("infolist")]
		public IList<EntityInfoData> entityInfoData;

		[JsonName("roundsdata")]
		public IList<IList<EntityRoundData>> allEntityRoundData;

		/// <summary>
		/// Only the entity list is created here. allEntityRoundData stays null until
		/// deserialization or the caller sets it, and GetRoundCount throws until then.
		/// </summary>
		public  ReplayData()
        {
			
			this.entityInfoData = new List<EntityInfoData>();
        }
		
		/// <summary>
		/// The round index is zero-based, so the first round is 0.
		/// </summary>
		public IList<EntityRoundData> GetRoundData ( int round)
		{
			return this.allEntityRoundData[round];
		}

		public int GetRoundCount()
		{
			return allEntityRoundData.Count;
		}
	}
}
