/*
 * Lists alliance reinforcement marches and shows one march's troops on demand. InitWithViewObject
 * adds one item per march and routes each item's click to OnItemSelect, which fills the march
 * detail and the troop list and slides the detail page in over the selection page; PopDetailPage
 * reverses the slide. A placeholder widget is shown whenever the march list is missing or empty,
 * and disabling the view resets both pages so it reopens on the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress.Views.Common;
using fortress.Views.CommonVO;
using fortress.Views.GameCommonWidgets;
using fortress.Views.AllianceWare.Castle.Widgets;

namespace fortress.Views.AllianceWare.Castle
{
	public class AllianceReinforcementView : MonoBehaviour
	{
		[SerializeField]
		private NGUIScrollView reinforceScrollView;

		[SerializeField]
		private UiTweenMoveRect troopSelect;

		[SerializeField]
		private UiTweenMoveRect troopDetailPage;

		[SerializeField]
		private NGUIScrollView troopsScrollView;

		[SerializeField]
		private MarchDetailWidget marchDetail;

		[SerializeField]
		private UIWidget noItemWidget;

		private void Awake()
		{
			// Runs before any data arrives, so the placeholder starts visible while the list has
			// no items.
			SetNoItemActive();
		}
		
		private void SetNoItemActive()
		{
			if(noItemWidget != null)
			{
				if(reinforceScrollView == null || reinforceScrollView.GetAllItems().size == 0)
				{
					NGUITools.SetActive(noItemWidget.gameObject, true);
				}
				else
				{
					NGUITools.SetActive(noItemWidget.gameObject, false);
				}
			}
		}

		public void InitWithViewObject(IList<MarchViewObject> viewObject)
		{
			if (viewObject != null)
			{
				GameObject clonedObject = null;
				// Items are appended; earlier ones are not cleared, so calling this twice lists
				// each march twice.
				foreach (var _vo in viewObject)
				{
					if(reinforceScrollView != null)
					{
						clonedObject = reinforceScrollView.AddItem (_vo);
						if(clonedObject != null)
						{
							var tempComponent = clonedObject.GetComponent<AllianceMarchListItem> ();
							if (tempComponent != null)
							{
								tempComponent.onClicked += OnItemSelect;
							}
						}
					}
				}

				reinforceScrollView.Reposition ();
				// Rechecked after adding so the placeholder hides once items exist; an empty input
				// list still reaches this check, a null one does not.
				this.SetNoItemActive ();
			}
		}
		
		private void OnItemSelect(MarchViewObject vo)
		{
			// Marches without troop data do nothing here; AllianceMarchListItem hides their detail
			// button for the same case.
			if(troopsScrollView != null && vo.troops != null)
			{
				if(marchDetail != null)
				{
					marchDetail.Init(vo);
				}
				// Cleared first so only the selected march's troops appear.
				troopsScrollView.Clear();
				
				foreach (var troopVO in vo.troops)
				{
					troopsScrollView.AddItem(troopVO);
				}
				PushDetailPage();
			}
		}
		
		public void PushDetailPage()
		{
			if(troopSelect != null)
			{
				troopSelect.MoveOut();
			}
			if(troopDetailPage != null)
			{
				troopDetailPage.MoveIn();
			}
		}
		
		public void PopDetailPage()
		{
			if(troopSelect != null)
			{
				troopSelect.MoveIn();
			}
			if(troopDetailPage != null)
			{
				troopDetailPage.MoveOut();
			}
		}

		private void OnDisable()
		{
			troopSelect.ResetPosition();
			troopDetailPage.ResetPosition();
			// The detail page is also deactivated so the view opens on the selection list when
			// enabled again.
			this.troopDetailPage.gameObject.SetActive(false);
		}
	}
}
