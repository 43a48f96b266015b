/*
 * Drives the barracks panel for one troop type, with a Train tab and a Dismiss tab sharing one
 * slider, count field and action button. Start calls Init to wire the handlers. OnPush then fills
 * stats, requirement state and texts from the pushed TroopInfo, and resets to the Train tab at the
 * largest trainable count. The slider and text field stay in step through their callbacks, and
 * Update recomputes the training time whenever the slider value changes. ChangeTab swaps the
 * button's action and the slider's range between the trainable maximum and the owned count, and
 * UpdateData refreshes counts before replaying OnPush.
 */
using System;
using UnityEngine;
using Boo.Lang;

//部队编辑
[Serializable]
public class TrainTroop : SubMenu
{
    public StarRating attack;
    public StarRating health;
    public Label load;
    public Label speed;
    public Label owned;
    public Slider slider;
    public InputText trainCnt;
    public Button btnTrain;
    public Label trainTime;
    public Label icon;
    public Label troopName;
    public SimpleLabel description;
    public SimpleLabel propertyBack;
    public SimpleLabel trainAreaBack;
    public SimpleLabel trainAreaBorder;
    public SimpleLabel reconBack;
    public SimpleLabel unitUnlock;
    public RequireContent reqCon;
    public ToolBar tab;
    public Label win;
    public Label lose;
    public Label upkeepTitle;
    public Label upkeep;
    public Label might;
    public StarRating level;
    public Label l_type;
    public Label l_ribbon;

    //数据
    protected global::Barracks.TroopInfo troopInfo;
    /// <summary>
    /// Largest count that can be trained now, from Barracks.trainMax. It is also the cap for typed
    /// counts on the Train tab.
    /// </summary>
    protected int maxTroop;
    //当前刷兵的标签页面
    protected int selectedTab;
    //上一个标签页面
    protected int lastTab;
    //是否满足解锁条件
    bool bValide;
    //训练兵种数量
    long trainNum;
    public override void Start()
    {
        base.Start();
        Init();

    }
    public override void Init()
    {
        string trainStr = fortress.Data.getArString("Common.Train");
        string dismissStr = fortress.Data.getArString("Common.Dismiss");
        tab.toolbarStrings = new string[] { trainStr, dismissStr };
        unitUnlock.txt = fortress.Data.getArString("Common.UnitLocked");
        upkeepTitle.txt = fortress.Data.getArString("Common.UpKeep") + ": ";
        // Places the upkeep value 10 pixels right of its title's measured width, so the title text
        // must be set first.
        upkeep.rect.x = (upkeepTitle.rect.x + upkeepTitle.GetWidth() + 10);
        btnTrain.txt = trainStr;

        btnTrain.OnClick = Train;
        reqCon.Init();
        tab.Init();
        // The input's hidInput flag is cleared only on Android.
        if (RuntimePlatform.Android == Application.platform)
        {
            trainCnt.hidInput = false;
        }
        trainCnt.type = TouchScreenKeyboardType.NumberPad;
        trainCnt.filterInputFunc = handlerFilterInputFunc;
        trainCnt.inputDoneFunc = handlerInputDoneFunc;
        trainCnt.Init();
        slider.valueChangedFunc = new DelegateCallable(handlerSliderValueChanged);
        icon.useTile = true;
        // The lambda ignores the new index, because ChangeTab reads tab.selectedIndex itself.
        tab.indexChangedFunc = index => ChangeTab();

        l_type.useTile = true;
        l_type.drawTileByGraphics = true;
        l_type.tile.spt = TextureMgr.instance().UnitUISpt();

        level.Text = string.Empty;

        l_ribbon.useTile = true;
        l_ribbon.tile.spt = TextureMgr.instance().UnitUISpt();
        l_ribbon.TileName = TextureConfig.instance().LoadTileNameFromSetting("level_system_bg", TextureType.RESEARCH_UI);
        l_ribbon.tile.SetSpriteEdge(1);
        l_ribbon.drawTileByGraphics = true;
    }

