/*
 * List row showing one dropped item. SetRowData takes an item ID, sets the icon, and looks up the
 * localized name and description under "itemName.i" and "itemDesc.i" plus that ID. Draw paints the
 * background, two divider lines, the icon and the texts inside the row's own GUI group.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class PVEDropItem : ListItem {
    public ItemPic itemIcon;
    public Label line_texture;
    public Label line_texture_Two;
    int itemId;
    public Label l_bg;
    public override int Draw()
    {
        GUI.BeginGroup(rect);
        l_bg.Draw();
        line_texture.Draw();
        line_texture_Two.Draw();
        itemIcon.Draw();
        title.Draw();
        description.Draw();
        GUI.EndGroup();
        return 0;
    }
    public override void SetRowData(object data)
    {
        // The row data is converted with Global.INT32, so each row is given an item ID.
        itemId = Global.INT32(data);        
        itemIcon.SetId(itemId);
        title.txt = Data.getArString("itemName.i"+itemId);
        description.txt =  Data.getArString("itemDesc.i"+itemId);
    }
}
