using UnityEngine;

namespace GearLevelUpData {
  /// <summary>
  /// 強化素材一つ: the item id and how much it adds to the success rate, in units of 1/10000
  /// (2500 adds 0.25).
  /// </summary>
  public class GearItemLevelupData {

    public int id;
    public int showRate;

    /// <summary>
    /// Reads the server keys "id" and "showRate".
    /// </summary>
    public GearItemLevelupData(HashObject data) {
      id = fortress.Global.INT32(data["id"]);
      showRate = fortress.Global.INT32(data["showRate"]);
    }
  }
}
