/*
 * Builds a two-level menu for putting a new building into a slot: a scrolling list of buildable
 * entries, and a detail sub-container for the chosen entry, both stacked on a NavigatorController.
 * UpdateData loads the list for the current city and slot and points each entry's callback at
 * gotoStandardBuilding. That method stores the chosen info, pushes the detail view and lays it
 * out. UpdateSubContainerView then picks which build buttons, price, error and time labels to show
 * from requirement status, queue occupancy and player level. It calls calculateGems to fill the
 * price and sumdiscount, and btnHandler sends the build request for selectBuildingInfo and closes
 * the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

[System.Serializable]
public class CreatBuilding : Menu
{
    /// <summary>
    /// Working header cloned from clone_menuHead in Init; OnPopOver destroys it and sets it to
    /// null, so Init must run again before the menu is reused.
    /// </summary>
    public MenuHead menuHead; // menu左右button
    public MenuHead clone_menuHead; // menu左右button
    public ScrollList buildingList; // 可部署部队、建造物
    public CreatBuildingItem ins_buildingItem; // List 显示列的对象
    public SubContainer con2; // 二级菜单：建筑项详情
    public Label st2_l_bg1;
    public Label st2_l_bg2;
    public Label st2_l_img;
    public Label st2_l_description;
    public Label st2_l_level;
    public Label st2_l_level_des;
    public Label st2_l_time;
	public Label st2_l_price;
    public Button st2_btn_buildnow;
    public Button st2_btn_build;
    public Button st2_btn_build_fte;
    public RequireContent st2_requirecon;
    public Label st2_l_error;
	public Label sc_l_instanttip;
	
	protected UIObject curView;//当前显示view
	protected TransHorMove trans = new TransHorMove();
	protected int _viewIndex = 0;//当前显示page
    protected int curState = 0; // 要创建的建筑队还是建筑
	public Texture2D bgTexture;
	
	/// <summary>
	/// Parsed from the push parameter in UpdateData and copied onto every list entry, so build
	/// requests target this slot; UpdateSubContainer reuses it when reloading.
	/// </summary>
	protected int slotId; // 从哪个建筑创建来的
	/// <summary>
	/// Replaced on each UpdateData or UpdateSubContainer call; gotoCreatBuilding searches it by
	/// type id.
	/// </summary>
	protected UnityScript.Lang.Array bd_list;
	protected NavigatorController nc;
    /// <summary>
    /// Set only when the queue is busy and the player can buy past it; while true, DrawItem
    /// rewrites the time label every frame with the busy queue element's remaining time.
    /// </summary>
    private bool isStatus_time = false;
    /// <summary>
    /// X1 is the default x for the build button and time label; X2 is applied by the branches that
    /// grey out the build button and hide the instant button.
    /// </summary>
    public int BTN_BUILD_X1 = 140;
    public int BTN_BUILD_X2 = 420;
	public bool Test_Lv10 = false;
    /// <summary>
    /// Building shown in the detail view; it is kept when gotoStandardBuilding gets null, so
    /// handleComplete and UpdateSubContainer can redisplay it.
    /// </summary>
    private Building.BuildingInfo buildingInfo;
    public Label crossIcon;//打折线icon
    /// <summary>
    /// Gem price worked out by calculateGems and passed to instantBuild as the amount to pay.
    /// </summary>
    private int sumdiscount;
    /// <summary>
    /// Copy of buildingInfo taken before each push of the detail view; btnHandler and updateTitle
    /// read it.
    /// </summary>
    private Building.BuildingInfo selectBuildingInfo;

    public override void Awake()
    {
        base.Awake();
        Init();
    }

    public override void Init()
    {
		nc = new NavigatorController();
		nc.Init();
        menuHead = (MenuHead)Instantiate(clone_menuHead);
        menuHead.Init();
        buildingList.Init(ins_buildingItem);
        curView = buildingList;

        #region st2
        con2.addChild(st2_l_bg1);
        con2.addChild(st2_l_bg2);
        con2.addChild(st2_l_img);
        con2.addChild(st2_l_description);
        con2.addChild(st2_l_level);
        con2.addChild(st2_l_level_des);
        con2.addChild(st2_l_error);
       
        con2.addChild(st2_l_time);
        con2.addChild(st2_btn_build);
        con2.addChild(st2_btn_build_fte);
        con2.addChild(st2_btn_buildnow);
        
        con2.addChild(st2_requirecon);
        con2.addChild(st2_l_price);
		con2.addChild(sc_l_instanttip);
        con2.addChild(crossIcon);

        con2.uiName = "CON2";
        
        // Build and instant-build share btnHandler and are told apart by clickParam;
        // UpdateSubContainerView may later switch the instant button's param to "buybuild".
        st2_btn_build.OnClick = btnHandler;
        st2_btn_build.clickParam = "build";
        st2_requirecon.Init();

        st2_btn_buildnow.OnClick = btnHandler;
        st2_btn_buildnow.clickParam = "buildnow";


        st2_btn_build.txt = Data.getArString("ModalBuild.ManualBuild");
        st2_btn_buildnow.txt = Data.getArString("ModalBuild.InstantBuild");

        #endregion

        string title = Data.getArString("ModalTitle.Create_Building");
        // Every push refreshes the header title, so the title follows whichever view is now on
        // top; pushing buildingList here makes the list the root.
        nc.pushedFunc = controller => updateTitle();
        nc.push(buildingList);
        st2_l_img.useTile = true;

        sc_l_instanttip.mystyle.normal.textColor = Global.ARGB(255, 238, 202, 133);
    }

    public override void DrawItem()
    {
        // Keeps the busy-queue countdown live, because UpdateSubContainerView writes it only once.
        if (isStatus_time && buildingInfo != null)
        {
            if (buildingInfo.otherQueueStatus != null)
            {
                long otherQueueTime = (buildingInfo.otherQueueStatus as BuildingQueueMgr.QueueElement).timeRemaining;
                st2_l_time.txt = Data.getArString("ModalBuild.AvailableTime") + Global.timeFormatStrPlus(otherQueueTime);
            }
        }
        nc.DrawItems();
    }

    public override void Start()
    {
        base.Start();
        menuHead.SetVisible(true);
    }

    public override void FixedUpdate()
    {
        nc.u_FixedUpdate();
    }

    public override void Update()
    {
        menuHead.Update();
        nc.u_Update();
        // List updates are switched off while a new-player guide runs and switched back on
        // afterwards; the flag is written only when it changes.
        if(ServiceLocator.GetNewFteMgr().IsDoingFte)
        {
            if(buildingList.updateable == true)
            {
                buildingList.updateable = false;
            }
        }
        else
        {
            if (buildingList.updateable == false)
            {
                buildingList.updateable = true;
            }
        }
    }

    protected virtual int viewIndex
    {
        get
        {
            return _viewIndex;
        }
        set
        {

        }
    }

    public override void OnPush(object param)
    {
        base.OnPush(param);
        // Each push starts from the list with both views at x 0, whatever state the menu was left
        // in.
        nc.pop2Root();  // 点中第一个按钮一级目录
        buildingList.rect.x = 0;
        con2.rect.x = 0;
        viewIndex = 0;
        st2_requirecon.rect.y = 320;
        updateTitle();
        menuHead.updateGold();
        // Level 4 is the same threshold UpdateSubContainerView uses for canBuyQueue.
        st2_btn_buildnow.SetVisible(Player.getInstance().playerVO.level >= 4);
        this.UpdateData(param);
    }

    public override void handleNotification(string type, object body)
    {
        switch (type)
        {
            case "building_progress_complete":
                handleComplete(body as BuildingQueueMgr.QueueElement);
                break;
        }
    }

    /// <summary>
    /// When a building finishes while the detail view is on top, gotoStandardBuilding(null) lays
    /// out the stored building again, so the busy-queue state is re-evaluated.
    /// </summary>
    protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem)
    {
        if (!ReferenceEquals(null, buildingInfo) && !ReferenceEquals(null, qItem))
        {
            if (nc.topUI.uiName == con2.uiName)
            {
                gotoStandardBuilding(null);
            }
        }
    }

    /// <summary>
    /// 建筑引导到建筑界面
    /// </summary>
    /// <param name="typeId"></param>
    public virtual void gotoCreatBuilding(int typeId)
    {
        // Linear search by type id; nothing happens if no entry matches, and bd_list must already
        // be filled by UpdateData or the foreach throws on null.
        Building.BuildingInfo info = null;
        foreach (Building.BuildingInfo item in bd_list)
        {
            info = item;
            if (info.typeId == typeId)
            {
                this.gotoStandardBuilding(info);
                break;
            }
        }
    }

    public virtual void UpdateData(object param)
    {
		// The push parameter is the slot id the menu was opened from.
		slotId = Global.INT32(param);
        int cityId = GameMain.instance().getCurCityId();
        bd_list = Building.instance().getCreatBuildingList(cityId, slotId);
        Building.BuildingInfo info = null;
        for (int i = 0; i < bd_list.length; ++i)
        {
            info = bd_list[i] as Building.BuildingInfo;
            // Clicking a row calls gotoStandardBuilding with that row's info.
            info.callBack = new DelegateCallable(gotoStandardBuilding);
            info.slotId = slotId;
        }

        this.buildingList.ResetPos();
        buildingList.SetData(bd_list);
        
    }

    public override void DrawBackground()
    {
        menuHead.Draw();
        bgStartY = 90;
        this.DrawMiddleBg();
        
        if (frameTop != null)
        {
            frameTop.rect = new Rect(0, 86, frameTop.rect.width, frameTop.rect.height);
            frameTop.Draw(true);
        }
    }
    
    /// <summary>
    /// Reloads the list, then refreshes the detail view from the fresh entry with the same type id;
    /// buildingInfo must be set, and if no entry matches, the detail view keeps its old content.
    /// </summary>
    public virtual void UpdateSubContainer()
    {
        int cityId = GameMain.instance().getCurCityId();
        bd_list = Building.instance().getCreatBuildingList(cityId, this.slotId);
        Building.BuildingInfo info = null;
        for (int i = 0; i < bd_list.length; ++i)
        {
            info = bd_list[i] as Building.BuildingInfo;
            info.callBack = new DelegateCallable(gotoStandardBuilding);
            info.slotId = this.slotId;
        }
        // 重建LIST的数据
        this.buildingList.SetData(bd_list);
        foreach (Building.BuildingInfo item in bd_list)
        {
            if (item.typeId == this.buildingInfo.typeId)
            {
                this.buildingInfo = item;
                this.selectBuildingInfo = buildingInfo;
                this.UpdateSubContainerView();
                break;
            }
        }
    }

    private void UpdateSubContainerView()
    {
        #region st2 创建
        st2_l_img.tile.spt = TextureMgr.instance().BuildingSpt();
        st2_l_img.tile.name = TextureConfig.instance().LoadTileNameFromSetting(buildingInfo.buildingTexturePath, TextureType.BUILDING, GameMain.instance().getCurCityOrder());
        st2_l_description.txt = buildingInfo.description;
        // Always level 1, since this menu only places new buildings.
        st2_l_level.txt = Data.getArString("Common.Lv") + " 1";
        st2_l_level_des.txt = buildingInfo.curLevel_description;
        st2_l_time.txt = Data.getArString("ModalBuild.BuildTime") + Global.timeFormatStr(buildingInfo.buildtime);
        st2_requirecon.SetVisible(true);
        st2_requirecon.showRequire(this.buildingInfo.requirements);
		sc_l_instanttip.SetVisible(false);
        st2_l_time.SetVisible(true);


        // The queue counts as busy as soon as the city has any element in the building queue.
        bool MaxTrainingQueue = false;
        bool canBuyQueue = false;
        canBuyQueue = Player.getInstance().playerVO.level >= 4;
        int myCityId = GameMain.instance().getCurCityId();
        MaxTrainingQueue = BuildingQueueMgr.instance().first(myCityId) != null;

        st2_btn_build.rect.x = BTN_BUILD_X1;
        st2_l_time.rect.x = BTN_BUILD_X1;
        st2_l_time.mystyle.normal.textColor = Global.ARGB("0xFFFFFFFF");
        st2_btn_build.SetVisible(true);
        st2_btn_build.changeToBlue();
        st2_btn_build.OnClick = btnHandler;

        // Cleared here so the live countdown in DrawItem runs only in the busy-queue branch below.
        isStatus_time = false;

        // Starting price is the instant cost at level 1 with no extra resources; the
        // buy-requirements branch recomputes it.
        calculateGems(buildingInfo.typeId, 1, 0);
		st2_btn_buildnow.txt = Data.getArString("ModalBuild.InstantBuild");

        if (st2_requirecon.req_ok)
		{
			// Queue busy: manual build is greyed and disabled. Players at level 4 or above keep
			// the instant button and see the live countdown; others see the one-at-a-time error,
			// and the build button moves to X2.
			if (MaxTrainingQueue)
			{
				st2_l_error.SetVisible(!canBuyQueue);
				st2_l_error.txt = Data.getArString("ModalBuild.BuildOneAtTime");
                st2_l_price.SetVisible(canBuyQueue);
				st2_btn_buildnow.SetVisible(canBuyQueue);
				
				st2_btn_build.changeToGrey();
				st2_btn_build.OnClick = null;

                st2_l_time.mystyle.normal.textColor = Global.ARGB("0xFFFB3C48");
                if (canBuyQueue)
                {
                    isStatus_time = true;
                    if (buildingInfo.otherQueueStatus != null)
                    {
                        long otherQueueTime = (buildingInfo.otherQueueStatus as BuildingQueueMgr.QueueElement).timeRemaining;
                        st2_l_time.txt = Data.getArString("ModalBuild.AvaiableTime") + Global.timeFormatStrPlus(otherQueueTime);
                    }
                }
                else
                {
                    st2_btn_build.rect.x = BTN_BUILD_X2;
                    st2_l_time.rect.x = BTN_BUILD_X2;
                    st2_l_time.txt = Global.timeFormatStrPlus(buildingInfo.buildtime);
                }
			}
			else
			{
				st2_l_error.SetVisible(false);
                st2_btn_buildnow.SetVisible(canBuyQueue);
                st2_l_price.SetVisible(canBuyQueue);
				st2_btn_buildnow.clickParam = "buildnow";
			}
		}
		else
		{
            // Requirements not met but purchasable, and player level at least 4: the instant
            // button becomes "buybuild", priced for curLevel + 1 plus the gem cost of
            // TotalResourceNeed, and the build button is hidden.
            if (st2_requirecon.CanBuy()&&canBuyQueue!=false)
            {
                st2_btn_buildnow.SetVisible(true);
                st2_btn_buildnow.txt = Data.getArString("ModalBuild.InstantUpgrade");
                

                st2_btn_buildnow.clickParam = "buybuild";
                st2_btn_build.SetVisible(false);
                st2_btn_build.OnClick = null;
                st2_l_price.SetVisible(true);
                calculateGems(buildingInfo.typeId, buildingInfo.curLevel + 1, st2_requirecon.TotalResourceNeed());
				sc_l_instanttip.SetVisible(true);
				sc_l_instanttip.txt = Data.getArString("ModalBuild.InstantDesc");
				st2_l_error.SetVisible(false);
				st2_l_time.SetVisible(false);
            }
            else
            {
				st2_l_price.SetVisible(false);
                st2_btn_buildnow.SetVisible(false);
                st2_l_error.SetVisible(true);
                st2_l_time.SetVisible(true);

                st2_btn_build.SetVisible(true);
                st2_btn_build.changeToGrey();
                st2_btn_build.OnClick = null;

                st2_btn_build.rect.x = BTN_BUILD_X2;
                st2_l_time.rect.x = BTN_BUILD_X2;
                st2_l_time.txt = Global.timeFormatStrPlus(buildingInfo.buildtime);
                st2_l_time.mystyle.normal.textColor = Global.ARGB("0xFFFB3C48");  
                st2_l_error.txt = Data.getArString("ModalBuild.ReqNotMet");
            }
		}
        // Applied last, so the price label always ends up matching the instant button, whatever
        // the branches set.
        st2_l_price.SetVisible(st2_btn_buildnow.isVisible());
        // Hides the cross icon whenever the price label is hidden.
        setCrossIconVisible();
        #endregion
    }

    protected virtual void gotoStandardBuilding(Building.BuildingInfo buildingInfo)
    {
        // While the detail view is open, the header's left button works as a back button.
        menuHead.leftHandler = menuLeft;

        if (buildingInfo != null)
        {
            this.buildingInfo = buildingInfo;
        }
        // Must be set before nc.push, because the push runs updateTitle, which reads
        // selectBuildingInfo.buildName.
        this.selectBuildingInfo = this.buildingInfo;
        nc.push(con2);
        this.UpdateSubContainerView();
    }

    protected virtual void btnHandler(System.Object param)
    {
        switch (param)
        {
            case "back":
                nc.pop(con2);
                break;
            case "build":
                // Uses selectBuildingInfo's type, level and slot, all copied in UpdateData or
                // UpdateSubContainer.
                Building.instance().buildAction(selectBuildingInfo.typeId, selectBuildingInfo.curLevel, selectBuildingInfo.slotId);
                close();
                break;
            case "buildnow":
				// Pays sumdiscount and passes close as the completion callback, then also closes
				// at once; the guard in close makes the second call harmless.
				Building.instance().instantBuild(selectBuildingInfo.typeId, selectBuildingInfo.curLevel, selectBuildingInfo.slotId, 0, sumdiscount, new DelegateCallable(close));
                close();
				break;
			case "buybuild":
                Debug.Log("buybuild====="+sumdiscount);
                // Same request as "buildnow"; here sumdiscount also covers the gems for the
                // missing resources.
                Building.instance().instantBuild(selectBuildingInfo.typeId, selectBuildingInfo.curLevel, selectBuildingInfo.slotId, 0, sumdiscount, new DelegateCallable(close));
	            close();
	            break;
        }
    }

    protected virtual void updateTilte(NavigatorController nc)
    {
        updateTitle();
    }

    /// <summary>
    /// 更新标题
    /// </summary>
    protected virtual void updateTitle()
    {
        UIObject topUI = nc.topUI;
        if(topUI == buildingList)
        {
            menuHead.setTitle(Data.getArString("ModalTitle.Create_Building"));
        }
        else if(topUI == con2)
        {
            menuHead.setTitle(this.selectBuildingInfo.buildName);
        }
        // Each title refresh also asks the guide manager to move to the build-house click step.
        ServiceLocator.GetFteMgr().showFTENext(FTEConstant.Step.BUILD_HOUSE_CLICK_BUILD);
    }

    /// <summary>
    /// 返回
    /// </summary>
    protected virtual void menuLeft()
    {
        // Clears the back handler set in gotoStandardBuilding before popping the detail view.
        menuHead.leftHandler = null;
        nc.pop(con2);
        updateTitle();
    }

    public override void OnPop()
    {
        menuLeft();
    }

    public override void close()
    {
        // Pops only while this menu is on top, so repeated close calls do not pop another menu.
        if (MenuMgr.instance.GetCurMenu() == this)
            MenuMgr.instance.PopMenu(string.Empty);
    }

    public override INavigatorController getmyNavigator()
    {
        return nc;
    }

    public override void OnPopOver()
    {
        this.buildingList.Clear();
        this.st2_requirecon.Clear();
        this.nc.clear();
        this.bd_list.Clear();
        TryDestroy(menuHead);
        menuHead = null;
    }
    // 通过建筑类型、等级计算所需升级资源，得出升级宝石价格
    private void calculateGems(int buildingTypeId, int level, long count)
    {
        // The rate comes from shop_params in the seed and may not be a string, so it is converted
        // before parsing; zero or negative falls back to 1.
        HashObject seed = GameMain.instance().getSeed();
        object basePriceObject = Global.getValue(seed["shop_params"]["buy_upgrade_rate_building"]);
        if (!(basePriceObject is string))
        {
            basePriceObject = Convert.ToString(basePriceObject);
        }
        float basePrice = (float)Global.DOUBLE((string)basePriceObject);
        if (basePrice <= 0)
        {
            basePrice = 1;
        }

        int ptprice = 0;
        sumdiscount = 0;
        // 有打折的处理
        if (basePrice > 0 && basePrice < 1)
        {
            ptprice = Building.instance().getInstantBuildGem(buildingTypeId, level) + Utility.instance().CalResourceGems(count);
            sumdiscount = Building.instance().getInstantBuildGemDiscount(buildingTypeId, level) + Utility.instance().CalResourceToGems(count, basePrice);
            if (ptprice > sumdiscount)
            {
                st2_l_price.txt = string.Empty + ptprice + "  " + string.Format("<color=#fbfe0e>{0}</color>", sumdiscount + string.Empty);
                // Measures back from the label's right edge by the rendered text width, then moves
                // past the label image, so the icon starts where the text does.
                crossIcon.rect.x = st2_l_price.rect.x + st2_l_price.rect.width - st2_l_price.GetWidth() + st2_l_price.image.width;
                crossIcon.rect.y = st2_l_price.rect.y;
                crossIcon.SetVisible(true);
            }
            else
            {
                sumdiscount = ptprice;
                st2_l_price.txt = string.Empty + sumdiscount;
                crossIcon.SetVisible(false);
            }
        }
        else
        {
            // At a rate of 1 or more, only the discount-function result is used and no crossed-out
            // price is shown.
            sumdiscount = Building.instance().getInstantBuildGemDiscount(buildingTypeId, level) + Utility.instance().CalResourceToGems(count, basePrice);
            st2_l_price.txt = string.Empty + sumdiscount;
            crossIcon.SetVisible(false);
        }
    }
    private void setCrossIconVisible()
    {
        // This can only hide the icon; calculateGems is what shows it.
        if (crossIcon.isVisible())
        {
            crossIcon.SetVisible(st2_l_price.isVisible());
        }
    }
}
