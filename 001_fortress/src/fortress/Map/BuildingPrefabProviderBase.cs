/*
 * Supplies building prefabs for a map. Some come straight from serialized inspector fields, some
 * are loaded by name, and race-specific ones come from per-race prefab groups. Loads by name go
 * through LoadPrefabByName, which reads an OTA asset bundle or Resources depending on enableOTA.
 * The first GetPrefabGroupByRace call builds a cache from prefabGroupList, and with ignoreRace set
 * one group serves every race. Subclasses only supply the resource name for a building type and
 * level.
 */
using System;
using UnityEngine;

namespace fortress.Map
{
	public abstract class BuildingPrefabProviderBase : MonoBehaviour, IBuildingPrefabProvider
	{
		/// <summary>
		/// One race's prefab set; when race is not ignored, race is used as a 1-based index into
		/// the cache.
		/// </summary>
		[Serializable]
		public class PrefabGroup
		{
			public int race;

			public GameObject citySlot;

			public GameObject fieldSlot;

			public GameObject prestigeTransAni;

			public GameObject wallUnderConstruction;

			public GameObject normalUnderConstruction;

			public GameObject palaceUnderConstruction;
		}

		[SerializeField]
		private bool enableOTA;

		[SerializeField]
		private string otaAssetBundleName = LakeTownConstant.AB_NAME;

		/// <summary>
		/// When true, every race shares the first non-null group, and the city prefab name gets no
		/// race suffix.
		/// </summary>
		[SerializeField]
		private bool ignoreRace = true;

		[SerializeField]
		private string mapName;

		[SerializeField]
		private BuildingPrefabProviderBase.PrefabGroup[] prefabGroupList;

		/// <summary>
		/// Built by InitPrefabGroup and stays null until the first race lookup.
		/// </summary>
		private BuildingPrefabProviderBase.PrefabGroup[] prefabGroupCache;

		[SerializeField]
		private GameObject normalBuildingAni;

		[SerializeField]
		private GameObject starEffect;

		[SerializeField]
		private GameObject groundSlotContainer;

		[SerializeField]
		private GameObject normalBuildingContainer;

		[SerializeField]
		private GameObject buildingLevel;

		[SerializeField]
		private GameObject defaultBuilding;

		[SerializeField]
		private GameObject slotLock;

		[SerializeField]
		private GameObject timeCounter;

		[SerializeField]
		private GameObject kingdomGateEvtEffect;

		[SerializeField]
		private string resourceLocation = "Prefabs/LakeTown/";

		public virtual GameObject LoadBuilding(int buildingTypeId, int level)
		{
			GameObject building = this.LoadPrefabByName(this.GetBuildingResourceName(buildingTypeId, level));
			// A missing resource falls back to defaultBuilding with a warning, so the result is
			// null only if defaultBuilding is also unassigned.
			if (building == null)
			{
				building = this.defaultBuilding;
				UnityEngine.Debug.LogWarning("Building resource not found for type " + buildingTypeId + " and level " + level);
			}
			return building;
		}

		protected abstract string GetBuildingResourceName(int buildingTypeId, int level);

		public virtual GameObject LoadCity(int raceId)
		{
			// When race is respected, the race id is appended to mapName, e.g. race 2 loads
			// mapName + "2".
			return this.LoadPrefabByName((this.ignoreRace ? this.mapName : (this.mapName + raceId)));
		}

		public virtual GameObject LoadGroundSlot(int slotId, int raceId)
		{
			BuildingPrefabProviderBase.PrefabGroup prefabGroupByRace = this.GetPrefabGroupByRace(raceId);
			if (prefabGroupByRace != null)
			{
				// Slot ids up to the city-slot limit get the city slot prefab, and higher ids get
				// the field slot prefab.
				if (slotId <= Constant.BuildingSlotRange.MAX_CITY_SLOT.GetHashCode())
				{
					return prefabGroupByRace.citySlot;
				}
				return prefabGroupByRace.fieldSlot;
			}
			return null;
		}

		public virtual GameObject LoadLock()
		{
			return this.slotLock;
		}

		public virtual GameObject LoadNormalBuildingContainer()
		{
			return this.normalBuildingContainer;
		}

