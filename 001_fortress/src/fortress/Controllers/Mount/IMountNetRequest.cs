/*
 * Declares mount server requests, each answered through a callback with its own reply type; single
 * mounts are addressed by a uid and items by id.
 */
using fortress.DataClasses.Mount;
using System.Collections.Generic;

namespace fortress.Controllers.Mount
{
    public interface IMountNetRequest
    {
        void ReqMountListInit(System.Action<MountListServ> callBack);
        /// <summary>
        /// isUnEquip switches the same call from equipping to unequipping, with the same knight and
        /// mount ids.
        /// </summary>
        void ReqEquipMount(bool isUnEquip, int knightId, int mountUid, System.Action<ReqEquipMountServ> callBack);
        void ReqFeedMount(int mountUid, System.Action<ReqFeedMountServ> callBack);
        void ReqFeedMountAll(System.Action<ReqFeedMountAllServ> callBack);
        void ReqUseMountItem(int itemId, System.Action<ReqUseMountItemServ> callBack);
        void ReqSellMount(int mountUid, System.Action<ReqSellMountServ> callBack);
        /// <summary>
        /// Troops go out as a list of long values, and the reply comes back as ReqTroopsToSoulServ.
        /// </summary>
        void ReqSellTroop(List<long> troops, System.Action<ReqTroopsToSoulServ> callBack);
        void UseMountExpAddItem(int mountUid, int itemId, System.Action<UseMountExpAddItemServ> callBack);
    }
}