    public override void OnPush(System.Object param)
    {

        troopInfo = param as global::Barracks.TroopInfo;
        attack.Text = (fortress.Data.getArString("Common.Attack") + ": ");
        // A zero rate gets a dash after the label, and the star rating then receives that zero.
        if (troopInfo.attackRate == 0)
        {
            attack.Text += "-";
        }
        attack.Rate = troopInfo.attackRate;
        health.Text = (fortress.Data.getArString("Common.Life") + ": ");
        if (troopInfo.lifeRate == 0)
        {
            health.Text += "-";
        }
        health.Rate = troopInfo.lifeRate;
        load.txt = (fortress.Data.getArString("Common.Load") + ": " + troopInfo.load);
        speed.txt = (fortress.Data.getArString("Common.Speed") + ": " + troopInfo.speed);
        might.txt = (fortress.Data.getArString("Common.Might") + ": " + troopInfo.might);
        upkeep.txt = string.Empty + troopInfo.upkeep;

        // Requirements are recomputed on every push and stored back on troopInfo.
        troopInfo.requirements = Utility.instance().checkreq("u", troopInfo.typeId, 1);
        reqCon.showRequire(troopInfo.requirements);
        // bValide starts as whether the requirements are met, and the branches below can only
        // clear it. In city order 99 only category 9 troops are trainable; other cities cannot
        // train category 9; SPECIAL troops are never trainable. Each of these cases shows
        // NotTrainable, while the last branch restores the UnitLocked text.
        bValide = reqCon.req_ok;

        //基坑兵种
        if (troopInfo.category == 9 && GameMain.instance().getCurCityOrder() != 99)
        {
            bValide = false;
            unitUnlock.txt = fortress.Data.getArString("OpenBarracks.NotTrainable");
        }
        else if (troopInfo.category != 9 && GameMain.instance().getCurCityOrder() == 99)
            //非基坑兵在基坑兵营不可训练
        {
            bValide = false;
            unitUnlock.txt = fortress.Data.getArString("OpenBarracks.NotTrainable");
        }
        //常规不可训练兵种
        else if (troopInfo.trainable == global::Constant.TroopTrainType.SPECIAL)
        {
            bValide = false;
            unitUnlock.txt = fortress.Data.getArString("OpenBarracks.NotTrainable");
        }
        else
        {
            unitUnlock.txt = fortress.Data.getArString("Common.UnitLocked");
        }

        troopName.txt = troopInfo.troopName;

        maxTroop = (int)Barracks.instance().trainMax(troopInfo.typeId);
        trainNum = maxTroop;
        trainCnt.txt = string.Empty + maxTroop;
        owned.txt = (fortress.Data.getArString("Common.youOwn") + "\n" + troopInfo.owned);
        slider.Init(maxTroop);
        slider.SetCurValue(maxTroop);

        string keyName = ("ui_" + troopInfo.typeId);
        icon.tile.spt = TextureMgr.instance().UnitSpt();
        icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting(keyName, TextureType.TEXTURE_UNIT);
        if (troopInfo.category == 9)
            l_ribbon.TileName = TextureConfig.instance().LoadTileNameFromSetting("level_system_bg_golden", TextureType.RESEARCH_UI);
        else
            l_ribbon.TileName = TextureConfig.instance().LoadTileNameFromSetting("level_system_bg", TextureType.RESEARCH_UI);

        // Syncs trainNum with the slider, so the first Update does not recompute the time
        // needlessly.
        trainNum = slider.GetCurValue();

        int mNeedTime = Barracks.instance().trainTime(troopInfo.typeId, (int)trainNum);
        trainTime.txt = fortress.Global.timeFormatStr(mNeedTime);

        // Back pops this submenu off BarrackMenu when that menu is found.
        btnBack.OnClick = delegate(object parram)
        {
            global::BarrackMenu barrackmenu = MenuMgr.getInstance().getMenu("BarrackMenu") as global::BarrackMenu;
            if (barrackmenu) barrackmenu.PopSubMenu();
        };
        // Repeats the Train tab setup from ChangeTab, so a push always opens on Train at the
        // largest count.
        tab.SelectTab(0);
        trainTime.SetVisible(true);
        btnTrain.OnClick = Train;
        btnTrain.txt = fortress.Data.getArString("Common.Train");
        slider.Init(maxTroop);
        slider.SetCurValue(maxTroop);
        trainCnt.txt = string.Empty + maxTroop;
        description.txt = troopInfo.description;
        // win is stacked under lose. With lose at y 300 and 40 high, win goes to 345; without lose
        // text, win takes lose's y. win.rect.y changes only when win text exists.
        int y_this = (int)lose.rect.y;
        if (fortress.Data.IsExistString("UnitCharacter.u" + troopInfo.typeId + "_lose"))
        {
            lose.txt = fortress.Data.getArString("UnitCharacter.u" + troopInfo.typeId + "_lose");
            lose.rect.height = lose.GetTxtHeight();
            y_this = (int)(y_this + (lose.rect.height + 5));
        }
        else
        {
            lose.txt = string.Empty;
        }
        if (fortress.Data.IsExistString("UnitCharacter.u" + troopInfo.typeId + "_win"))
        {
            win.txt = fortress.Data.getArString("UnitCharacter.u" + troopInfo.typeId + "_win");
            win.rect.y = y_this;
            win.rect.height = win.GetTxtHeight();
        }
        else
        {
            win.txt = string.Empty;
        }
        //troop level
        level.Rate = troopInfo.level;
        //troop type
        l_type.TileName = TextureConfig.instance().LoadTileNameFromSetting("troop_type" + troopInfo.actType, TextureType.RESEARCH_UI);
        //level_x position		
        level.rect.x = (int)(505 + (70 - (level.starWidth * troopInfo.level)) / 2);
    }

