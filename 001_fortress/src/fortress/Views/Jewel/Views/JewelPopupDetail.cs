/*
 * Popup that shows a JewelGearDetailWidget found among its children and reports when it is closed.
 * Start caches that widget and subscribes OnClosed to a child NGUIEventDispatcher's click, which
 * raises an "OnClosed" event from this object through NGUIEventDelegate. Each public Init first
 * activates the popup if needed, then starts a coroutine that waits briefly before forwarding the
 * arguments to the detail widget.
 */
using UnityEngine;
using fortress.Controllers.Jewel.GDS;
using fortress.Models.Jewel;
using fortress.Models.Gear;
using fortress.Views.Common;
using System.Collections;

namespace fortress.Views.Jewel.Views
{
  public class JewelPopupDetail : MonoBehaviour
  {
    private JewelGearDetailWidget detailWidget;

    void Start()
    {
      detailWidget = GetComponentInChildren<JewelGearDetailWidget>();

      NGUIEventDispatcher nGUIEventDispatcher = GetComponentInChildren<NGUIEventDispatcher>();
      if (nGUIEventDispatcher != null) {
        nGUIEventDispatcher.OnClick += this.OnClosed;
      }
    }

    void OnClosed()
    {
      NGUIEventDelegate.TriggerEvent(gameObject, "OnClosed");
    }

    public void InitWithJewelIdAndGearViewObject(int jewelId, GearViewObject gvo)
    {
      // StartCoroutine cannot run on an inactive GameObject, so the popup is switched on first.
      if(!gameObject.activeSelf) {
        gameObject.SetActive(true);
      }
      StartCoroutine(CoInitWithJewelIdAndGearViewObject(jewelId, gvo));
    }

    IEnumerator CoInitWithJewelIdAndGearViewObject(int jewelId, GearViewObject gvo)
    {
      // The short wait means the coroutine resumes in a later frame, after Start has cached
      // detailWidget on a freshly activated popup. If the widget is still null, the call is
      // skipped.
      yield return new WaitForSeconds(0.01f);
      if (detailWidget != null) {
        detailWidget.InitWithJewelIdAndGearViewObject(jewelId, gvo);
      }
    }

    public void InitWithScrollItemAndGearViewObject(NGUIScrollViewItem svi, GearViewObject gvo)
    {
      if(!gameObject.activeSelf) {
        gameObject.SetActive(true);
      }
      StartCoroutine(CoInitWithScrollItemAndGearViewObject(svi, gvo));
    }

    IEnumerator CoInitWithScrollItemAndGearViewObject(NGUIScrollViewItem svi, GearViewObject gvo)
    {
      yield return new WaitForSeconds(0.01f);
      if (detailWidget != null) {
        detailWidget.InitWithScrollItemAndGearViewObject(svi, gvo);
      }
    }

    public void InitWithScrollViewItem(NGUIScrollViewItem svi)
    {
      if(!gameObject.activeSelf) {
        gameObject.SetActive(true);
      }
      StartCoroutine(CoInitWithScrollViewItem(svi));
    }

    IEnumerator CoInitWithScrollViewItem(NGUIScrollViewItem svi)
    {
      yield return new WaitForSeconds(0.01f);
      if (detailWidget != null) {
        detailWidget.InitWithScrollViewItem(svi);
      }
    }
  }
}
