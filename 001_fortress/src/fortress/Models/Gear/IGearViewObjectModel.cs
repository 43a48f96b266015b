/*
 * Provides the GearViewObject and lets jewel socket models register and unregister with it.
 */
using fortress.Models.Jewel;

namespace fortress.Models.Gear
{
    public interface IGearViewObjectModel
    {
        GearViewObject GetGearViewObject();

		void RegisterSocketModel(IJewelSocketModel container);

		void UnRegisterSocketModel(IJewelSocketModel container);
    }
}
