/*
 * Lake town variant of the building prefab provider: slots from SLOT_OWN_BUILDING_END up share the
 * one serialized waterSlot object, lower slots use the base ground, and building names come from
 * the lake town image index with no race and no folder prefix.
 */
using System;

using fortress;
using UnityEngine;

/// <summary>
/// 湖城建筑资源配置表
/// </summary>
[System.Serializable]
public class LaketownBuildingPrefabProvider : BuildingPrefabProvider
{
	[SerializeField]
	private GameObject waterSlot;

    // 覆盖地块资源生成规则，所有水上地块使用同一个资源。 
    public override GameObject LoadGroundSlot(int slotId, int raceId)
    {
		return slotId < (int)Constant.BuildingSlotRange.SLOT_OWN_BUILDING_END ? base.LoadGroundSlot(slotId, raceId) : waterSlot;
    }

    // 覆盖建筑资源生成规则，从laketown_building_配置表格里面取得模型。
    override protected string GetBuildingResourceName(int buildingTypeId, int level)
    {
        // 生成湖城形象模型
        string modelIndex;

        modelIndex = GDS_Building.instance().getLakeTownBuildingImgIndex(buildingTypeId, level);
        if (string.IsNullOrEmpty(modelIndex))
            modelIndex = "0";

        return string.Format("laketown_building_{0}_{1}", buildingTypeId, modelIndex);
    }
}
