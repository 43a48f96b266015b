/*
 * Shows the mount list in equip mode for one knight. The knight id comes in as the pane's init
 * data and is handed to the list control on every Show, along with callbacks. Tapping an icon
 * opens the mount detail popup, and an equip reply closes the pane. Closing the pane unregisters
 * the list from MountManager.
 */
using fortress.DataClasses.Mount;
using fortress.Views.Common;
using System;
using UnityEngine;

namespace fortress.Views.Mount
{
	public class MountEquipMenu : NGUIMenuPane
	{
		[SerializeField]
		private MountListCtrl mountListCom;
		private int mEquipKnightId;

		protected override void OnInitWithData(object param)
		{
			// The init data must be a boxed int; any other type makes this cast throw.
			this.mEquipKnightId = (int)param;
			base.OnInitWithData(param);
		}

		public override void Init()
		{
			base.Init();
			base.InitMenuHeadInfo(NGUIMediator.GetLocalizedString("Mount.MountListTitle"));
		}

		private void OnClickMountItemIcon(int mountUid)
		{
			MountDetailPopMenuData mountDetailPopMenuData = new MountDetailPopMenuData();
			mountDetailPopMenuData.mountUid = mountUid;
			mountDetailPopMenuData.unEquipWillPopMenu = false;
			MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.MountDetailPopMenu, mountDetailPopMenuData);
		}

		private void OnEquipMountAction()
		{
			this.CloseMenu();
			SingletonMonoBehaviour<GUICommon>.Instance.BlockGestureInput(2f);
		}

		private void EnableUIInput(bool enable)
		{
			NGUIMediator.EnableNGUIInput(enable);
		}

		public override void CloseMenu()
		{
			this.mountListCom.Close();
			base.CloseMenu();
		}

		public override void Show()
		{
			base.Show();
			// The two null slots are the right-button and list-update callbacks.
			this.mountListCom.Init(true, this.mEquipKnightId, new Action<int>(this.OnClickMountItemIcon), null, new Action(this.OnEquipMountAction), null, new Action<bool>(this.EnableUIInput));
		}
	}
}
