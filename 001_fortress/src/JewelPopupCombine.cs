/*
 * Shows the result of combining a jewel taken from a scroll item: the upgrade result's name, level
 * and icon, plus a slider for how many combines to do. InitWithScrollItem stores the item's
 * JewelViewObject and fills the view, which changes only when upgradeResult is non-null. Start
 * hooks the slider so the OK button is enabled only while the chosen value is above zero.
 */
using UnityEngine;
using System;
using fortress.Controllers.Jewel.GDS;
using fortress.Models.Jewel;
using fortress.Views.Jewel;
using fortress.Views.Common;

public class JewelPopupCombine : MonoBehaviour
{
  [UnityEngine.SerializeField]
  private UILabel name;

  [UnityEngine.SerializeField]
  private JewelIconWidget icon;

  [UnityEngine.SerializeField]
  private UILabel level;

  [UnityEngine.SerializeField]
  private UiInputSlider slider;

  [UnityEngine.SerializeField]
  private UIButton okButton;

  private JewelViewObject viewObject;

  void Start()
  {
    if (slider != null) {
      slider.onCurrentValueChanged = OnSliderValueChanged;
    }
  }

  void OnSliderValueChanged(int value)
  {
    if (okButton != null) {
      okButton.isEnabled = value > 0;
    }
  }
  
  public void InitWithScrollItem(NGUIScrollViewItem item)
  {
    if (item != null) {
      viewObject = item.itemData as JewelViewObject;
      RefreshView();
    }
  }

  private void RefreshView()
  {
    JewelData upgradedJewelData = viewObject.jewelData.upgradeResult;
    if (upgradedJewelData != null) {
      if (name != null) {
        NGUILocalize.TrySetLocalizeSuffix(name, Convert.ToString(upgradedJewelData.id));
      }
      if (level != null) {
        level.text = Convert.ToString(upgradedJewelData.level);
      }
      if (icon != null) {
        icon.InitWithJewelData(upgradedJewelData);
      }

      if (slider != null) {
        // The second Init argument is the number of whole combines the owned count covers, by
        // integer division: count 7 with upgradeReqCount 3 gives 2. A zero requirement would
        // divide by zero, so the slider gets 0 and 0 instead.
        if (viewObject.jewelData.upgradeReqCount > 0) {
          slider.Init(1, viewObject.count / viewObject.jewelData.upgradeReqCount, UIInput.KeyboardType.NumberPad);
          slider.SetDefaultNumber(1);
        } else {
          slider.Init(0, 0, UIInput.KeyboardType.NumberPad);
        }
      }
    }
  }
}
