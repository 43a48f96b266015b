/*
 * Declares the abstract MonoBehaviour that map code reaches building data through: race, city,
 * building config, slot locks and decorations, prestige data by type and level, and level and
 * queue limits. It also takes view-state changes and slot hits, and each member is left to
 * concrete subclasses.
 */
using UnityEngine;

namespace fortress.Map
{
    public abstract class BuildingLogicFacadeBase : MonoBehaviour, IBuildingLogicFacade
    {
        public abstract int GetRace();

        public abstract int GetCurrentCity();

        public abstract HashObject GetBuildingConfig();

        public abstract bool IsGroundLocked(int slotId);

        public abstract int GetCityLockIndex();

        public abstract HashObject GetPrestigeDataFromRealLv(int buildingTypeId, int level);

        public abstract int GetMaxLevelForType(int buildingTypeId);

        public abstract BuildingDecorationInfo GetSlotDecorationInfo(int slot);

        public abstract int GetBuildingQueueSlot();

        public abstract bool HasExtraGround();

        public abstract void SetViewState(ViewState viewState);

        public abstract void OnHitSlot(int slotId);
    }
}