		public virtual GameObject LoadGroundSlotContainer()
		{
			return this.groundSlotContainer;
		}

		public virtual GameObject LoadNormalBuildingAni()
		{
			return this.normalBuildingAni;
		}

		public virtual GameObject LoadStarEffect()
		{
			return this.starEffect;
		}

		public virtual GameObject LoadBuildingLevel()
		{
			return this.buildingLevel;
		}

		public virtual GameObject LoadKingdomGateEvtEffect()
		{
			return this.kingdomGateEvtEffect;
		}

		public virtual GameObject LoadTimeCounter()
		{
			return this.timeCounter;
		}

		public GameObject LoadPrefabByName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			if (this.enableOTA)
			{
				return this.LoadPrefabFromAssetBundle(name);
			}
			// Without OTA the name is resolved under resourceLocation, e.g. "Prefabs/LakeTown/" +
			// name.
			return (UnityEngine.GameObject)UnityEngine.Resources.Load(this.resourceLocation + name, typeof(UnityEngine.GameObject));
		}

		protected GameObject LoadPrefabFromAssetBundle(string name)
		{
			AssetBundle assetBundle = OTA.OTAManager.Instance().GetAssetBundle(this.otaAssetBundleName, true);
			// If the bundle is unavailable, null is returned with no fallback to Resources.
			if (assetBundle != null)
			{
				return (UnityEngine.GameObject)assetBundle.Load(name, typeof(UnityEngine.GameObject));
			}
			return null;
		}

		public virtual GameObject LoadBuildingUnderConstruction(int buildingType, int raceId)
		{
			BuildingPrefabProviderBase.PrefabGroup prefabGroupByRace = this.GetPrefabGroupByRace(raceId);
			if (prefabGroupByRace == null)
			{
				return null;
			}
			// Type 19 takes the wall prefab, type 0 the palace prefab, and any other type the
			// normal one.
			switch (buildingType)
			{
			case 19:
				return prefabGroupByRace.wallUnderConstruction;
			case 0:
				return prefabGroupByRace.palaceUnderConstruction;
			default:
				return prefabGroupByRace.normalUnderConstruction;
			}
		}

		public virtual GameObject LoadNormalBuildingPrestigeTransAni(int raceId)
		{
			BuildingPrefabProviderBase.PrefabGroup prefabGroupByRace = this.GetPrefabGroupByRace(raceId);
			if (prefabGroupByRace != null)
			{
				return prefabGroupByRace.prestigeTransAni;
			}
			return null;
		}

		protected void InitPrefabGroup()
		{
			// Only the first non-null entry is kept; if none exists, the single slot stays null
			// and every race lookup returns null.
			if (this.ignoreRace)
			{
				this.prefabGroupCache = new BuildingPrefabProviderBase.PrefabGroup[1];
				BuildingPrefabProviderBase.PrefabGroup[] array = this.prefabGroupList;
				for (int i = 0; i < array.Length; i++)
				{
					BuildingPrefabProviderBase.PrefabGroup prefabGroup = array[i];
					if (prefabGroup != null)
					{
						this.prefabGroupCache[0] = prefabGroup;
						return;
					}
				}
				return;
			}
			this.prefabGroupCache = new BuildingPrefabProviderBase.PrefabGroup[2];
			BuildingPrefabProviderBase.PrefabGroup[] groupList = this.prefabGroupList;
			for (int j = 0; j < groupList.Length; j++)
			{
				BuildingPrefabProviderBase.PrefabGroup prefabGroup = groupList[j];
				if (prefabGroup != null)
				{
					// Each group lands at index race - 1, so races must be 1 or 2, and a later
					// group with the same race replaces an earlier one.
					this.prefabGroupCache[prefabGroup.race - 1] = prefabGroup;
				}
			}
		}

		protected BuildingPrefabProviderBase.PrefabGroup GetPrefabGroupByRace(int race)
		{
			if (this.prefabGroupCache == null)
			{
				this.InitPrefabGroup();
			}
			if (this.ignoreRace)
			{
				return this.prefabGroupCache[0];
			}
			// Races below 1 clamp to index 0, e.g. race 0 and race 1 both read the first slot.
			return this.prefabGroupCache[Math.Max(race - 1, 0)];
		}
	}
}
