/*
 * Shows a compact mount icon with a selection highlight in an endless-scroll list. Init records
 * the mount's unique id and rarity, sets the highlight and stores the click callback. On click it
 * reports the rarity, the row's data index and the unique id.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.DataClasses.Mount;
using fortress.Controllers.Mount;
using System;

namespace fortress.Views.Mount
{
    public class ItemMountListLittle : ItemNGUIEndLessScroll
    {
        [SerializeField]
        private GameObject mountIconPrefab;
        [SerializeField]
        private UITexture selectedLightTex;

        public int MountUniqueId { get; private set; }
        public int Rare { get; private set; }

        private IconMount mMountIconCom = null;

        private IconMount MountIconCom
        {
            get
            {
                if (mMountIconCom == null)
                {
                    // Creates the icon on first use, as a child at zero offset and unit scale, and
                    // reuses it on later Init calls.
                    GameObject iconGo = Instantiate(mountIconPrefab) as GameObject;

                    iconGo.transform.parent = this.transform;
                    iconGo.transform.localPosition = Vector3.zero;
                    iconGo.transform.localScale = Vector3.one;
                    mMountIconCom = iconGo.GetComponent<IconMount>();
                }
                return this.mMountIconCom;
            }
        }

        private Action<int, int, int> mOnClickItem;

        private bool IsSelect
        {
            set
            {
                this.selectedLightTex.enabled = value;
            }
        }
        /// <summary>
        /// The id must resolve to a mount, because the other overload reads its fields directly.
        /// </summary>
        public void Init(int mountUid, Action<int, int, int> onClickItem, bool isSelect)
        {
            Init(SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(mountUid), onClickItem, isSelect);
        }

        public void Init(MountItem mount, Action<int, int, int> onClickItem, bool isSelect)
        {
            this.MountUniqueId = mount.uniqueId;
            this.Rare = mount.rareLv;
            this.IsSelect = isSelect;
            this.MountIconCom.Init(mount.mountId, mount.level, false, false);
            this.mOnClickItem = onClickItem;
        }

        private void OnClick()
        {
            if (mOnClickItem != null)
            {
                // The arguments go in this order: rarity, then the list index from GetDataIndex,
                // then the mount's unique id.
                mOnClickItem(Rare, GetDataIndex(), MountUniqueId);
            }
        }
    }
}
