/*
 * Keeps the player's mounts keyed by unique id, plus a second index from rarity level to the
 * unique ids at that level. Server records are turned into MountItem objects by
 * MountServToMountItem, which looks up rarity in MountGDS and fires onNotifyMountEquip for
 * equipped mounts. The private AddOrUpdateMount keeps both maps in step: a new id goes into both,
 * and a known id is updated in place and moved between rarity lists when its rarity changes.
 * RemoveMount reports the rarity and list position the id had. The rarity queries order ids with
 * MountContants.MountItemSortFunc.
 */
using System;
using System.Collections.Generic;
using fortress.DataClasses.Mount;

namespace fortress.Models.Mount {

    public class MountManagerModel {   
        public long soulNum;
        /// <summary>
        /// Primary store. For a known id the stored object is kept and CopyData is called on it,
        /// rather than the entry being replaced.
        /// </summary>
        Dictionary<int,MountItem> mMounts = new Dictionary<int,MountItem>();
        /// <summary>
        /// Each unique id sits in at most one list, the one for its current rareLv, as long as
        /// changes go through AddOrUpdateMount and RemoveMount.
        /// </summary>
        Dictionary<int,List<int>> mRareLv2UniqueId = new Dictionary<int, List<int>>();
        public bool mountSysSwitchOn = true;
        /// <summary>
        /// Called with (equipKnightId, uniqueId) on every conversion of an equipped mount,
        /// including updates where nothing changed.
        /// </summary>
        public System.Action<int,int> onNotifyMountEquip = null;
        
        public MountManagerModel() {
        }

        /// <summary>
        /// The equip callback fires before the item is stored. A handler that looks up a new mount
        /// gets null, and for a known mount it still gets the old data.
        /// </summary>
        public MountItem MountServToMountItem(MountServ mount) {
            MountItem item = new MountItem();
            item.uniqueId = mount.uniqueId;
            item.mountId = mount.mountId;
            item.level = mount.lv;
            item.exp = mount.exp;

			// Defaults to rarity 1 when MountGDS has no record for this mountId and level.
			item.rareLv = 1;
            MountGDS.ItemMountGDS mountGds = MountGDS.Instance.GetMountGDS(item.mountId, item.level);
			if(mountGds != null) {
				item.rareLv = mountGds.rare;
			}

            // Copies the times into a new list, so the item does not hold the server record's
            // collection object.
            List<long> fullDegreeEndTime = new List<long>();
            foreach(long i in mount.fullDegreeTime) {
                fullDegreeEndTime.Add(i);
            }

            item.SetFullDegreeEndTime(fullDegreeEndTime);
            item.ownKnightId = mount.equipKnightId;
            if(item.ownKnightId > 0 && onNotifyMountEquip != null) {
                onNotifyMountEquip(item.ownKnightId,item.uniqueId);
            }
            return item;
        }

        /// <summary>
        /// A null list is ignored. Mounts not in the list are kept, because nothing is cleared
        /// first.
        /// </summary>
        public void InitMountList(List<MountServ> mounts) {
            if(mounts == null) {
                return;
            }
            
            for(int i = 0; i < mounts.Count; ++i) {
                AddOrUpdateMount(MountServToMountItem(mounts[i]));
            }
        }

        /// <summary>
        /// Returns false with mount set to null when the id is unknown.
        /// </summary>
        public bool TryGetMountByUniqueId(int uniqueId, out MountItem mount) {
            mount = null;
            return mMounts.TryGetValue(uniqueId, out mount);
        }

        public MountItem GetMountByUniqueId(int uniqueId) {
            MountItem mount = null;
            mMounts.TryGetValue(uniqueId, out mount);
            return mount;
        }
		
		/// <summary>
		/// Enumerates the live dictionary. Adding a new id or removing one during enumeration makes
		/// the next MoveNext throw InvalidOperationException.
		/// </summary>
		public Dictionary<int,MountItem>.Enumerator GetMountsEnum(){
			return mMounts.GetEnumerator();
		}
        
        public void AddOrUpdateMount(MountServ mountServ) {
            AddOrUpdateMount(MountServToMountItem(mountServ));
        }

