/*
 * Scroll list item for one march: it shows the detail button only for marches with troop data and
 * the draggable collider only for those without, fills the embedded detail widget, and passes its
 * march to onClicked when clicked.
 */
using UnityEngine;
using System;
using fortress.Views.Common;
using fortress.Views.CommonVO;
using fortress.Views.GameCommonWidgets;

namespace fortress.Views.AllianceWare.Castle.Widgets
{
	public class AllianceMarchListItem : NGUIScrollViewItem
	{
		public System.Action<MarchViewObject> onClicked { get;set;}
		
		[SerializeField]
		private MarchDetailWidget detailWidget;
		
		[SerializeField]
		private UIWidget detailButton;
		
		[SerializeField]
		private GameObject dragableCollider;


		protected override void OnDataChanged()
		{
			var vo = itemData as MarchViewObject;
			if (vo != null)
			{
				if(detailButton != null)
				{
					detailButton.gameObject.SetActive(vo.troops != null);
				}
				if(dragableCollider != null)
				{
					dragableCollider.SetActive(vo.troops == null);
				}
				
				if(detailWidget != null)
				{
					detailWidget.Init(vo);
				}
			}
		}

		public override int CompareTo(NGUIScrollViewItem other)
		{
			// Every item compares equal, so sorting sets no order among marches.
			return 0;
		}

		public void OnClick()
		{
			if(onClicked != null)
			{
				onClicked(itemData as MarchViewObject);
			}
		}
		
	}
}
