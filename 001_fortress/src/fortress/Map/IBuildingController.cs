/*
 * Declares the city building view controller: it places, animates, decorates and removes buildings
 * by slot id, and raises GameObject events when a building changes and when all slots are
 * initialized. It also controls the camera, scale factor and full-screen state, and exposes its
 * prefab provider and map instance. Through its base interfaces it carries viewRect and level
 * ordering.
 */
using System;
using UnityEngine;

namespace fortress.Map
{
	public interface IBuildingController : IGestureController, ILevelController
	{
		GameObject SetBuilding(int slotId, int buildingTypeId, int buildingLevel);

		void SetBuildingAnimation(int slotId, int buildingTypeId);

		/// <summary>
		/// A handler added here is removed by passing the same delegate to
		/// UnregisterOnBuildingModified; the all-slots event pairs the same way.
		/// </summary>
		void RegisterOnBuildingModified(Action<GameObject> act);

		void UnregisterOnBuildingModified(Action<GameObject> act);

		void RegisterOnAllSlotsInitialized(Action<GameObject> act);

		void UnregisterOnAllSlotsInitialized(Action<GameObject> act);

		void PlayPrestigeEffect(int slotId);

		void RemoveBuilding(int slotId);

		void ShowDecration(BuildingDecorationInfo decInfor, GameObject obj);

		void HideDecration(BuildingDecorationInfo decInfor, GameObject obj);

		Camera getCurCamera();

		float getCurScaleFactor();

		void Hide();

		void HitSlot(int slotId);

		void SetFullScreen(bool fullScreen);

		void ReleaseAll();

		void SetStarEffect(int slotId, bool bActive);

		void OnBuildingLevelChanged(int buildingTypeId, int newLevel);

		void SetCurScaleFactor(float val);

		IBuildingPrefabProvider buildingPrefabProvider {get;	}

		Vector2 GetSlotScreenPosition(string slotPath);

		void MoveToFieldCenter(bool interpolate);

		void MoveCameraToSlot(int slot, bool interpolate, Action completeCallback);

		LTMap GetMapInstance();

		void RefreshBuildingState(int buildingType);
	}
}