        /// <summary>
        /// Example: the stored item has rareLv 2 and the incoming one has 3. The id leaves list 2,
        /// is appended to list 3, and the stored object then takes the new data through CopyData.
        /// </summary>
        private void AddOrUpdateMount(MountItem mount) {
            if(!mMounts.ContainsKey(mount.uniqueId)) {
                mMounts.Add(mount.uniqueId, mount);
                AddRareLv2UniqueId(mount.rareLv, mount.uniqueId);
            }else {
                MountItem temp = mMounts[mount.uniqueId];
                if(temp.rareLv != mount.rareLv) {
                    RemoveRareLv2UniqueId(temp.rareLv, temp.uniqueId);
                    AddRareLv2UniqueId(mount.rareLv, mount.uniqueId);
                }
                temp.CopyData(mount);
            }
        }

        /// <summary>
        /// When the id is unknown, it returns false with rareLv 1 and index 0. Index 0 is also what
        /// an id found at the head of its list reports.
        /// </summary>
        public bool RemoveMount(int uniqueId, out int rareLv, out int indexInRareList) {
            bool ret = false;            
            MountItem mount = null;
            rareLv = 1;
            indexInRareList = 0;

            if(mMounts.TryGetValue(uniqueId, out mount)) {
                ret = true;
                rareLv = mount.rareLv;
                mMounts.Remove(uniqueId);
                indexInRareList = RemoveRareLv2UniqueId(mount.rareLv, uniqueId);
            }

            return ret;
        }

        /// <summary>
        /// Creates the list when the rarity key is missing or maps to null. An id already present
        /// is not added twice.
        /// </summary>
        void AddRareLv2UniqueId(int rareLv, int uniqueId) {
            List<int> list = null;
            if(mRareLv2UniqueId.TryGetValue(rareLv, out list)) {
                if(list == null) {
                    list = new List<int>();
                    mRareLv2UniqueId[rareLv] = list;    
                }
            }else {
                list = new List<int>();
                mRareLv2UniqueId.Add(rareLv, list);
            }

            if(!list.Contains(uniqueId)) {
                list.Add(uniqueId);
            }
        }

        /// <summary>
        /// Returns the position the id had before removal, or 0 when it was not found.
        /// </summary>
        int RemoveRareLv2UniqueId(int rareLv, int uniqueId) {
            int ret = 0;
            List<int> list = null;            
            if(mRareLv2UniqueId.TryGetValue(rareLv, out list) && list != null) {
                for(int i = 0; i < list.Count; ++i) {
                    if(list[i] == uniqueId) {
                        ret = i;
                        list.RemoveAt(ret);
                        return ret;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Sorts the stored index list in place, which changes the positions RemoveMount later
        /// reports. Ids with no matching mount are skipped.
        /// </summary>
        public List<MountItem> GetMountItemsByRareLv(int rareLv) {
            List<MountItem> retList = new List<MountItem>();            

            List<int> list = null;
            if(mRareLv2UniqueId.TryGetValue(rareLv, out list) && list != null) {
                list.Sort(MountContants.MountItemSortFunc);
                MountItem mount = null;
                for(int i = 0; i < list.Count; ++i) {
                    if(mMounts.TryGetValue(list[i], out mount)) {
                        retList.Add(mount);
                    }
                }
            }

            return retList;
        }

        public List<int> GetMountUIDsByRareLv(int rareLv) {
            List<int> retList = new List<int>();
            List<int> list = null;
            if(mRareLv2UniqueId.TryGetValue(rareLv, out list)) {
                // Sorts a copy, so unlike GetMountItemsByRareLv the stored order is left as it
                // was. An absent rarity gives an empty list.
                retList = new List<int>(list);
            }

            retList.Sort(MountContants.MountItemSortFunc);
            
            return retList;
        }

        /// <summary>
        /// Taken from the MountGDS tables, not from the mounts held here.
        /// </summary>
        public int GetGDSMaxRareLv() {
            return MountGDS.Instance.GetMaxRareLv();
        }
    }
}
