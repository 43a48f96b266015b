/*
 * Shows the current city's buffs in two toolbar tabs, one for city buffs and one for troop buffs.
 * Init builds the header, frame, mask, thumbnail, toolbar and both scroll lists, and registers
 * onUpdateData as the GodBuffData success callback. OnPush sets the title and fills both lists.
 * The toolbar's selected index is compared with the buff category constants to choose which list
 * is drawn and updated, and which setting object writes the description. OnPop detaches the
 * callback, and OnPopOver clears the lists and destroys the header.
 */
using System;
using System.Collections;
using UnityEngine;

#region 内部类 数据描述界面
[Serializable]
class IContentSetting
{
    /// <summary>
    /// SetOwner must run before Init, because the subclasses' SetDescriptionInfo writes through
    /// this reference into the owner's des label.
    /// </summary>
    protected GodBuff menu = null;
    public virtual void SetOwner(GodBuff menu)
    {
        this.menu = menu;
    }

    public virtual void Init()
    {
        SetDescriptionInfo();
    }

    protected virtual void SetDescriptionInfo()
    {

    }
}

[Serializable]
class ContentSetting_CityBuff : IContentSetting
{
	protected override void SetDescriptionInfo()
	{
        menu.des.txt = fortress.Data.getArString("buildingDesc.b22");
	}
}

[Serializable]
class ContentSetting_TroopBuff : IContentSetting
{
	protected override void SetDescriptionInfo()
	{
		menu.des.txt = fortress.Data.getArString("buildingDesc2.b22");
	}
}
#endregion
[Serializable]
public class GodBuff : ComposedMenu
{
    public Label thumb;
	public Label lblMask;
    public Label des;
    public ToolBar toolBar;
    public GodBuffContent content;
    public GodBuffContent conent_Troop;
    public Button btnHelp;
    protected int oldY;
    public ScrollList bufferList_city;
    public ScrollList bufferList_troop;
    public GodBuffContent buferItem;
    public UnityScript.Lang.Array bufferArray_city;
    public UnityScript.Lang.Array bufferArray_troop;

    private IContentSetting contentSetting = null;

    /// <summary>
    /// The active list is drawn first so the header, mask, frame and toolbar painted afterwards sit
    /// on top of it.
    /// </summary>
    public override void DrawItem()
    {
        if(CheckIsTroopBuffs())
            bufferList_troop.Draw();
        else
            bufferList_city.Draw();

        menuHead.Draw();
        lblMask.Draw();
        if (frameTop.spt != null)
        {
            // The frame is moved to y 86 on each draw, keeping its own width and height.
            frameTop.rect = new Rect(0, 86, frameTop.rect.width, frameTop.rect.height);
            frameTop.Draw(true);
        }
        thumb.Draw();
        des.Draw();
        btnHelp.Draw();
        toolBar.Draw();
    }

    public override void Start()
    {
        base.Start();
        Init();
    }

    public override void Init()
    {
        // A fresh header is cloned on each Init; OnPopOver destroys it and nulls the field.
        menuHead = (MenuHead)MonoBehaviour.Instantiate(clone_menuHead);
        menuHead.Init();
        menuHead.rect.height = 80;
        if (!background)
            background = TextureMgr.instance().LoadTexture("Textures/UI/background/ui_bg_wood") as Texture2D;

        if (frameTop.spt == null)
        {
            frameTop.spt = TextureMgr.instance().BackgroundSpt();
            frameTop.rect = frameTop.spt.GetTileRect("frame_metal_top");
            frameTop.name = "frame_metal_top";
        }


		lblMask.tile.spt = TextureMgr.instance().BackgroundSpt();
		lblMask.useTile = true;
		lblMask.tile.SetSpriteEdge(4);
		lblMask.tile.name = "ui_bg_wood";
		
        // This matches the text the city setting writes a few steps later, so the description is
        // set even before a setting object runs.
        des.txt = fortress.Data.getArString("buildingDesc.b22");

        thumb.useTile = true;
        thumb.tile.spt = TextureMgr.instance().BuildingSpt();
        thumb.tile.name = TextureConfig.instance().LoadTileNameFromSetting("bi_22", TextureType.BUILDING, GameMain.instance().getCurCityOrder());

        bufferArray_city = new UnityScript.Lang.Array();
        bufferList_city.Init(buferItem);
        bufferArray_troop = new UnityScript.Lang.Array();
        bufferList_troop.Init(buferItem);

        toolBar.Init();
        toolBar.setColorChangedValue(new Color(0.078431375f, 0.078431375f, 0.0f, 0), 5, 2, new Color(0.60784316f, 0.43137255f, 0.23529412f, 1));
        toolBar.toolbarStrings = new string[2] { fortress.Data.getArString("CityGuardian.CityBuff"), fortress.Data.getArString("CityGuardian.TroopsBuff") };
        toolBar.indexChangedFunc = indexChangeFunction;

        // Replacing the delegate means each successful data load refills both lists. OnPop sets it
        // back to null.
        GodBuffData.getInstance().onSucceed = new DelegateCallable(this.onUpdateData);

        contentSetting = new ContentSetting_CityBuff();
        contentSetting.SetOwner(this);
        contentSetting.Init();


        btnHelp.OnClick = delegate(object param)
        {
            InGameHelpSetting set = new InGameHelpSetting();
            set.type = "building";
            set.key = "22";
            set.name = fortress.Data.getArString("buildingName.b22");
            MenuMgr.instance.PushMenu("InGameHelp", set, "trans_horiz");
        };
    }

