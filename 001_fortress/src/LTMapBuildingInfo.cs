/*
 * Holds a serializable list of building slots. AddSlot appends a slot at a position and returns
 * its list index, while GetSlotInfo finds a slot by its slotId field and returns null when none
 * matches.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LTMapBuildingInfo {
	[SerializeField]
	public List<LTBuildingSlot> buildingSlotList = new List<LTBuildingSlot>();

	public int AddSlot (Vector2 pos) {
		LTBuildingSlot buildingSlot = new LTBuildingSlot();
		buildingSlot.slotPos = pos;
		buildingSlotList.Add(buildingSlot);

		return buildingSlotList.Count-1;
	}

	public LTBuildingSlot GetSlotInfo(int slotId) {
		foreach (LTBuildingSlot slotInfo in buildingSlotList) {
			if (slotInfo.slotId == slotId) {
				return slotInfo;
			}
		}

		return null;
	}
}