    public override void DrawItem()
    {
        troopName.Draw();
        description.Draw();

        btnBack.Draw();
        trainAreaBack.Draw();
        DrawStats();
        DrawTab();
        DrawTrainArea();
        icon.Draw();

        l_ribbon.Draw();
        l_type.Draw();
        level.Draw();
        // reqCon is drawn on the Train tab or for a locked troop, but never for SPECIAL troops.
        if (tab.selectedIndex == 0 || troopInfo.bLocked)
            //不可训练的兵种，不显示
            if (troopInfo.trainable != Constant.TroopTrainType.SPECIAL)
                reqCon.Draw();
        trainAreaBorder.Draw();
    }

    public virtual void DrawTab()
    {
        // selectedTab receives tab.Draw's return value each frame. Tab changes reach ChangeTab
        // through indexChangedFunc.
        selectedTab = tab.Draw();
    }

    public virtual void ChangeTab()
    {
        // On the Train tab the slider spans up to maxTroop and starts full. On the Dismiss tab it
        // spans the owned count, starts at 0 and hides the training time.
        if (tab.selectedIndex == 0)
        {
            btnTrain.OnClick = Train;
            btnTrain.txt = fortress.Data.getArString("Common.Train");
            slider.Init(maxTroop);
            slider.SetCurValue(maxTroop);
            trainCnt.txt = string.Empty + maxTroop;
            trainTime.SetVisible(true);
        }
        else
        {
            btnTrain.OnClick = DisMiss;
            btnTrain.txt = fortress.Data.getArString("Common.Dismiss");
            slider.Init(troopInfo.owned);
            slider.SetCurValue(0);
            trainCnt.txt = "0";
            trainTime.SetVisible(false);
        }
    }
    public virtual void DrawStats()
    {
        attack.Draw();
        health.Draw();
        load.Draw();
        speed.Draw();
        upkeepTitle.Draw();
        upkeep.Draw();
        might.Draw();
        lose.Draw();
        win.Draw();
    }

    public virtual void DrawTrainArea()
    {
        // Dismissing stays possible for troops that cannot be trained, since tab 1 shows the
        // controls whatever bValide is.
        if (bValide
	        || tab.selectedIndex == 1)
        {
            slider.Draw();
            trainCnt.Draw();
            btnTrain.Draw();
            if (tab.selectedIndex == 0)
                trainTime.Draw();
            owned.Draw();
        }
        else
        {
            unitUnlock.Draw();
        }
    }

