/*
 * Supplies building state to the map view, such as race, current city, config, lock state, level
 * limits and slot decoration, and takes view state changes and slot hits back.
 */
namespace fortress.Map
{
	public interface IBuildingLogicFacade
	{
		int GetRace();

		int GetCurrentCity();

		HashObject GetBuildingConfig();

		bool IsGroundLocked(int slotId);

		int GetCityLockIndex();

		HashObject GetPrestigeDataFromRealLv(int buildingTypeId, int level);

		int GetMaxLevelForType(int buildingTypeId);

		BuildingDecorationInfo GetSlotDecorationInfo(int slot);

		int GetBuildingQueueSlot();

		bool HasExtraGround();

		void SetViewState(ViewState viewState);

		void OnHitSlot(int slotId);
	}
}
