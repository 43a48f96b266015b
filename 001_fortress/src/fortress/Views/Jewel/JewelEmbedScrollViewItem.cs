/*
 * Scroll-list cell for one jewel in the embed list, holding the JewelViewObject taken from
 * itemData. OnDataChanged casts the new data and redraws the icon, owned count, level and
 * max-level marker. CompareTo orders cells through JewelEmbedViewObjectComparator, while
 * IsItemDataEqual and GetUniqueId identify a cell by jewel id so the list can match cells to data.
 */
using System;
using fortress.Views.Common;
using fortress.Models.Jewel;

namespace fortress.Views.Jewel
{
  public class JewelEmbedScrollViewItem : ItemSelectScrollViewItem
  {
      public enum ButtonStatus { Normal, Cancel }

      [UnityEngine.SerializeField]
      private UILabel count;

      [UnityEngine.SerializeField]
      private UILabel level;

      [UnityEngine.SerializeField]
      private JewelIconWidget iconWidget;

      [UnityEngine.SerializeField]
      private UIWidget maxLevel;

      JewelViewObject jewelViewObject;
      public JewelViewObject viewObject
      {
        get { return jewelViewObject; }
      }

      public override int CompareTo(NGUIScrollViewItem other)
      {
        // Null or cells of another type make this method return -1, so this cell sorts ahead of
        // them.
        JewelEmbedScrollViewItem item = other as JewelEmbedScrollViewItem;
        if (item == null) {return -1;}
        JewelViewObject targetJewelViewObject = item.jewelViewObject;
        return JewelEmbedViewObjectComparator.Compare(jewelViewObject, targetJewelViewObject);
      }

      protected override void OnDataChanged()
      {
        jewelViewObject = (JewelViewObject)itemData;
        RefreshView();
      }

      public override bool IsItemDataEqual(object newItemData)
      {
        JewelViewObject o = newItemData as JewelViewObject;
        // Only the jewel id is compared, so a new object for the same jewel with a different count
        // still counts as the same item.
        if (o != null && o.jewelData != null && o.jewelData.id == viewObject.jewelData.id) {
          return true;
        }
        return false;
      }

      public override int GetUniqueId()
      {
        return viewObject.jewelData.id;
      }

      public void SetButtonStatus(ButtonStatus status)
      {
        button.gameObject.SetActive(true);

        // The enum name, "Normal" or "Cancel", becomes the map key of the first NGUILocalize under
        // the button.
        NGUILocalize locanilze = button.gameObject.GetComponentInChildren<NGUILocalize>();
        if (locanilze != null) {
          locanilze.mapKey = status.ToString();
        }
      }

      public override void RefreshView()
      {
        if (iconWidget != null) {
          iconWidget.InitWithJewelData(jewelViewObject.jewelData);
        }
        if (count != null) {
          count.text = Convert.ToString(jewelViewObject.count);
        }
        if (level != null) {
          level.text = Convert.ToString(jewelViewObject.jewelData.level);
          // The max-level marker is toggled only inside the level branch, so without a level label
          // it keeps its previous state.
          bool isMax = JewelCommonLogic.IsJewelMaxLevel(jewelViewObject.jewelData);
          if (maxLevel != null) {
            maxLevel.gameObject.SetActive(isMax);
          }
        }
      }
  }
}
