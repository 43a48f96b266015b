/*
 * Loads the jewel table into a lazily created singleton, then indexes it by category and level so
 * each jewel can link to its next-level version. A restart event drops the instance, so the next
 * Instance call builds and loads a fresh one.
 */
using System;
using System.Collections.Generic;

namespace fortress.Models.Jewel.GDS
{
	public class JewelGDS : global::fortress.GDS
	{
		protected GDSData<JewelData> gdsData;

		protected Dictionary<int, JewelData> levelMap;

		JewelGDS()
		{
		}

		static JewelGDS s_instance=null;

		public static JewelGDS Instance()
		{
			if (s_instance == null) {
				s_instance=new JewelGDS();
				s_instance.Init();
				RestartEventTrigger.RegisterEvent(OnRestart);
			}
			return s_instance;
		}

		static void OnRestart()
		{
			s_instance=null;
		}

		public override bool LoadFromLocal()
		{
			gdsData=this.LoadFromLocal<JewelData>();
			bool succ=(gdsData != null);
			if (succ) {
				BuildLevelMap();
				UpdateJewelData();
			}
			return succ;
		}

		void BuildLevelMap()
		{
			if (levelMap == null)
				levelMap=new Dictionary<int, JewelData>();
			else
				levelMap.Clear();
			foreach (var jewel in gdsData.dictionary.Values)
				levelMap.Add(GetLevelMapKey(jewel.category, jewel.level), jewel);
		}

		/// <summary>
		/// Must run after BuildLevelMap, since it looks up level+1 in that map; the top level of a
		/// category finds nothing and keeps a null upgradeResult.
		/// </summary>
		void UpdateJewelData()
		{
			foreach (var jewel in gdsData.dictionary.Values) {
				jewel.BuildEffects();
				JewelData upgradeResult;
				if (levelMap.TryGetValue(GetLevelMapKey(jewel.category, jewel.level + 1), out upgradeResult))
					jewel.upgradeResult=upgradeResult;
			}
		}

		/// <summary>
		/// Packs category above the low 8 bits: category 3, level 5 gives 768+5=773; keys stay
		/// distinct only while level is under 256.
		/// </summary>
		int GetLevelMapKey(int category, int level)
		{
			return (category << 8) + level;
		}

		public JewelData GetJewelData(int id)
		{
			if (gdsData != null)
				return gdsData.dictionary[Convert.ToString(id)];
			if (LoadFromLocal())
				return gdsData.dictionary[Convert.ToString(id)];
			return null;
		}

		public override string GetFullFileName()
		{
			return GetFileName() + "_" + getWorldId();
		}

		public override String GetFileName()
		{
			return "jgds";
		}
	}
}
