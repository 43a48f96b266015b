/*
 * Pools NGUIItem instances by CacheType under this object. GetItem takes the most recently
 * recycled item of a type, or instantiates one from the type's prefab path. RecycleItem
 * deactivates an item and parents it here for reuse, and the clear methods destroy pooled items.
 * Items that have been handed out are not tracked, so teardown destroys only the ones sitting in
 * the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
    public class NGUIItemCacheManager : SingletonMonoBehaviour<NGUIItemCacheManager>
    {
        public enum CacheType
        {
            /// <summary>
            /// ItemTroops has no entry in the path map, so GetItem returns null for it unless an
            /// item of that type has been recycled.
            /// </summary>
            ItemTroops = 0,
            ItemAllianceSiege,
            ItemSiegeTroopSlot,
            ItemResearch,
            ItemTroop,
            ItemAllianceAttacker,
            ItemKnightSkillLib,
            ItemKNSkillUnlockCondition,
            ItemMountTroopConvertSoul,
        }

        private Dictionary<CacheType, string> mCacheType2ResPath = new Dictionary<CacheType, string>() {
            { CacheType.ItemAllianceSiege, fortress.Views.AllianceWar.ItemAllianceSiege.ResPath},
            { CacheType.ItemSiegeTroopSlot, fortress.Views.AllianceWar.ItemSiegeTroopSlot.ResPath},
            { CacheType.ItemResearch, fortress.Views.AllianceWar.ItemReseach.ResPath},
            { CacheType.ItemTroop, fortress.Views.AllianceWar.ItemTroop.ResPath},
            { CacheType.ItemAllianceAttacker, fortress.Views.AllianceWar.ItemAllianceAttacker.ResPath},
            { CacheType.ItemKnightSkillLib, fortress.Views.KnightSkillLib.ItemKnightSkillLib.ResPath},
            { CacheType.ItemKNSkillUnlockCondition, fortress.Views.KnightSkillLib.ItemUnlockCondition.ResPath},
            { CacheType.ItemMountTroopConvertSoul, fortress.Views.Mount.ItemTroopConvertSoul.ResPath},
            };
        /// <summary>
        /// Each list is used as a stack, and a type gets its list on its first recycle.
        /// </summary>
        private Dictionary<CacheType, List<NGUIItem>> mCacheType2Objs = new Dictionary<CacheType, List<NGUIItem>>();

        void Awake()
        {
            // Gives the pool root the NGUI layer and a UIPanel, adding the panel only if none
            // exists.
            gameObject.layer = LayerMask.NameToLayer("NGUI");
            UIPanel panel = GetComponent<UIPanel>();
            if (panel == null)
            {
                panel = gameObject.AddComponent<UIPanel>();
            }
        }

        void OnDestroy()
        {
            ClearCacheAll();
        }

        public NGUIItem GetItem(CacheType type, Transform parentTf)
        {
            NGUIItem nguiItem = null;
            List<NGUIItem> items;
            if(mCacheType2Objs.TryGetValue(type, out items) && items.Count > 0)
            {
                // Taking from the end keeps removal cheap and reuses the most recently recycled
                // item first.
                nguiItem = items[items.Count - 1];
                items.RemoveAt(items.Count - 1);

                nguiItem.transform.parent = parentTf;
                nguiItem.transform.localPosition = Vector3.zero;
                nguiItem.transform.localScale = Vector3.one;
                // Returned items are inactive and count as hidden, so the caller's Show shows them.
                nguiItem.Hide();
                NGUITools.SetActive(nguiItem.gameObject, false);
            }
            string path;
            // Reached when this type's pool is empty or missing. A type without a path then yields
            // null.
            if (nguiItem == null &&
                mCacheType2ResPath.TryGetValue(type, out path))
            {
                nguiItem = NGUIItem.CreateNGUIItem(parentTf, path);
            }

            return nguiItem;
        }

        public void RecycleItem(CacheType type, NGUIItem nguiItem)
        {
            if(nguiItem != null)
            {
                NGUITools.SetActive(nguiItem.gameObject, false);
                List<NGUIItem> items;
                if(mCacheType2Objs.TryGetValue(type, out items))
                {
                    items.Add(nguiItem);
                }
                else
                {
                    mCacheType2Objs.Add(type, new List<NGUIItem>() {nguiItem});
                }
                // Parenting under the pool keeps the item alive when its previous parent is
                // destroyed, and position and scale are reset for the next GetItem.
                nguiItem.transform.parent = this.transform;
                nguiItem.transform.localPosition = Vector3.zero;
                nguiItem.transform.localScale = Vector3.one;
            }
        }

        public void ClearCache(CacheType type)
        {
            List<NGUIItem> items;
            if(mCacheType2Objs.TryGetValue(type, out items))
            {
                NGUIItem item;
                // Destroy only marks objects for removal at frame end. The list is emptied now, so
                // GetItem will not hand out a dying item.
                for(int i = items.Count - 1; i >= 0; --i)
                {
                    item = items[i];
                    items.RemoveAt(i);
                    GameObject.Destroy(item.gameObject);
                }
            }
        }

        public void ClearCacheAll()
        {
            // Also runs from OnDestroy. The emptied lists stay in the dictionary.
            foreach(var kv in mCacheType2Objs)
            {
                NGUIItem item;
                for(int i = kv.Value.Count - 1; i >= 0; --i)
                {
                    item = kv.Value[i];
                    kv.Value.RemoveAt(i);
                    GameObject.Destroy(item.gameObject);
                }
            }
        }
    }
}
