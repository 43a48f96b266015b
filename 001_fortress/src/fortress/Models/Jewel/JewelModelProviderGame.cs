/*
 * Supplies the jewel models in game, creating the container, combine and gear view models by type
 * name through reflection and taking the socket model from the JewelSocketsManager singleton. On
 * first use it wires the combine and socket models to the container and the gear view model to the
 * socket model; OnDestroy undoes that wiring and drops its references.
 */
using System;
using fortress.Models.Jewel;
using fortress.Models.Gear;

namespace fortress.Models.Jewel
{
	public class JewelModelProviderGame : JewelModelProviderBase
	{
		bool initialized;

		IJewelCombineModel combineModel;

		IJewelContainerModel containerModel;

		IGearViewObjectModel gearModel;

		void Awake()
		{
			TryInit();
		}

		void TryInit()
		{
			// The flag is set before wiring because every getter below calls TryInit again;
			// setting it afterwards would recurse without end.
			if (!initialized) {
				initialized=true;
				GetJewelCombineModel().RegisterContainerModel(GetJewelContainerModel());
				GetJewelSocketModel().RegisterContainerModel(GetJewelContainerModel());
				GetGearViewObjectModel().RegisterSocketModel(GetJewelSocketModel());
			}
		}

		public override IJewelContainerModel GetJewelContainerModel()
		{
			TryInit();
			if (containerModel == null) {
				// Returns null when the type is not found; a found type must derive from
				// JewelContainerModelBase or the cast throws.
				var type=Global.GetType("Assembly-UnityScript.JewelContainerModelImpl");
				if (type != null) {
					var obj=Activator.CreateInstance(type);
					if (obj != null)
						containerModel=(JewelContainerModelBase)obj;
				}
			}
			return containerModel;
		}

		public override IJewelSocketModel GetJewelSocketModel()
		{
			TryInit();
			return JewelSocketsManager.Instance();
		}

		public override IJewelCombineModel GetJewelCombineModel()
		{
			TryInit();
			if (combineModel == null) {
				var type=Global.GetType("Assembly-UnityScript.JewelCombineModel");
				if (type != null) {
					var obj=Activator.CreateInstance(type);
					if (obj != null)
						combineModel=(IJewelCombineModel)obj;
				}
			}
			return combineModel;
		}

		public override IGearViewObjectModel GetGearViewObjectModel()
		{
			TryInit();
			if (gearModel == null) {
				var type=Global.GetType("Assembly-UnityScript.GearViewObjectModel");
				if (type != null) {
					var obj=Activator.CreateInstance(type);
					if (obj != null)
						gearModel=(IGearViewObjectModel)obj;
				}
			}
			return gearModel;
		}

		void OnDestroy()
		{
			GetJewelCombineModel().UnRegisterContainerModel(GetJewelContainerModel());
			GetJewelSocketModel().UnRegisterContainerModel(GetJewelContainerModel());
			GetGearViewObjectModel().UnRegisterSocketModel(GetJewelSocketModel());
			combineModel=null;
			containerModel=null;
			gearModel=null;
		}
	}
}
