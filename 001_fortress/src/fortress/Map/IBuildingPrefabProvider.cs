/*
 * Loads the GameObjects the building map needs: some chosen by building type and level, others by
 * race or slot, plus fixed containers and effects and a lookup by prefab name.
 */
using UnityEngine;

namespace fortress.Map
{
	public interface IBuildingPrefabProvider
	{
		GameObject LoadBuilding(int buildingTypeId, int level);

		GameObject LoadGroundSlot(int slotId, int raceId);

		GameObject LoadLock();

		GameObject LoadNormalBuildingContainer();

		GameObject LoadGroundSlotContainer();

		GameObject LoadNormalBuildingAni();

		GameObject LoadBuildingUnderConstruction(int buildingType, int raceId);

		GameObject LoadNormalBuildingPrestigeTransAni(int raceId);

		GameObject LoadStarEffect();

		GameObject LoadBuildingLevel();

		GameObject LoadPrefabByName(string name);

		GameObject LoadCity(int raceId);

		GameObject LoadKingdomGateEvtEffect();

		GameObject LoadTimeCounter();
	}
}
