/*
 * Extends the building slot manager for the lake town map. After the regular slots, the four boat
 * slots are processed, and slots 3 and 4 are shown locked until the highest boat depot (type 24)
 * reaches levels 8 and 10. Whenever a dock (type 23) is added or set, a WaveMotionAnimator is
 * attached to its rendered model. Level changes of the depot unlock the matching boat slot, and
 * changes for other types go to the base class.
 */
using UnityEngine;

namespace fortress.Map{
    public class LakeTownBuildingSlotManager : BuildingSlotManager
    {
        private const int DOCK_TYPE_ID = 23;

        private const int BOAT_DEPOT_TYPE_ID = 24;

        private static int[] BOAT_BUILDING_SLOT = {
            LakeTownConstant.BOAT_SLOT_1, 
            LakeTownConstant.BOAT_SLOT_2, 
            LakeTownConstant.BOAT_SLOT_3, 
            LakeTownConstant.BOAT_SLOT_4 
        };

        public override int InitAllSlots(){
            // The highest depot level decides the locks; for example, level 9 leaves slot 3 open
            // and slot 4 locked.
            int bdkLevel = buildingLogic.GetMaxLevelForType(BOAT_DEPOT_TYPE_ID);
            int code = base.InitAllSlots();

            foreach (int boatSlot in BOAT_BUILDING_SLOT) {
            	bool isLocked = false;
                if (boatSlot == LakeTownConstant.BOAT_SLOT_3 && bdkLevel < 8)
                    isLocked = true;
                else if (boatSlot == LakeTownConstant.BOAT_SLOT_4 && bdkLevel < 10)
                    isLocked = true;
                
                // Each boat slot goes through the base ProcessSlot with the code the base init
                // returned, and the lock is shown afterwards on the resulting slot building.
                base.ProcessSlot(boatSlot, code);

                ISlotBuilding slotBuilding = GetSlotBuilding(boatSlot);
                if (isLocked && slotBuilding != null) {
					slotBuilding.ShowLock(true);
				}
            }

            // Returns 0 whatever code the base init produced.
            return 0;
        }

        #region BuildingSlotManager
        private GameObject GetBuildingObject(int slotId){
            string bpos = string.Format ("/{0}/bpos{1}/{2}", this.Root, slotId, slotId);
            GameObject slotObject = GameObject.Find (bpos);
            return slotObject;
        }

        protected override void AddBuilding(ISlotBuilding slotBuilding, int buildingTypeId, int buildingLevel){
            base.AddBuilding(slotBuilding, buildingTypeId, buildingLevel);
            if (buildingTypeId == DOCK_TYPE_ID){
                AddBoatAnimation (slotBuilding.slotId);
            }
        }
        
        private void AddBoatAnimation(int slotId){
            GameObject slotObject = GetBuildingObject (slotId);
            // A slot path that is not in the scene gets no animation.
            if (slotObject == null) {
                return;
            }
            // The animator goes on the LTMap's renderData, and a dock without an LTMap below it
            // gets none.
            LTMap ltMap = slotObject.GetComponentInChildren<LTMap> ();
            if (ltMap != null) {
                ltMap.renderData.AddComponent<WaveMotionAnimator>().waveSpeed = 0.5f;
            }
        }
        
        public override GameObject SetBuilding(int slotId, int buildingTypeId, int buildingLevel){
            GameObject model = base.SetBuilding (slotId, buildingTypeId, buildingLevel);
            if (buildingTypeId == DOCK_TYPE_ID) {
                AddBoatAnimation(slotId);
            }
            return model;
        }

        public override void OnBuildingLevelChanged (int buildingTypeId, int newLevel){
            if (buildingTypeId == BOAT_DEPOT_TYPE_ID) {
                int slotId = -1;
                // Only a change to exactly level 8 or 10 unlocks a slot; any other level leaves
                // slotId at -1 and nothing happens.
                if (newLevel == 8) {
                    slotId = LakeTownConstant.BOAT_SLOT_3;
                } else if (newLevel == 10) {
                    slotId = LakeTownConstant.BOAT_SLOT_4;
                }
                if (slotId > 0) {
                    ISlotBuilding building = GetSlotBuilding(slotId);
                    if (building != null) {
                        building.ShowLock(false);
                    }
                }
            }else{
                // Depot level changes are handled entirely above and are not passed to the base
                // class.
                base.OnBuildingLevelChanged (buildingTypeId, newLevel);
            }
        }

        #endregion
    }
}
