/*
 * Wraps a JewelGearDetailWidget found among the children in a popup that can be filled three ways:
 * from a jewel id with a gear, from a scroll item with a gear, or from a scroll item alone. Each
 * public Init method first activates the GameObject, because a coroutine cannot be started on an
 * inactive one. It then waits 0.01 seconds before handing the data to the widget. A click reported
 * by a child NGUIEventDispatcher is forwarded as an "OnClosed" event on this GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.Jewel.Widgets;

namespace fortress.Views.Jewel.Popup
{
	public class JewelPopupDetail : MonoBehaviour {

		JewelGearDetailWidget detailWidget;

		// Use this for initialization
		void Start () {
			detailWidget = GetComponentInChildren<JewelGearDetailWidget>();
			NGUIEventDispatcher evtDispatcher = GetComponentInChildren<NGUIEventDispatcher>();
			if(evtDispatcher!=null){
				evtDispatcher.OnClick += OnClosed;
			}
		}

		void OnClosed ()
		{
			NGUIEventDelegate.TriggerEvent(this.gameObject, "OnClosed");
		}

		public void InitWithJewelIdAndGearViewObject(int jewelId, fortress.Models.Gear.GearViewObject gvo){
			if(!gameObject.activeSelf){
				gameObject.SetActive(true);
			}
			StartCoroutine(CoInitWithJewelIdAndGearViewObject(jewelId, gvo));
		}

		IEnumerator CoInitWithJewelIdAndGearViewObject(int jewelId, fortress.Models.Gear.GearViewObject gvo){
			// detailWidget is looked up in Start, which has not run yet when the object was just
			// activated; the short wait lets Start run before the widget is used.
			yield return new WaitForSeconds(0.01f);
			if(detailWidget!=null){
				detailWidget.InitWithJewelIdAndGearViewObject(jewelId, gvo);
			}
		}

		public void InitWithScrollItemAndGearViewObject(NGUIScrollViewItem svi, fortress.Models.Gear.GearViewObject gvo){
			if(!gameObject.activeSelf){
				gameObject.SetActive(true);
			}
			StartCoroutine(CoInitWithScrollItemAndGearViewObject(svi, gvo));
		}

		IEnumerator CoInitWithScrollItemAndGearViewObject(NGUIScrollViewItem svi, fortress.Models.Gear.GearViewObject gvo){
			yield return new WaitForSeconds(0.01f);
			if(detailWidget!=null){
				detailWidget.InitWithScrollItemAndGearViewObject(svi, gvo);
			}
		}

		public void InitWithScrollViewItem(NGUIScrollViewItem svi){
			if(!gameObject.activeSelf){
				gameObject.SetActive(true);
			}
			StartCoroutine(CoInitWithScrollViewItem(svi));
		}

		public void InitWithScrollViewItemGameObject(GameObject obj){
			// A null GameObject is ignored, but one without an NGUIScrollViewItem still passes
			// null on to InitWithScrollViewItem.
			if(obj!=null){
				NGUIScrollViewItem scrollViewItem = obj.GetComponent<NGUIScrollViewItem>();
				InitWithScrollViewItem(scrollViewItem);
			}
		}

		IEnumerator CoInitWithScrollViewItem(NGUIScrollViewItem svi){
			yield return new WaitForSeconds(0.01f);
			if(detailWidget!=null){
				detailWidget.InitWithScrollViewItem(svi);
			}
		}
	}
}
