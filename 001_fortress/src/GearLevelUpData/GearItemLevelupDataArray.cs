/*
 * Parses up to five gear enhancement entries from a HashObject, read under the keys "item_1" to
 * "item_5", into a five-slot array. Keys that are missing leave their slot null. The constructor
 * and the item_N setters write with one-based slots, but GetItem reads with a zero-based index.
 * The array is created on the first write, so Items stays null when nothing is ever set.
 */
using UnityEngine;

namespace GearLevelUpData {
  /// <summary>
  /// 各種ギアロンの強化を保持するクラス
  /// </summary>
  public class GearItemLevelupDataArray {

    public GearItemLevelupData[] Items;

    public GearItemLevelupDataArray() {
    }

    public GearItemLevelupDataArray(HashObject data) {
      for(int i=0 ; i != 5 ; ++i) {
        HashObject gearitem = data["item_"+(i+1).ToString()];

        // 強化素材が無い場合は設定しない
        if(gearitem == null) {
          continue;
        }

        GearItemLevelupData itemLevelupdata = new GearItemLevelupData(gearitem);
        priv_setItemLevelupData(itemLevelupdata, i + 1);
      }
    }

    public GearItemLevelupData item_1 {
      set { priv_setItemLevelupData(value, 1); }
    }

    public GearItemLevelupData item_2 {
      set { priv_setItemLevelupData(value, 2); }
    }

    public GearItemLevelupData item_3 {
      set { priv_setItemLevelupData(value, 3); }
    }

    public GearItemLevelupData item_4 {
      set { priv_setItemLevelupData(value, 4); }
    }

    public GearItemLevelupData item_5 {
      set { priv_setItemLevelupData(value, 5); }
    }

    private void priv_setItemLevelupData(GearItemLevelupData itemInfo, int id) {
      if(Items == null) {
        Items = new GearItemLevelupData[5];
      }
      // One-based id becomes a zero-based index, so a value set through item_3 lands in Items[2].
      Items[id-1] = itemInfo;
    }

    public GearItemLevelupData GetItem(int idx) {
      // Returns null when no slot was ever written or idx is past the end. Index 0 returns what
      // item_1 stored.
      if (Items == null || idx >= Items.Length) {
        return null;
      }

      return Items[idx];
    }
  }
}
