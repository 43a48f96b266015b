/*
 * Describes one building slot. Init sets it up from an LTBuildingSlot, a race and a prefab
 * provider, and the other members then reset its building, add animations and level marks, and
 * show star, lock, timer, kingdom gate and prestige effects on its GameObject.
 */
using UnityEngine;

namespace fortress.Map
{
	public interface ISlotBuilding
	{
		int slotId {get;}

		GameObject building {get;}

		void Init(LTBuildingSlot slotId, int race, IBuildingPrefabProvider prefabProvider);

		void ResetWithBuilding(int buildingTypeId, int level);

		void ResetWithAnimation(int buildingType);

		void AddBuildingAnimation(int buildingType);

		void AddLevelObj(int lvl, int prestige, int race);

		GameObject AddStarEffect();

		void RemoveStarEffect();

		void ShowLock(bool show);

		void ShowBuildingLock(bool show, int buildingType);

		void ShowTimeCounter(bool show, long endTime);

		void PlayKingdomGateEvtEffect(bool show);

		void PlayPrestigeEffect(int race);

		GameObject GetGameObject();

		LTMap GetSpritePile();
	}
}
