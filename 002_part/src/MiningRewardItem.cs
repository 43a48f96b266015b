/*
 * Draws one row of a mining reward list, showing an item's icon, name and count over a background
 * whose alpha marks highlighting.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using fortress;

[System.Serializable]
public class MiningRewardItem : ListItem
{
    public Label lBg;
    public Label lItemIcon;
    public Label lItemName;
    public Label lItemCount;
    public ItemPic itemIcon;
    public float HighLightAlpha;
    public float DarkLightAlpha;
    public DictionaryEntry mData;
    
    public MiningRewardItem()
    {
    }
    
    public virtual void SetRowData(DictionaryEntry _data)
    {
        mData = _data;
        
        string itemId = mData.Key.ToString();
        // The key's first character is dropped: a key such as "i123" gives id 123, and the name
        // key "itemName.i123".
        int id = Global.INT32(itemId.Substring(1));
        itemIcon.SetId(id);
        lItemName.txt = Data.getArString("itemName.i" + id);
        // A value of 5 is shown as "X 5".
        lItemCount.txt = "X " + Global.INT32(mData.Value);
    }
    
    public virtual void UpdateBg(bool isHighLight)
    {
        // Picks between the two alphas set on the row.
        lBg.alpha = isHighLight ? HighLightAlpha : DarkLightAlpha;
    }
    
    public override int Draw()
    {
        GUI.BeginGroup(rect);
        lBg.Draw();
        itemIcon.Draw();
        lItemName.Draw();
        lItemCount.Draw();
        GUI.EndGroup();
        
        return 0;
    }
}
