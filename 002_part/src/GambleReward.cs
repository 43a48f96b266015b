/*
 * Turns one reward entry from the server into an item id and an icon path, using the mystery-chest
 * image for chest ids and the item tile setting for all others.
 */
using UnityEngine;
using UnityScript.Lang;
using fortress;
using SELSAREN.DataTable;
using Boo.Lang;

[System.Serializable]
public class GambleReward
{
    public int id;
    public string picPath;

    public GambleReward() : base()
    {

    }

    public virtual bool parser(HashObject data)
    {
        var str = data.Value as string; //i1 or 101
        // "i12" starts with i and splits into "" and "12", giving 12, while "101" is converted
        // whole to 101.
        id = str.IndexOf("i") != 0 ? Global.INT32(str) : Global.INT32(str.Split('i')[1]);
        if (id == 0) return false;
        if (MystryChestControl.Instance.IsMystryChest(id))
            picPath = MystryChestControl.Instance.GetChestImage(id);
        else
            picPath = TextureConfig.instance().LoadTileNameFromSetting("i" + id, TextureType.ICON_ITEM);
        return true;               
    }
}
