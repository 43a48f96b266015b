/*
 * Draws one row of the building list inside its own GUI group: image, lock marker, title,
 * description, a right button and a divider. SetRowData fills the row from a Building.BuildingInfo
 * and sends both the full-row button and the right button to onClick. onClick calls the callback
 * stored on that info, passing the info as its only argument.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class CreatBuildingItem : FullClickItem
{
    public Label l_img;
    public Label l_title;
    public Label l_description;
    public Button btn_right;
    public Button btn_fte;
    public Texture2D line_texture;
    public SimpleLabel sl_lock;
    
    protected ICallable f_right_callBack;
    protected Building.BuildingInfo buildingInfo;


    public override int Draw()
    {
        GUI.BeginGroup(rect);
        DrawDefaultBtn();

        l_img.Draw();
        sl_lock.Draw();
        l_title.Draw();
        l_description.Draw();
        
        btn_right.Draw();
        btn_fte.Draw();

        line.Draw();
        GUI.EndGroup();
        return 0;
    }

    public override void SetRowData(object data)
    {
        buildingInfo = data as Building.BuildingInfo;
        l_title.txt = buildingInfo.buildName;
        l_description.txt = buildingInfo.curLevel_description;
        Init();
        // Captured per row; if the info carries no callback, clicks on the row do nothing.
        f_right_callBack = (object)buildingInfo.callBack as ICallable;
        Callback clickHandler = (Callback)onClick;
        btnDefault.OnClick = clickHandler;
        btn_right.OnClick = clickHandler;
        
        l_img.useTile = true;
        l_img.tile.spt = TextureMgr.instance().BuildingSpt();
        l_img.tile.name = TextureConfig.instance().LoadTileNameFromSetting(buildingInfo.buildingTexturePath, TextureType.BUILDING, GameMain.instance().getCurCityOrder());


        sl_lock.SetVisible(buildingInfo.locked);
        // The right button is shown only on the iPhone player.
        btn_right.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
    }


    /// <summary>
    /// list滚动时显示优化
    /// </summary>
    /// <param name="pos"></param>
    public override void SetScrollPos(int pos, int listHeight)
    {
        if(l_img == true)
        {
            // Drawing the tile through Graphics is switched off while the row pokes out of the
            // visible range. For example, with rect.y 100, height 80, scroll pos 50 and listHeight
            // 120, the bottom sits at 130, which is over 120, so it is off.
            if (rect.y - pos < 0 || (rect.y + rect.height - pos) > listHeight)
                l_img.drawTileByGraphics = false;
            else
                l_img.drawTileByGraphics = true;
        }
    }

    /// <summary>
    /// 处理点击事件
    /// </summary>
    /// <param name="param"></param>
    protected virtual void onClick(System.Object param)
    {
        if (f_right_callBack != null)
            f_right_callBack.Call(new object[] { buildingInfo });
    }
}
