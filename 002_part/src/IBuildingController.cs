/*
 * Declares the operations a building controller must offer: adding and removing buildings by slot,
 * showing decorations and playing prestige animations.
 */
using UnityEngine;

public interface IBuildingController
{
    void addPrestigeAniWithBuilding(int slotId, int buildingTypeId, int buildingLevel);
    GameObject addBuilding(int slotId, int buildingTypeId, int buildingLevel);
    void removeBuilding(int slotId);
    void showDecration(BuildingDecMgr.DecrationInfor decInfor, GameObject obj);
    void hideDecration(BuildingDecMgr.DecrationInfor decInfor, GameObject obj);
}
