/*
 * Shows one quest reward as a background, one of two icons and a name label with the count.
 * setData reads a Quests.DataReward and chooses by its type: "item" shows the ItemPic icon by id,
 * while "resource" and "unit" show icon2 as a tile from the matching sprite sheet, with the tile
 * name resolved through TextureConfig. Draw paints all four children inside the item's rect.
 */
using System;

using Boo.Lang.Runtime;

[System.SerializableAttribute]
public class QuestRewardItem : UIObject
{
    public Label itemBg;
    public Label icon2;
    public ItemPic icon;
    public Label itemName;

    public QuestRewardItem()
    { 

    }

    [NonSerializedAttribute]
    static string PATH = "Textures/UI/icon/icon_";

    public override int Draw()
    {
        UnityEngine.GUI.BeginGroup(rect);
        itemBg.Draw();
        icon.Draw();
        icon2.Draw();
        itemName.Draw();
        UnityEngine.GUI.EndGroup();
        return 0;
    }

    public virtual void setData(object _data)
    {
        Quests.DataReward data = _data as Quests.DataReward;
        
        UnityEngine.Texture2D tex = null; SELSARENSprite spt=null; string iName=null; TextureType tType=TextureType.UI_ICON;
        UnityEngine.Debug.Log(string.Format("DataReward is {0},{1}, type is {2}", data.id, data.name, data.type));
        // Both icons are hidden first so that only the one chosen below becomes visible.
        icon2.SetVisible(false);
        icon.SetVisible(false);
        // The tile name gets a prefix per type, so resource id 3 gives "icon_rec3" and unit id 5
        // gives "ui_5". An unknown type leaves spt null, so icon2 is shown without a tile.
        switch(data.type){
            case "resource":
                spt = TextureMgr.instance().ElseIconSpt();
                iName = "icon_rec" + data.id;
               tType = TextureType.ELSE_ICON;
                break;
            case "unit":
                spt = TextureMgr.instance().UnitSpt();
                iName = "ui_" + data.id;
                tType = TextureType.UNIT;
                break;
            case "item":
                spt = TextureMgr.instance().ItemSpt();
                iName = "i" + data.id;
                tType = TextureType.ITEM;
                break;
           default: 
                break;
        }
        if (data.type == "item")
        {
            icon.SetVisible(true);
            int _id = data.id;
            icon.SetId(_id);
        }
        else
        {
            icon2.SetVisible(true);
            if (tex)
                icon2.mystyle.normal.background = tex;
            if (spt != null)
            {
                icon2.useTile = true;
                icon2.tile.spt = spt;
                icon2.tile.name = TextureConfig.instance().LoadTileNameFromSetting(iName, tType);
            }
        }
        // A count other than 1 goes on a second line under the name, as "Wood\n500"; a count of 1
        // gives "1-Wood".
        if (data.count != 1)
            itemName.txt = data.name + "\n" + data.count;
        else
            itemName.txt = data.count + "-" + data.name;

    }
}
