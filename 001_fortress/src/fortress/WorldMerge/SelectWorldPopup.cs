/*
 * Lists the source-world accounts of one merge plan and reports the chosen account through
 * OnConfirm. OnInitWithData rebuilds the list from a MergeWorldGroup, pre-selects the row matching
 * the plan's current source world, and hooks each row's click to OnItemSelect. Picking a different
 * row raises OnConfirm at once. OnOk raises it again for the current selection, if there is one.
 */
using System;
using UnityEngine;
using JsonFx.Json;
using fortress.Views.Common;

namespace fortress.WorldMerge
{
	public class SelectWorldPopup : NGUIMenuPane
	{
		private MergeWorldGroup mergePlan;
		private WorldAccountInfo selectedWorldAccount;
		
		[SerializeField] private NGUIScrollView listWorld;
		
		public event System.Action<WorldAccountInfo> OnConfirm;
		
		public override void Init ()
		{
			base.Init ();
		}
		
		protected override void OnInitWithData (object obj)
		{
			base.OnInitWithData (obj);
			mergePlan = obj as MergeWorldGroup;
			
			listWorld.Clear();
			// Stays -1 when the plan has no source world, so no row is pre-selected by id in that
			// case.
			int selectedWorldId = -1;
			if(mergePlan.sourceWorld != null)
				selectedWorldId = mergePlan.sourceWorld.worldId;
			
			foreach(WorldAccountInfo worldAccount in mergePlan.sourceWorldList)
			{
				GameObject item = listWorld.AddItem(worldAccount);
				if(item != null)
				{
					SelectWorldListItem listItem = item.GetComponent<SelectWorldListItem>();
					if(listItem != null)
					{
						if(selectedWorldId == worldAccount.worldId)
						{
							listItem.SetSelected(true);
						}
						
						listItem.onClicked += OnItemSelect;
					}
				}
			}
			// Starting from the plan's source world means a click on that pre-selected row raises
			// nothing in OnItemSelect.
			selectedWorldAccount = mergePlan.sourceWorld;
		}
		
		public void OnOk()
		{
			if(selectedWorldAccount != null)
				if(OnConfirm != null)
					OnConfirm(selectedWorldAccount);
		}
		
		private void OnItemSelect(WorldAccountInfo account)
		{
			// Compares references, not worldIds, so a different object for the same account still
			// counts as a new pick.
			if((object)selectedWorldAccount != (object)account)
			{
				selectedWorldAccount = account;
				if(OnConfirm != null)
					OnConfirm(selectedWorldAccount);
			}
		}
		
		public override bool OnBackButton ()
		{
			return true;
		}
	}
}
