/*
 * Creates the editor versions of the jewel container, socket, combine and gear view models on
 * first request and caches each one. The combine and socket models share one container, and the
 * gear model reads from the socket model. Awake loads jewel definitions before any model is
 * requested. OnDestroy unregisters each created model from the dependency it was given.
 */
using fortress.Models.Jewel.GDS;
using fortress.Models.Gear;
using UnityEngine;

namespace fortress.Models.Jewel
{
	public class JewelModelProviderEditor : JewelModelProviderBase
	{
		private IJewelCombineModel combineModel;

		private IJewelContainerModel containerModel;

		private IJewelSocketModel socketModel;

		private IGearViewObjectModel gearModel;

		public override IJewelContainerModel GetJewelContainerModel()
		{
			if (containerModel == null)
			{
				containerModel = new JewelContainerModelEditor();
			}
			return containerModel;
		}

		public override IJewelSocketModel GetJewelSocketModel()
		{
			if (socketModel == null)
			{
				socketModel = new JewelSocketModelEditor();
				socketModel.RegisterContainerModel(GetJewelContainerModel());
			}
			return socketModel;
		}

		public override IJewelCombineModel GetJewelCombineModel()
		{
			if (combineModel == null)
			{
				combineModel = new JewelCombineModelEditor();
				combineModel.RegisterContainerModel(GetJewelContainerModel());
			}
			return combineModel;
		}

		public override IGearViewObjectModel GetGearViewObjectModel()
		{
			if (gearModel == null)
			{
				gearModel = new GearViewObjectModelEditor();
				gearModel.RegisterSocketModel(GetJewelSocketModel());
			}
			return gearModel;
		}

		private void Awake()
		{
			InitTextureMgr();
			// Loading here, before models are requested, lets the container's reload find the
			// jewel definitions it needs.
			JewelGDS.Instance().LoadFromLocal();
		}

		public static void InitTextureMgr()
		{
		}

		private void OnDestroy()
		{
			if (combineModel != null)
			{
				// The combine model exists only after GetJewelCombineModel created the container,
				// so this getter returns the cached one.
				combineModel.UnRegisterContainerModel(GetJewelContainerModel());
			}
			if (gearModel != null)
			{
				gearModel.UnRegisterSocketModel(GetJewelSocketModel());
			}
			if (socketModel != null)
			{
				socketModel.UnRegisterContainerModel(GetJewelContainerModel());
			}
		}
	}
}
