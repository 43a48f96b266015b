/*
 * Sets a label's localization suffix to match the jewel shown in a JewelDetailWidget. Awake
 * subscribes to the widget's onRefreshedView. On each refresh the label gets the configured suffix
 * when GetRemoveConsumerExpense for the jewel id is above zero, and an empty suffix otherwise.
 */
using UnityEngine;
using fortress.Models.Jewel;
using fortress.Controllers.Jewel.GDS;

namespace fortress.Views.Jewel.Views
{
  public class JewelPopupEmbed : MonoBehaviour
  {
    [UnityEngine.SerializeField]
    private UILabel label;

    [UnityEngine.SerializeField]
    private string suffix;

    [UnityEngine.SerializeField]
    private JewelDetailWidget detailWidget;

    void Awake()
    {
      if (detailWidget != null) {
        detailWidget.onRefreshedView += RefreshView;
      }
    }

    void RefreshView()
    {
      if (label != null && detailWidget != null) {
        JewelData data = detailWidget.viewObject;
        if (JewelCommonLogic.GetRemoveConsumerExpense(data.id) > 0) {
          NGUILocalize.TrySetLocalizeSuffix(label, suffix);
        } else {
          NGUILocalize.TrySetLocalizeSuffix(label, string.Empty);
        }
      }
    }
  }
}