    /// <summary>
    /// The index argument is not read; the tab is taken from toolBar.selectedIndex. A new setting
    /// object is built on each switch, with its owner set before Init.
    /// </summary>
    void indexChangeFunction(int index)
    {
        if (CheckIsCityBuffs())
            contentSetting = new ContentSetting_CityBuff();
        else
            contentSetting = new ContentSetting_TroopBuff();
        contentSetting.SetOwner(this);
        contentSetting.Init();
    }

    public override void Update()
    {
        menuHead.Update();

        if (CheckIsCityBuffs())
            bufferList_city.Update();
        else
            bufferList_troop.Update();

    }

    public override void OnPush(object param)
    {
        base.OnPush(param);
        menuHead.setTitle(fortress.Data.getArString("buildingName.b22"));
        onUpdateData();
    }

    public virtual void onClick()
    {
    }

    public virtual bool isRunningAnimation()
    {
        return false;
    }

    public virtual void onUpdateData()
    {
        Debug.Log(string.Format("onUpdateData,toolBar.selectedIndex = " + toolBar.selectedIndex));
        int cityId = GameMain.instance().getCurCityId();

        // The full buff list is fetched once and then filtered twice, once per category.
        UnityScript.Lang.Array allBuffs = GodBuffData.getInstance().getBufferList(cityId);
        bufferArray_city = GetBuffListByCategory(allBuffs, GodBuffData.BUFF_CATEGORY_CITY);
        bufferList_city.SetData(bufferArray_city);


        bufferArray_troop = GetBuffListByCategory(allBuffs, GodBuffData.BUFF_CATEGORY_TROOP);

        // Each troop buff type gets a rank: rider types 1–4, archer types 5–8, footman types 9–12.
        // The comparator subtracts ranks. For example, ARCHER (5) against RIDER (1) gives 4, so
        // the rider buff sorts first.
        Hashtable sortTable = new Hashtable();
        sortTable.Add(GodBuffType.RIDER, 1);
        sortTable.Add(GodBuffType.RIDER_LIFE, 2);
        sortTable.Add(GodBuffType.RIDER_DEATTACK, 3);
        sortTable.Add(GodBuffType.RIDER_DELIFE, 4);
        sortTable.Add(GodBuffType.ARCHER, 5);
        sortTable.Add(GodBuffType.ARCHER_LIFE, 6);
        sortTable.Add(GodBuffType.ARCHER_DEATTACK, 7);
        sortTable.Add(GodBuffType.ARCHER_DELIFE, 8);
        sortTable.Add(GodBuffType.FOOTMAN, 9);
        sortTable.Add(GodBuffType.FOOTMAN_LIFE, 10);
        sortTable.Add(GodBuffType.FOOTMAN_DEATTACK, 11);
        sortTable.Add(GodBuffType.FOOTMAN_DELIFE, 12);
        bufferArray_troop.sort(delegate(CityBufferStr a, CityBufferStr b) { return fortress.Global.INT32(sortTable[a.bufferType]) - fortress.Global.INT32(sortTable[b.bufferType]); });

        // The city list keeps the order it has after filtering; only the troop list is reordered.
        bufferList_troop.SetData(bufferArray_troop);
    }

    /// <summary>
    /// Builds a new array of the buffs whose type maps to specificCategory, in their original
    /// order. Empty input gives an empty array.
    /// </summary>
    UnityScript.Lang.Array GetBuffListByCategory(UnityScript.Lang.Array allBuffDatas, int specificCategory)
    {
        UnityScript.Lang.Array retArr = new UnityScript.Lang.Array();

        for (int i = 0; i < allBuffDatas.length; i++)
        {
            CityBufferStr bufferStr = (CityBufferStr)allBuffDatas[i];
            int curCategory = GodBuffData.getInstance().GetCategoryByType(bufferStr.bufferType);
            if (curCategory == specificCategory)
            {
                retArr.push(bufferStr);
            }
        }
        return retArr;
    }

    public override void DrawBackground()
    {
        // bgStartY is set before DrawMiddleBg so the wood background starts below the header area
        // at y 90.
        bgStartY = 90;
        DrawMiddleBg();
    }

    public override void OnPop()
    {
        base.OnPop();
        // Clearing the callback stops later data loads from refilling this menu's lists after it
        // has been popped.
        GodBuffData.getInstance().onSucceed = null;
    }

    public override void OnPopOver()
    {
        bufferList_city.Clear();
        bufferList_troop.Clear();
        UIObject.TryDestroy(this.menuHead);
        menuHead = null;
        // Runs only after the menu has fully closed, so the statue building's state is refreshed
        // once the lists and header are gone.
        fortress.Map.GuardianStatueLogic.Instance.UpdateBuildingState();
    }

    bool CheckIsCityBuffs()
    {
        // The toolbar index is compared directly with the category constants, so the tab order in
        // toolbarStrings must match those constant values.
        return (toolBar.selectedIndex == GodBuffData.BUFF_CATEGORY_CITY);
    }

    bool CheckIsTroopBuffs()
    {
        return (toolBar.selectedIndex == GodBuffData.BUFF_CATEGORY_TROOP);
    }
}
