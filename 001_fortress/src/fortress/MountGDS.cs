/*
 * Loads mount rows from the CSV named MountGDSCSV into a per-mount list kept ascending by level,
 * and records the highest rarity seen. GetMountGDS resolves a mount id and level to one row, which
 * MountItem uses for its fullness decay rates. The lazy Instance calls Init on first access.
 */
using System;
using System.Collections.Generic;

namespace fortress
{
	public class MountGDS : GDS_CSV
	{
		public MountGDS()
			: base()
		{
		}

		protected static MountGDS _sInstance;

		public static MountGDS Instance
		{
			get
			{
				if (_sInstance == null)
				{
					_sInstance = new MountGDS();
					_sInstance.Init();
				}
				return _sInstance;
			}
		}

		public override string GetFileName()
		{
			return "MountGDSCSV";
		}

		protected override void ParseCSVData(CSVReader csvReader)
		{
			base.ParseCSVData(csvReader);
			try
			{
				ReadCSV(csvReader);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log("Parse mountGDS error :" + e.Message);
				UnityEngine.Debug.Log(e.StackTrace);
			}
		}

		private void ReadCSV(CSVReader reader)
		{
			// mData is rebuilt on every read, but mMaxRareLv is not reset, so it only ever grows.
			mData = new Dictionary<int, List<ItemMountGDS>>();
			reader.ReadNextRecord();
			List<ItemMountGDS> list = null;
			while (reader.ReadNextRecord())
			{
				var itemMountGDS = new ItemMountGDS();
				itemMountGDS.mountId = Global.INT32(reader.Fields[0]);
				itemMountGDS.iconPic = Global.ToString(reader.Fields[1]);
				itemMountGDS.rare = Global.INT32(reader.Fields[2]);
				// The requirement cell is type_value and only type 1 is used: "1_30" sets
				// knightLvReq to 30, and a cell without '_' leaves it 0.
				var requirement = Global.ToString(reader.Fields[3]);
				var requirementParts = requirement.Split(new[]
				{
					'_'
				});
				if (requirementParts.Length >= 2)
				{
					var requirementType = Global.INT32(requirementParts[0]);
					var requirementValue = Global.INT32(requirementParts[1]);
					if (requirementType == 1)
					{
						itemMountGDS.knightLvReq = requirementValue;
					}
				}
				// Columns 4 to 6 are skipped. The columns divided by 100 become fractions, e.g.
				// 250 becomes 2.5, while limit, restore, exp, feed and downtime stay whole
				// numbers.
				itemMountGDS.level = Global.INT32(reader.Fields[7]);
				itemMountGDS.attack = Global.INT32(reader.Fields[8]) / 100f;
				itemMountGDS.life = Global.INT32(reader.Fields[9]) / 100f;
				itemMountGDS.speed = Global.INT32(reader.Fields[10]) / 100f;
				itemMountGDS.load = Global.INT32(reader.Fields[11]) / 100f;
				itemMountGDS.limit = Global.INT32(reader.Fields[12]);
				itemMountGDS.steal = Global.INT32(reader.Fields[13]) / 100f;
				itemMountGDS.protect = Global.INT32(reader.Fields[14]) / 100f;
				itemMountGDS.restore = Global.INT32(reader.Fields[15]);
				itemMountGDS.exp = Global.INT32(reader.Fields[16]);
				itemMountGDS.feed = Global.INT32(reader.Fields[17]);
				itemMountGDS.downtime = Global.INT32(reader.Fields[18]);
				itemMountGDS.downPercentHigh = Global.FLOAT(reader.Fields[19]);
				itemMountGDS.downPercentMiddle = Global.FLOAT(reader.Fields[20]);
				itemMountGDS.downPercentLow = Global.FLOAT(reader.Fields[21]);
				if (mMaxRareLv < itemMountGDS.rare)
				{
					mMaxRareLv = itemMountGDS.rare;
				}
				if (!mData.TryGetValue(itemMountGDS.mountId, out list))
				{
					list = new List<ItemMountGDS>();
					mData.Add(itemMountGDS.mountId, list);
				}
				// Keeps the list ascending by level without a sort. A higher level is appended;
				// otherwise a scan from the end inserts the row after the first smaller level, or
				// at the front if none is smaller. For example, levels [1, 3] plus 2 give [1, 2,
				// 3], and an equal level lands before the existing row.
				if (list.Count <= 0 || list[list.Count - 1].level < itemMountGDS.level)
				{
					list.Add(itemMountGDS);
				}
				else
				{
					for (var i = list.Count - 1; i >= 0; i--)
					{
						if (list[i].level < itemMountGDS.level)
						{
							list.Insert(i + 1, itemMountGDS);
							break;
						}
						if (i == 0)
						{
							list.Insert(0, itemMountGDS);
						}
					}
				}
			}
		}

		public ItemMountGDS GetMountGDS(int mountId, int level)
		{
			ItemMountGDS result = null;
			if (level <= 0)
			{
				return result;
			}
			List<ItemMountGDS> list = null;
			if (mData.TryGetValue(mountId, out list))
			{
				// Fast path for levels 1..n stored without gaps, where level L sits at index L-1,
				// e.g. level 3 at index 2. With distinct positive levels in ascending order, L can
				// never lie past index L-1, so a mismatch is resolved by scanning downward from
				// there.
				if (level <= list.Count)
				{
					result = list[level - 1];
					if (result.level != level)
					{
						result = null;
						for (var i = level - 1; i >= 0; i--)
						{
							if (list[i].level == level)
							{
								result = list[i];
								break;
							}
						}
					}
				}
				else
				{
					// A level above the row count is searched over the whole list; a missing mount
					// id or level returns null.
					for (var j = list.Count - 1; j >= 0; j--)
					{
						if (list[j].level == level)
						{
							result = list[j];
							break;
						}
					}
				}
			}
			return result;
		}

		public int GetMaxRareLv()
		{
			return mMaxRareLv;
		}

		private int mMaxRareLv;
		private Dictionary<int, List<ItemMountGDS>> mData = new Dictionary<int, List<ItemMountGDS>>();

		public class ItemMountGDS
		{
			public ItemMountGDS()
				: base()
			{
			}

			public int mountId;
			public string iconPic;
			public int rare;
			public int knightLvReq;
			public int level;
			public float attack;
			public float life;
			public float speed;
			public float load;
			public int limit;
			public float steal;
			public float protect;
			public int restore;
			public int exp;
			public int feed;
			public int downtime;
			public float downPercentHigh;
			public float downPercentMiddle;
			public float downPercentLow;
		}
	}
}
