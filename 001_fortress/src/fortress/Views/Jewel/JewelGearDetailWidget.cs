/*
 * Jewel detail panel that also highlights the effect for one gear type. Each Init path resolves a
 * JewelData, either from JewelGDS by id or from a scroll item, along with a gear type code.
 * InitWithJewelDataAndGearType then hands the data to the base widget, stores the code and calls
 * RefreshView. DoRefreshView runs the base drawing first and then adds the gear-type parts.
 */
using UnityEngine;
using System;
using fortress.Models.Gear;
using fortress.Models.Jewel;
using fortress.Views.Common;
using fortress.Controllers.Jewel.GDS;

namespace fortress.Views.Jewel
{
  public class JewelGearDetailWidget : JewelDetailWidget
  {
    [UnityEngine.SerializeField]
    private UILabel currentEffect;

    [UnityEngine.SerializeField]
    private UIWidget highlightBar;

    [UnityEngine.SerializeField]
    private bool hideHighlightedAttribute;

    [UnityEngine.SerializeField]
    private GearTypeIconWidget highlightGearTypeIcon;

    /// <summary>
    /// Starts at the Invalid code, so a refresh before any gear type is set hides the effect label
    /// and highlight bar.
    /// </summary>
    private int currentGearType = Constant.GearType.Invalid.GetHashCode();

    public void InitWithJewelIdAndGearViewObject(int jewelId, GearViewObject gvo)
    {
      JewelData jewelData = JewelGDS.Instance().GetJewelData(jewelId);
      if (jewelData != null && gvo != null) {
        InitWithJewelDataAndGearType(jewelData, gvo.gearType.GetHashCode());
      }
    }

    public void InitWithScrollItemAndGearViewObject(NGUIScrollViewItem svi, GearViewObject gvo)
    {
      JewelViewObject jvo = svi.itemData as JewelViewObject;
      if (jvo != null && gvo != null) {
        InitWithJewelDataAndGearType(jvo.jewelData, gvo.gearType.GetHashCode());
      }
    }

    public void InitWithJewelDataAndGearType(JewelData vo, int gearType)
    {
      InitWithJewelData(vo);
      // Stored before RefreshView so the redraw uses this gear type.
      currentGearType = gearType;
      RefreshView();
    }

    protected override void DoRefreshView()
    {
      base.DoRefreshView();

      if (viewObject == null) {
        return;
      }

      // Only codes above Invalid show an effect. The effects array is indexed by the raw code and
      // attributes.allElements by the code minus one, so gear type code 3 reads effects[3] and the
      // attribute row at index 2.
      if (currentGearType > Constant.GearType.Invalid.GetHashCode()) {
        if (currentEffect != null) {
          NGUITools.SetActive(currentEffect.gameObject, true);
          currentEffect.text = JewelCommonLogic.GetEffectString(viewObject.effects[currentGearType]);
        }

        bool currentGearTypeValid = false;
        if (highlightGearTypeIcon != null) {
          // The icon is set only for codes that name a defined GearType member.
          if (Enum.IsDefined(typeof(Constant.GearType), currentGearType)) {
            currentGearTypeValid = true;
            highlightGearTypeIcon.gearType = (Constant.GearType)currentGearType;
          }
        }
        
        if (highlightBar != null) {
          NGUITools.SetActive(highlightBar.gameObject, true);

          if (attributes.allElements[currentGearType - 1] != null) {
            // Only the bar's y changes, so it lines up with the matching attribute row. With
            // hideHighlightedAttribute set, that row is switched off.
            Vector3 localPosition = highlightBar.transform.localPosition;
            localPosition.y = attributes.allElements[currentGearType - 1].transform.localPosition.y;
            highlightBar.transform.localPosition = localPosition;

            if (hideHighlightedAttribute) {
              NGUITools.SetActive (attributes.allElements[currentGearType - 1].gameObject, false);
            }
          }
        }
      } else {
        if (currentEffect != null) {
          NGUITools.SetActive(currentEffect.gameObject, false);
        }
        if (highlightBar != null) {
          NGUITools.SetActive(highlightBar.gameObject, false);
        }
      }
    }
  }
}
