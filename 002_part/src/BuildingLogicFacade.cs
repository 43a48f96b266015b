/*
 * Answers the base facade's queries from global game singletons, reading the current city from
 * GameMain on every call rather than caching it, so results follow whichever city is active. Only
 * the view state is cached.
 */
using System;
using fortress;
using fortress.Map;
using UnityEngine;

/// <summary>
/// 建筑逻辑的实现，不依赖DisplayManager。
/// </summary>
[System.Serializable]
public class BuildingLogicFacade : BuildingLogicFacadeBase
{
	private ViewState viewState;

    public override int GetRace()
    {
        return Datas.instance().getRaceId();
    }

    public override int GetCurrentCity()
    {
        return GameMain.instance().getCurCityOrder();
    }

    public override HashObject GetBuildingConfig()
    {
        int cityId = GameMain.instance().getCurCityId();
        HashObject seedValue = GameMain.instance().getSeed() as HashObject;
        // The seed's building table is keyed by "city" plus the city id, e.g. id 3 reads
        // seed["buildings"]["city3"].
        return seedValue["buildings"]["city"+cityId];
    }

    public override bool IsGroundLocked(int slotId)
    {
        return Building.instance().IsGroundLocked(slotId);
    }

    public override int GetCityLockIndex()
    {
        int curCityOrder = GameMain.instance().getCurCityOrder();

        // The capital is checked first, then the cities for which HasExtraGround is true, and
        // every other city falls back to the end of the own-building slot range.
        if (curCityOrder == (int)City_Type.Pos.CapitalPos)
        {
            return (int)Constant.BuildingSlotRange.SLOT_CAPITAL_EXT_INDEX;
        }
        else if (HasExtraGround())
        {
            return (int)Constant.BuildingSlotRange.SLOT_EXT_BUILDING_BEGIN + 1;
        }
        else
        {
            return (int)Constant.BuildingSlotRange.SLOT_OWN_BUILDING_END;
        }
    }

    public override HashObject GetPrestigeDataFromRealLv(int buildingTypeId, int level)
    {
        return GDS_Building.instance().getPrestigeDataFromRealLv(buildingTypeId, level);
    }

    public override int GetMaxLevelForType(int buildingTypeId)
    {
        int town = GameMain.instance().getCurCityId();
        return Building.instance().getMaxLevelForType(buildingTypeId, town);
    }

    public override BuildingDecorationInfo GetSlotDecorationInfo(int slot)
    {
        int tmp_cityOrder = GameMain.instance().getCurCityId();
        return BuildingDecMgr.getInstance().needDecration(tmp_cityOrder, slot);
    }

    public override int GetBuildingQueueSlot()
    {
        int tmp_cityOrder = GameMain.instance().getCurCityId();
        BuildingQueueMgr.QueueElement qEle = BuildingQueueMgr.instance().first(tmp_cityOrder);
        // Returns -1 when the city's building queue has no element.
        return qEle == null ? -1 : qEle.slotId;
    }

    public override bool HasExtraGround()
    {
        int curCityOrder = GameMain.instance().getCurCityOrder();
        return curCityOrder == (int)City_Type.Pos.LakeTown || curCityOrder == (int)City_Type.Pos.MageCityPos;
    }

    public override void SetViewState(ViewState view)
    {
        // Forwards to GameMain only on a change, so repeated calls with the same view are skipped;
        // the field starts at its default value, so a first call passing that value is skipped
        // too.
        if (viewState != view)
        {
            GameMain.instance().SetViewState(view);
            viewState = view;
        }
    }

	public override void OnHitSlot(int slotId)
	{
		GameMain.instance().onHitSlot(slotId);
	}

}