    public override void Update()
    {
        //try to refresh train time while slider is changed 
        if (trainNum != slider.GetCurValue())
        {
            // trainNum holds the last slider value seen, so Barracks.trainTime runs only when that
            // value changes.
            trainNum = slider.GetCurValue();
            int mNeedTime = Barracks.instance().trainTime(troopInfo.typeId, (int)trainNum);
            trainTime.txt = fortress.Global.timeFormatStr(mNeedTime);
        }
        reqCon.ForceUpdate(true);
    }

    public override void DrawBackground()
    {
        propertyBack.Draw();

    }

	#region delegate handler
    public virtual void Train(System.Object param)
    {
        // A slider value of zero or less does nothing, and the count is cast to int for the
        // request.
        if (slider.GetCurValue() <= 0)
            return;
        // After the train request, the callback tells MenuMgr to refresh training state, through
        // the ICallable adapter below.
        ICallable callBack = new TrainCallback(() =>
        {
            MenuMgr.instance.OnTrain();
            MenuMgr.instance.UpdateTrainProgress();
        });
        Barracks.instance().trainUnit(troopInfo.typeId, (int)slider.GetCurValue(), 0, callBack);
    }

    public virtual void DisMiss(System.Object param)
    {
        if (slider.GetCurValue() <= 0)
            return;
        Barracks.instance().dismissDo(troopInfo.typeId, (int)slider.GetCurValue());
    }

	#endregion
    public override void UpdateData()
    {
        if (troopInfo == null)
            return;
        if (tab.selectedIndex == 0)
        {
            // On the Train tab the maximum is recomputed, but the count the player chose in
            // trainNum is kept.
            maxTroop = (int)Barracks.instance().trainMax(troopInfo.typeId);
            btnTrain.OnClick = Train;
            slider.Init(maxTroop);
            slider.SetCurValue(trainNum);
            trainCnt.txt = string.Empty + trainNum;
        }
        else
        {
            btnTrain.OnClick = DisMiss;
            slider.Init(troopInfo.owned);
            slider.SetCurValue(0);
            trainCnt.txt = "0";
            owned.txt = (fortress.Data.getArString("Common.youOwn") + "\n" + troopInfo.owned);
        }

        // OnPush runs last with the same troopInfo. It rebuilds requirement state and labels,
        // selects tab 0 and sets the slider to maxTroop.
        OnPush(troopInfo);
    }

    protected virtual void handlerSliderValueChanged(long val)
    {
        trainCnt.txt = string.Empty + val;
    }

    protected virtual string handlerFilterInputFunc(string oldStr, string newStr)
    {
        // The input cap is maxTroop on Train and the owned count, cast to int, on Dismiss.
        int maxTrainCnt = maxTroop;
        if (tab.selectedIndex != 0)
        {
            maxTrainCnt = (int)troopInfo.owned;
        }

        string filter = fortress.Global.FilterStringToNumberStr(newStr);
        int cnt = 0;
        if (filter != string.Empty)
        {
            cnt = fortress.Global.INT32(filter);
        }
        // Clamps the value to the range 0 to cap and moves the slider there: with cap 100, a value
        // parsing to 125 becomes 100. A result of 0 is returned as empty text, so the field stays
        // blank while typing.
        cnt = (cnt > 0) ? cnt : 0;
        cnt = (cnt < maxTrainCnt) ? cnt : maxTrainCnt;
        slider.SetCurValue(cnt);
        return (cnt != 0) ? (string.Empty + cnt) : string.Empty;
    }

    public virtual string handlerInputDoneFunc(string input)
    {
        string ret;
        // When editing ends with no digits, the slider and the field both go to 0.
        if (fortress.Global.FilterStringToNumberStr(input) == string.Empty)
        {
            slider.SetCurValue(0);
            trainCnt.txt = "0";
            ret = "0";
        }
        else
        {
            ret = input;
        }
        return ret;
    }

    public override void Clear()
    {
        reqCon.Clear();
    }

    /// <summary>
    /// Adapts an Action to the ICallable that Barracks.trainUnit takes. Call ignores its arguments
    /// and returns null.
    /// </summary>
    private class TrainCallback : ICallable
    {
        private readonly Action action;

        public TrainCallback(Action action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action();
            return null;
        }
    }
}
