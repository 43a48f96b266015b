/*
 * Builds a building prefab path from race, type and image name, using "0" when the name is empty;
 * e.g. race 1, type 5 gives "Building/city_building_1_5_0".
 */
using System;
using fortress.Map;
using fortress;
using UnityEngine;

/// <summary>
/// 默认建筑资源配置表
/// </summary>
[System.Serializable]
public class BuildingPrefabProvider : BuildingPrefabProviderBase
{
    protected override string GetBuildingResourceName(int buildingTypeId, int level)
    {
        string modelIndex;
        modelIndex = GDS_Building.instance().getBuildingImgName(buildingTypeId, level);
        if (string.IsNullOrEmpty(modelIndex))
            modelIndex = "0";

        return string.Format("Building/city_building_{0}_{1}_{2}", Datas.instance().getRaceId(), buildingTypeId, modelIndex);
    }
}
