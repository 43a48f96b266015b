/*
 * Drives the main world-merge screen: it lists the merge plans from WorldMergeData and walks the
 * player through picking a source world. Clicking a plan opens SelectWorldPopup. Its OnConfirm
 * hides that popup and, once the hide finishes, opens SelectWorldConfirmPopup, whose OK sends the
 * choice through data.UpdateSourceWorld. The data's update and start events patch or remove list
 * rows and are unsubscribed when this pane finishes hiding. The fields currentMergePlan and
 * currentSelectedSourceWorld carry the choice between these steps.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using JsonFx.Json;
using fortress.Views.Common;

namespace fortress.WorldMerge
{
	public class WorldMergeMainPane : NGUIMenuPane
	{
		private WorldMergeData data;
		
		[SerializeField] private UIButtonColor btnReadMe;
		[SerializeField] private UILabel labelEventDesc;
		[SerializeField] private NGUIScrollView listMergePlan;
		[SerializeField] private SelectWorldPopup selectWorldPopup;
		[SerializeField] private SelectWorldConfirmPopup selectWorldConfirmPopup;
		
		private MergeWorldGroup currentMergePlan;
		private WorldAccountInfo currentSelectedSourceWorld;
		
		public override void Init()
		{
			base.Init ();
			InitMenuHeadInfo(NGUIMediator.GetLocalizedString("WorldMerge.MainTile"));
			
			// The popup events are hooked once here in Init, while the data events are hooked in
			// OnInitWithData and removed in OnClose.
			selectWorldPopup.OnConfirm += OnSelectWorld;	
			selectWorldConfirmPopup.OnConfirmOK += OnConfirmSelectWorld;
			
			RegistHideEndEvt((pane)=>OnClose(pane));
			// The list's first panel starts invisible; ShowUpList restores its alpha at the end of
			// a frame, so the freshly filled list stays hidden until then.
			listMergePlan.GetComponentsInChildren<UIPanel>()[0].alpha = 0;
		}
		
		protected override void OnInitWithData (object obj)
		{
			data = obj as WorldMergeData;
			data.OnMergePlanUpdate += OnMergePlanUpdate;
			data.OnMergePlanStart += OnMergePlanStart;
			
			this.OnDataLoad();
			StartCoroutine(ShowUpList());
		}
		
		private void OnDataLoad()
		{
			listMergePlan.Clear();
			
			foreach(MergeWorldGroup mergeGroup in data.mergeGroupList)
			{
				GameObject item = listMergePlan.AddItem(mergeGroup);
				if(item != null)
				{
					MergePlanListItem listItem = item.GetComponent<MergePlanListItem>();
					if(listItem != null)
					{
						listItem.onClicked += OnItemSelect;
					}
				}
			}
		}
		
		private void OnMergePlanUpdate(MergeWorldGroup mergePlan)
		{
			// Rows are matched by planId, and only the first matching row has its itemData
			// replaced with the updated plan.
			foreach(Transform trans in listMergePlan.GetAllItems())
			{
				MergePlanListItem item = trans.GetComponent<MergePlanListItem>();
				if(item != null)
				{
					MergeWorldGroup group = item.itemData as MergeWorldGroup;
					if(group.planId == mergePlan.planId)
					{
						item.itemData = mergePlan;
						break;
					}
				}
			}
			
			// With ForceRedirect set, any plan update jumps straight to that plan's target world.
			if(WorldMergeMan.GetInstance().ForceRedirect)
			{
				WorldMergeMan.GetInstance().JumpToWorld(mergePlan.targetWorld.worldId);
			}
		}
		
		private void OnMergePlanStart(MergeWorldGroup[] list)
		{
			// Matching rows are collected first and removed afterwards, so the list is not changed
			// while GetAllItems is being walked.
			List<Transform> removeItem = new List<Transform>();
			foreach(Transform item in listMergePlan.GetAllItems())
			{
				MergePlanListItem listItem = item.GetComponent<MergePlanListItem>();
				if(listItem != null)
				{
					MergeWorldGroup mergeGroup = listItem.itemData as MergeWorldGroup;
					foreach(MergeWorldGroup startMerge in list)
					{
						if(startMerge.planId == mergeGroup.planId)
						{
							removeItem.Add(item);
						}
					}
				}
			}
			
			foreach(Transform item in removeItem)
			{
				listMergePlan.RemoveItem(item);
			}
		}
		
		private void OnItemSelect(MergeWorldGroup mergeGroup)
		{
			// Remembers the plan so the later confirm step knows its planId and target world.
			currentMergePlan = mergeGroup;
			selectWorldPopup.InitWithObject(mergeGroup);
			selectWorldPopup.Show();
		}
		
		private void OnClose(NGUIPaneBase pane)
		{
			data.OnMergePlanUpdate -= OnMergePlanUpdate;
			data.OnMergePlanStart -= OnMergePlanStart;
		}
		
		public void OnClickReadMe()
		{
			MenuMgrCS.getInstance().PopNGUIMenuPane ();
			MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.WorldMergeInfoMenu, data);
		}
		
		private void OnConfirmSelectWorld()
		{
			selectWorldConfirmPopup.Hide();
			// Uses currentMergePlan set in OnItemSelect and currentSelectedSourceWorld set in the
			// select popup's hide callback.
			data.UpdateSourceWorld(currentMergePlan.planId, currentMergePlan.targetWorld.worldId, currentSelectedSourceWorld.worldId);
		}
		
		private void OnSelectWorld(WorldAccountInfo sourceWorld)
		{
			// The confirm popup is opened from the hide-end callback, so it appears only after the
			// select popup has finished hiding; the callback calls ClearEventHook on the select
			// popup before showing it.
			selectWorldPopup.RegistHideEndEvt( (pane)=> 
			{ 
				WorldSelectConfirmVO vo = CreateWorldSelectConfirmVO(sourceWorld, currentMergePlan.targetWorld);
				selectWorldConfirmPopup.InitWithObject(vo);
				currentSelectedSourceWorld = sourceWorld;
				selectWorldPopup.ClearEventHook();
				selectWorldConfirmPopup.Show();
			});
			
			selectWorldPopup.Hide();
		}
		
		public void OnClickCloseButton()
		{
			MenuMgrCS.getInstance().PopNGUIMenuPane();
		}
		
		private WorldSelectConfirmVO CreateWorldSelectConfirmVO(WorldAccountInfo sourceWorld, WorldAccountInfo targetWorld)
		{
			return new WorldSelectConfirmVO()
			{ 
				sourceWorldName = sourceWorld.worldName, 
				targetWorldName = targetWorld.worldName 
			};
		}
		
		IEnumerator ShowUpList()
		{
			yield return new WaitForEndOfFrame();
			// Restores the alpha that Init set to zero, one frame end after the list was filled.
			listMergePlan.GetComponentsInChildren<UIPanel>()[0].alpha = 1;
		}
		
		public override bool OnBackButton ()
		{
			// Back closes the topmost open popup first, the confirm popup before the select popup,
			// and leaves the pane only when neither is active.
			if(selectWorldConfirmPopup.IsActive)
			{
				selectWorldConfirmPopup.Hide();
			}
			else if(selectWorldPopup.IsActive)
			{
				selectWorldPopup.Hide();
			}
			else
			{
				OnClickCloseButton();
			}
			
			return true;
		}
	}
}
