/*
 * Abstract scene component that hands out the jewel container, socket and combine models plus the
 * gear view model.
 */
using fortress.Models.Gear;
using UnityEngine;

namespace fortress.Models.Jewel
{
	public abstract class JewelModelProviderBase : MonoBehaviour, IJewelModelProvider
	{
		public abstract IJewelContainerModel GetJewelContainerModel();

		public abstract IJewelSocketModel GetJewelSocketModel();

		public abstract IJewelCombineModel GetJewelCombineModel();

		public abstract IGearViewObjectModel GetGearViewObjectModel();
	}
}
