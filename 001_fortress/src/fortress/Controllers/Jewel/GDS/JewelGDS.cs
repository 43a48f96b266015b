/*
 * Loads jewel definitions from a local data file named per world and indexes them for lookup.
 * Instance lazily creates a singleton that is dropped on restart. LoadFromLocal must run before
 * lookups: it fills gdsData, builds the category-and-level map, then links each jewel to its
 * next-level version through upgradeResult.
 */
using fortress.Models.Jewel;
using System;
using System.Collections.Generic;

namespace fortress.Controllers.Jewel.GDS
{
	public class JewelGDS : fortress.GDS
	{
		protected GDSData<fortress.Models.Jewel.JewelData> gdsData;

		protected Dictionary<int, fortress.Models.Jewel.JewelData> levelMap;

		private static JewelGDS s_instance = null;

		private JewelGDS()
		{
		}

		public static JewelGDS Instance()
		{
			if (s_instance == null)
			{
				s_instance = new JewelGDS();
				s_instance.Init();
				// Clearing the singleton on restart makes the next Instance call build and Init a
				// fresh object.
				RestartEventTrigger.RegisterEvent(delegate
				{
					s_instance = null;
				});
			}
			return s_instance;
		}

		public override bool LoadFromLocal()
		{
			gdsData = LoadFromLocal<fortress.Models.Jewel.JewelData>();
			bool loaded = gdsData != null;
			if (loaded)
			{
				BuildLevelMap();
				UpdateJewelData();
			}
			return loaded;
		}

		private void BuildLevelMap()
		{
			if (levelMap == null)
			{
				levelMap = new Dictionary<int, fortress.Models.Jewel.JewelData>();
			}
			else
			{
				levelMap.Clear();
			}
			foreach (fortress.Models.Jewel.JewelData jewel in gdsData.dictionary.Values)
			{
				// Dictionary.Add throws if two jewels share the same category and level.
				levelMap.Add(GetLevelMapKey(jewel.category, jewel.level), jewel);
			}
		}

		private void UpdateJewelData()
		{
			foreach (fortress.Models.Jewel.JewelData jewel in gdsData.dictionary.Values)
			{
				jewel.BuildEffects();
				fortress.Models.Jewel.JewelData nextLevelJewel;
				// A jewel at the top level finds no entry here and keeps its current
				// upgradeResult.
				if (levelMap.TryGetValue(GetLevelMapKey(jewel.category, jewel.level + 1), out nextLevelJewel))
				{
					jewel.upgradeResult = nextLevelJewel;
				}
			}
		}

		private int GetLevelMapKey(int category, int level)
		{
			// Category shifted left 8 bits plus level; for example, category 3 and level 2 give
			// 768 + 2 = 770. Keys stay unique only while level is below 256.
			return (category << 8) + level;
		}

		public fortress.Models.Jewel.JewelData GetJewelData(int id)
		{
			if (gdsData != null)
			{
				// Once data is loaded, an unknown id makes the indexer throw KeyNotFoundException
				// instead of returning null.
				return gdsData.dictionary[Convert.ToString(id)];
			}
			return null;
		}

		public fortress.Models.Jewel.JewelData GetJewelData(int type, int level)
		{
			return null;
		}

		public override string GetFullFileName()
		{
			// The file name is "jgds_" followed by the world id, so each world reads its own file.
			return GetFileName() + "_" + getWorldId();
		}

		public override string GetFileName()
		{
			return "jgds";
		}
	}
}
