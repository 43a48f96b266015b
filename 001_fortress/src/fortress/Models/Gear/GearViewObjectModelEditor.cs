/*
 * Supplies a fixed sample gear view for the editor. It is built once, on first request, with
 * hard-coded name, icon, stats and skill bonuses. On every call its jewel sockets are then
 * refreshed from the registered socket model. A socket model must be registered before
 * GetGearViewObject is called, because the socket lookup runs unconditionally.
 */
using fortress.Models.Jewel;

namespace fortress.Models.Gear
{
	public class GearViewObjectModelEditor : IGearViewObjectModel
	{
		private GearViewObject viewObject;

		private IJewelSocketModel socketModel;

		public GearViewObject GetGearViewObject()
		{
			if (viewObject == null)
			{
				viewObject = new GearViewObject();
				viewObject.name = NGUIMediator.GetLocalizedString("gearName.g1001004");
				viewObject.iconName = "arm_1001004";
				viewObject.ownerHeroName = "HAHAHA";
				viewObject.level = 6;
				viewObject.starLevel = 3;
				viewObject.skillAttributes = new GearViewObject.GearAttribute[3];
				viewObject.attributes = new GearViewObject.GearAttribute[3];
				viewObject.attributes[0] = new GearViewObject.GearAttribute(GearViewObject.GearAttributeType.Attack, "1100");
				viewObject.attributes[1] = new GearViewObject.GearAttribute(GearViewObject.GearAttributeType.Life, "300");
				viewObject.attributes[2] = new GearViewObject.GearAttribute(GearViewObject.GearAttributeType.TroopLimit, "0");
				// Replaces the three-slot skill array allocated above with a four-slot one.
				viewObject.skillAttributes = new GearViewObject.GearAttribute[4];
				viewObject.skillAttributes[0] = new GearViewObject.GearAttribute(GearViewObject.GearAttributeType.Speed, "2.40%");
				viewObject.skillAttributes[1] = new GearViewObject.GearAttribute(GearViewObject.GearAttributeType.Attack, "2.40%");
				viewObject.skillAttributes[2] = new GearViewObject.GearAttribute(GearViewObject.GearAttributeType.Load, "9.10%");
				viewObject.skillAttributes[3] = new GearViewObject.GearAttribute(GearViewObject.GearAttributeType.TroopLimit, "9.10%");
				// These starting socket values are overwritten by the socket model lookup below
				// before the method returns.
				viewObject.jewelSlotsInfo = new int[4]
				{
					4910,
					20000000,
					4911,
					0
				};
				viewObject.rarity = 3;
				viewObject.gearType = Constant.GearType.Weapon;
			}
			// id is not assigned in this method, so the lookup uses whatever value GearViewObject
			// holds by default.
			viewObject.jewelSlotsInfo = socketModel.GetJewelSockets(viewObject.id);
			return viewObject;
		}

		public void RegisterSocketModel(IJewelSocketModel container)
		{
			socketModel = container;
		}

		public void UnRegisterSocketModel(IJewelSocketModel container)
		{
			// The reference comparison keeps an unregister call for a different container from
			// clearing the current one.
			if (container == socketModel)
			{
				socketModel = null;
			}
		}
	}
}
