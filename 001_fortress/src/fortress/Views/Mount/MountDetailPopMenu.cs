/*
 * Popup showing MountDetailInfo for the mount named in MountDetailPopMenuData. It listens to
 * MountManager from OnInitWithData until any hide or clean override unregisters it. Feed and
 * experience events are forwarded whatever isSuccess says, while equip events are forwarded only
 * on success. When the data asks for it, a successful unequip of the shown mount closes the parent
 * menu.
 */
using fortress.Controllers.Mount;
using fortress.DataClasses.Mount;
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Views.Mount
{
    public class MountDetailPopMenu : NGUIPaneBase, MountManager.IMountManagerListener
    {
        [SerializeField]
        NGUIPopMenuPane parentMenu;

        [SerializeField]
        MountDetailInfo mountDetailCom;

        /// <summary>
        /// Copied from MountDetailPopMenuData; when true, unequipping the shown mount closes the
        /// popup.
        /// </summary>
        bool mUnEquipWillPopMenu = false;

        #region Mount Event
        public void NotifyMountListInit(bool isSuccess)
        {
            // empty
        }

        public void NotifyEquipMount(bool isSuccess, bool isUnEquip, int knightId, int uniqueId)
        {
            if(isSuccess)
            {
                // NotifyEquipMount returns true only for the shown mount, so unequips of other
                // mounts leave the popup open.
                if(mountDetailCom.NotifyEquipMount(isUnEquip, knightId, uniqueId) 
                    && isUnEquip && mUnEquipWillPopMenu && parentMenu != null)
                {
                    parentMenu.CloseMenu();
                }
            }
        }

        public void NotifyFeedMount(bool isSuccess, int uniqueId, long soulReduce)
        {
            mountDetailCom.NotifyFeedMount(uniqueId, soulReduce);
        }

        public void NotifyFeedMountAll(bool isSuccess, long soulReduce)
        {
            mountDetailCom.NotifyFeedMountAll(soulReduce);
        }

        public void NotifyAddMountExp(bool isSuccess, int uniqueId)
        {
            mountDetailCom.NotifyAddMountExp(uniqueId);
        }

        public void NotifySellMount(bool isSuccess, int uniqueId, int rareLv, int indexInRareList, long curSouls)
        {
            // empty
        }

        public void NotifySellTroop(bool isSuccess, long getSoulNum)
        {
            // empty
        }

        public void OnUpdateGameTime(long gameTime)
        {
            mountDetailCom.OnUpdateGameTime(gameTime);
        }
        #endregion

        /// <summary>
        /// Text colors MountDetailInfo uses when isPopupDetailMenu is set: the first for an active
        /// buff, the second for an inactive one.
        /// </summary>
        public static Color AttributeTxtColor(bool attributeActive)
        {
            if(attributeActive)
            {
                return new Color(0x3b / 255f, 0x34 / 255f, 0x24 / 255f, 1f);
            }
            return new Color(0x78 / 255f, 0x78 / 255f, 0x78 / 255f, 1f);
        }

        protected override void OnInitWithData(object param)
        {
            MountDetailPopMenuData data = param as MountDetailPopMenuData;
            // Any other param leaves the detail view uninitialised and the popup unregistered, but
            // the base call still runs.
            if (data != null)
            {
                mountDetailCom.Init(data.mountUid);
                mUnEquipWillPopMenu = data.unEquipWillPopMenu;
                SingletonMonoBehaviour<MountManager>.Instance.RegistView(this);
            }

            base.OnInitWithData(param);
        }

        public override void Show()
        {
            base.Show();
            // Keeps unequip disabled for 1.5 s after the popup appears.
            CoHelper.Instance.StartCo(mountDetailCom.DelayEnableUnEquip(1.5f));
        }

        public override void Hide()
        {
            // Each hide path unregisters from the manager before the base hide runs.
            SingletonMonoBehaviour<MountManager>.Instance.UnRegistView(this);
            base.Hide();
        }

        public override void HideImmediately()
        {
            SingletonMonoBehaviour<MountManager>.Instance.UnRegistView(this);
            base.HideImmediately();
        }

        public override void HideAndClean()
        {
            SingletonMonoBehaviour<MountManager>.Instance.UnRegistView(this);
            base.HideAndClean();
        }

        public override void CleanImmediately()
        {
            SingletonMonoBehaviour<MountManager>.Instance.UnRegistView(this);
            base.CleanImmediately();
        }
    }
}
