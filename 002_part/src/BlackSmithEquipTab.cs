/*
 * Drives a blacksmith tab that shows the player's gear in five scroll lists, one per equipment
 * kind picked on a toolbar, and lets the player inspect, lock and sell pieces. Init wires up the
 * toolbar, lists, tip and buttons. OnMenuTabChanged then shows either the lists or a locked
 * prompt, and a tab change rebuilds a list from the gear manager only when that list's rebuild
 * flag is set. List items report back through handleItemAction, which opens the gear tip and
 * disables this tab until the tip closes. Selling is a mode held in the static UnderSellState:
 * items are flagged with IsSelectToBuy, the sell button asks for confirmation, sends one batch
 * request and, on success, removes the sold arms from the lists, the weaponry and GearData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using ArmConst = Constant.ArmType;

[Serializable]
public class BlackSmithEquipTab : UIObject, IEventHandler
{
    public KnightInfoEquipItem prefabEquipItem;
    public Label lockedPrompt;
    public Label toastText;
    public Label lblMaskScrollist;

    public Label bottomBg;
    public Button storageCnt;
    public Button storageCntAddBtn;
    public Label cntAddBg;

    public ToolBar equipKindsToolbar;
    public ScrollList[] equipScrollLists;
    /// <summary>
    /// Fetched from MenuMgr in Init; setSellConfirmDialogLayout sizes it before each sell
    /// confirmation.
    /// </summary>
    ConfirmDialog confirmDialog = null;

    /// <summary>
    /// Tip view that gearTip wraps. Its CloseFinish callback clears the current selection once the
    /// close animation ends.
    /// </summary>
    public GearInformationTip tip;
    GearArmTip gearTip = null;
    /// <summary>
    /// Item whose icon is highlighted while its tip is open. It is darkened and reset in
    /// ClearSelectEquipItem.
    /// </summary>
    KnightInfoEquipItem selectItem = null;

    /// <summary>
    /// Localization keys for the five tabs. Their order fixes the list index per kind: 0 weapon, 1
    /// shield, 2 helmet, 3 armor, 4 pants. GetArmTypeByTabIndex, GetListDataByType and
    /// UpdateListByCategoty all rely on this order.
    /// </summary>
    readonly string[] ToolbarStrings = new string[] {
                "Gear.BlacksmithWeaponTab", "Gear.BlacksmithShieldTab",
                "Gear.BlacksmithHelmetTab",
                "Gear.BlacksmithArmorTab", "Gear.BlacksmithPantsTab" };

    /// <summary>
    /// One flag per scroll list. A set flag makes UpdateScrollList reload that list from the
    /// weaponry the next time its tab is shown.
    /// </summary>
    bool[] needRebuildEquips;
    /// <summary>
    /// Static, so every instance of this tab shares one sell mode. It is not serialized, so it
    /// starts false, and Init resets it to false as well.
    /// </summary>
    [NonSerialized]
    public static bool UnderSellState = false;

    public BlackSmithEquipItem prefabNewEquipItem;
    public Button btnSell, btnCancel;

    /// <summary>
    /// Counter used by ShowToastText to decide when the last animation callback may hide the toast.
    /// </summary>
    float toastTiming = 0f;

    /// <summary>
    /// Order matters: the prefabs are initialized before InitScrollLists hands prefabNewEquipItem
    /// to each list, and InitTip must create gearTip before Draw or Update run. Both sell and
    /// cancel start with ChangeSellState as their click handler, so either button toggles the sell
    /// mode.
    /// </summary>
    public override void Init()
    {
        base.Init();
        prefabEquipItem.Init();
        prefabNewEquipItem.Init();
        InitTabControl();
        InitScrollLists();
        InitTip();
        RegisterGUIEvents();
        LocalizeWords();
        InitVariables();

        // The blacksmith tip shows one arm on its own, with no comparison against equipped gear.
        tip.CompareRequire = false;

        toastText.SetVisible(false);
        UnderSellState = false;
        btnSell.changeToBlue();
        btnSell.OnClick = ChangeSellState;
        btnCancel.OnClick = ChangeSellState;
        btnCancel.SetVisible(false);

        confirmDialog = MenuMgr.getInstance().getConfirmDialog();

        bottomBg.useTile = true;
        bottomBg.tile.spt = TextureMgr.instance().BackgroundSpt();
        bottomBg.tile.name = "tool bar_bottom";

        btnCancel.txt = Data.getArString("Common.Cancel");
        btnSell.txt = Data.getArString("Common.Sell");

        // The add button's background is drawn as a tile taken from the icon sprite sheet.
        cntAddBg.useTile = true;
        cntAddBg.drawTileByGraphics = true;
        cntAddBg.Sprite = TextureMgr.instance().ElseIconSpt();
        cntAddBg.TileName = "Multi_city_icon_Green";
    }

    /// <summary>
    /// Fills the toolbar with localized labels for the five keys and selects the first tab. Later,
    /// GetArmTypeByTabIndex maps a tab back to its kind by comparing these labels.
    /// </summary>
    void InitTabControl()
    {
        equipKindsToolbar.Init();
        equipKindsToolbar.indexChangedFunc = OnEquipKindsTabChanged;
        var toolbarStrings = new string[5];

        for (int i = 0; i < 5; i++)
        {
            toolbarStrings[i] = Data.getArString(ToolbarStrings[i]);
        }

        equipKindsToolbar.toolbarStrings = toolbarStrings;
        equipKindsToolbar.selectedIndex = 0;
    }

    /// <summary>
    /// Clears every arm's sell selection left from earlier use. Each list then gets the new item
    /// prefab, is emptied, sends its item events to this object's handleItemAction, and is flagged
    /// for rebuild, so lists load lazily on first view.
    /// </summary>
    void InitScrollLists()
    {

        Weaponry weaponry = GearManager.Instance().GearWeaponry;
        List<Arm> arms = weaponry.GetArms();
        foreach (Arm arm in arms)
        {
            arm.IsSelectToBuy = false;
        }
        needRebuildEquips = new bool[equipScrollLists.Length];

        for (int i = 0; i < equipScrollLists.Length; i++)
        {
            equipScrollLists[i].Init(prefabNewEquipItem);
            equipScrollLists[i].Clear();
            equipScrollLists[i].itemDelegate = this;
            needRebuildEquips[i] = true;
        }
    }

    /// <summary>
    /// CloseFinish is routed to ClearSelectEquipItem, so the item highlight and the tab's disabled
    /// state are undone once the tip finishes closing.
    /// </summary>
    void InitTip()
    {
        gearTip = new GearArmTip();
        tip.CloseFinish = new DelegateCallable(ClearSelectEquipItem);
        gearTip.tip = tip;
        gearTip.Init();
    }

    /// <summary>
    /// The storage label and its add button share one handler. It requests the gear box info and,
    /// only when the reply's "ok" is true, opens GearPackAddMenu with the reply's data.
    /// </summary>
    void RegisterGUIEvents()
    {
        storageCnt.OnClick = () =>
        {
            Boo.Lang.ICallable Callback = new DelegateCallable(delegate (HashObject result)
            {
                if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
                {
                    HashObject datas = result["data"];
                    MenuMgr.instance.PushMenu("GearPackAddMenu", datas, "trans_pop");
                }
            });
            UnityNet.reqWWW("gearBox.php", new Boo.Lang.Hash { { "_ac", "info" } }, Callback, null);
        };
        storageCntAddBtn.OnClick = storageCnt.OnClick;
    }

    void LocalizeWords()
    {
        lockedPrompt.txt = Data.getArString("Locked");
    }

    void InitVariables()
    {
        selectItem = null;
    }

    /// <summary>
    /// While a tip is open the tab is disabled. For every event except Repaint, only the tip is
    /// drawn, so the lists and buttons get no input events but still repaint underneath. The sell
    /// and cancel buttons are drawn inside this tab's rect group, so their rects are relative to
    /// it.
    /// </summary>
    public override int Draw()
    {
        if (!visible) return 0;
        if (disabled && Event.current.type != EventType.Repaint)
        {
            DrawTip();
            return 0;
        }

        for (int i = 0; i < equipScrollLists.Length; i++)
        {
            equipScrollLists[i].Draw();
        }
        lblMaskScrollist.Draw();
        equipKindsToolbar.Draw();
        lockedPrompt.Draw();
        bottomBg.Draw();
        storageCnt.Draw();
        cntAddBg.Draw();
        storageCntAddBtn.Draw();
        toastText.Draw();

        GUI.BeginGroup(rect);
        btnSell.Draw();
        btnCancel.Draw();
        GUI.EndGroup();

        DrawTip();
        return 0;
    }

    /// <summary>
    /// Turns menu tab clicks back on whenever the tip is hidden. SelectEquipItem turns them off
    /// while a tip is shown.
    /// </summary>
    void DrawTip()
    {
        var curMenu = MenuMgr.getInstance().GetCurMenu() as BlackSmithMenu;
        if (curMenu != null && !gearTip.tip.visible) curMenu.SetEnableTabClick(true);
        if (null != gearTip) gearTip.Draw();
    }

    /// <summary>
    /// Only visible lists are updated, and only while the tab is enabled. The tip keeps updating
    /// while the tab is disabled, so its open and close animations can finish.
    /// </summary>
    public override void Update()
    {
        if (!disabled)
        {
            equipKindsToolbar.Update();
            for (int i = 0; i < equipScrollLists.Length; i++)
            {
                if (equipScrollLists[i].isVisible())
                {
                    equipScrollLists[i].Update();
                }
            }
        }
        gearTip.Update();
    }

    /// <summary>
    /// Ends any tip still showing and empties all lists when the tab is cleared.
    /// </summary>
    public override void OnClear()
    {
        if (null != gearTip) gearTip.OnPopOver();
        for (int i = 0; i < equipScrollLists.Length; i++)
        {
            equipScrollLists[i].Clear();
        }
    }

    /// <summary>
    /// Runs when the sell button is clicked in sell mode. It scans every arm in the weaponry, not
    /// only the visible list, for unlocked arms flagged for sale. If any of them has jewelry, an
    /// error dialog is shown and nothing is sold.
    /// </summary>
    void OnClickSellBtn()
    {
        setSellConfirmDialogLayout();

        Arm arm = null;
        int rare = 0;
        int price = 0;
        // Highest uncapped Rare among the selected arms. It decides whether the typed confirmation
        // code is required.
        int _sellprice = 0;

        List<Arm> arms = GearManager.Instance().GearWeaponry.GetArms();
        for (int i = 0; i < arms.Count; i++)
        {
            arm = arms[i];
            if (!arm.Locked && arm.IsSelectToBuy)
            {
                if (GearManager.Instance().GearWeaponry.CheckArmJewl(arm.PlayerID))
                {
                    GearSysHelpUtils.PopupDefaultDialog("", Data.getArString("jewelry.cannotsell"), false, true);
                    return;
                }
                else
                {
                    rare = arm.Rare;
                    if (_sellprice < rare) _sellprice = arm.Rare;
                    // Each arm adds 100 × (1 + 2 + … + r), with r its rarity capped at 10.
                    // Example: rarity 3 gives 100 + 200 + 300 = 600, and any rarity of 10 or more
                    // gives 5500.
                    rare = Math.Min(rare, 10);
                    for (int j = 1; j <= rare; j++)
                    {
                        for (int k = 1; k <= j; k++)
                        {
                            price += 100;
                        }

                    }
                }
            }
        }
        // Shows the total price. The sale itself happens only in the confirm callback below.
        ConfirmDialog confirmBox = MenuMgr.getInstance().getConfirmDialog();
        confirmBox.setLayout(600, 320);
        confirmBox.setContentRect(100, 110, 400, 100);
        MenuMgr.getInstance().PushConfirmDialog(Data.getArString("Gear.saleconfirm", new int[] { price }), string.Empty, new CallableAction(delegate()
        {
            var msgX = 82.8f; var msgY = 158.1f;
            // Unity's integer Random.Range excludes the upper bound, so the code is a four-digit
            // number from 1000 to 9998.
            int confirmCode = UnityEngine.Random.Range(1000, 9999);
            string text = string.Empty;
            bool startFlag = true;
            // If the selection holds an arm at or above the rarity notice level, the player must
            // type the code shown. Otherwise the sale request goes out at once.
            if (_sellprice >= GearManager.RareNotice)
            {
                MenuMgr.instance.PopMenu(string.Empty);
                EventDoneDialog dialog = MenuMgr.instance.getEventDoneDialog();
                Hashtable _table = null;
                dialog.DisableLabels();
                dialog.extraLabe.txt = Data.getArString("Gear.saleconfirm2", new int[] { confirmCode });
                // OK handler of the input dialog. The selected IDs are collected only when the
                // typed text exactly matches the code. A mismatch pushes a retry error and sends
                // nothing.
                Action<object> Callback = delegate (object result)
                {
                    string inputValue = dialog.inputTextLabel.txt;
                    if (inputValue == confirmCode.ToString())
                    {
                        // Builds a comma-separated ID list, for example "12,40,77". startFlag
                        // keeps a comma from appearing before the first ID.
                        for (int i = 0; i < arms.Count; i++)
                        {
                            arm = arms[i];

                            if (!arm.Locked && arm.IsSelectToBuy)
                            {
                                if (startFlag)
                                {
                                    text += arm.PlayerID;
                                    startFlag = false;
                                }
                                else
                                {
                                    text += "," + arm.PlayerID;
                                }
                            }
                        }

                        MenuMgr.instance.PopMenu(string.Empty);
                        UnityNet.ReqGearSellEquipBatch(text, GameMain.instance().getCurCityId(), SellEquipmentOk, null);
                    }
                    else
                    {
                        ErrorMgr.instance().PushError(string.Empty, Data.getArString("Gear.InputRetry"));
                    }
                };
                // Settings for the event dialog: the message with the code, a close button, a text
                // input, and the OK handler above.
                _table = new Hashtable { { "Msg", Data.getArString("Gear.saleconfirm2", new int[] { confirmCode }) }, { "isShowCloseButton", true }, { "isShowInputText", true }, { "btnHandler", Callback },{ "btnTxt", Data.getArString("Common.OK_Button") } };

                dialog.setLayout(560, 360);
                dialog.setMsgLayout((int)msgX, (int)msgY, 390, 300);
                dialog.setIconLayout(220, 213, 75, 127);
                dialog.btnConfirm.rect = new UnityEngine.Rect(140, 251, 280, 80);
                // The dialog is pushed from a coroutine, so it only opens after the pop above has
                // finished its transition.
                StartCoroutine(OpenInputPage(_table));

            }
            else
            {
                // Below the rarity notice level, the confirm dialog is popped and the batch sale
                // is sent right away.
                MenuMgr.instance.PopMenu(string.Empty);
                for (int i = 0; i < arms.Count; i++)
                {
                    arm = arms[i];

                    if (!arm.Locked && arm.IsSelectToBuy)
                    {
                        if (startFlag)
                        {
                            text += arm.PlayerID;
                            startFlag = false;
                        }
                        else
                        {
                            text += "," + arm.PlayerID;
                        }
                    }
                }
                UnityNet.ReqGearSellEquipBatch(text, GameMain.instance().getCurCityId(), SellEquipmentOk, null);
            }
        }), null);
    }

    /// <summary>
    /// Yields once per frame until MenuMgr reports the Show state, then pushes the event dialog.
    /// </summary>
    IEnumerator OpenInputPage(Hashtable _table)
    {
        while (MenuMgr.instance.GetTranState() != MENUSTATE.Show) yield return null;
        MenuMgr.instance.PushEventDoneDialog(_table);
    }

    /// <summary>
    /// Success callback of the batch sale. It collects the IDs of arms still flagged for sale
    /// before touching any data, so removing entries does not disturb the scan.
    /// </summary>
    void SellEquipmentOk(HashObject result)
    {
        UnityScript.Lang.Array datas = new UnityScript.Lang.Array();
        List<Arm> arms = GearManager.Instance().GearWeaponry.GetArms();
        Arm arm = null;
        for (int i = 0; i < arms.Count; i++)
        {
            arm = arms[i];
            if (!arm.Locked && arm.IsSelectToBuy)
            {
                datas.Add(arm.PlayerID);
            }
        }

        Arm removeArm = null;
        for (int i = 0; i < datas.Count; i++)
        {
            // Each sold arm is looked up by ID and, only while a BlackSmithMenu is on top, the
            // matching entry (same GDSID and PlayerID) is removed from its category's list, which
            // is then refreshed. It is always removed from the weaponry and from GearData.
            removeArm = GearManager.Instance().GearWeaponry.GetArm((int)datas[i]);
            var menu = MenuMgr.getInstance().GetCurMenu() as BlackSmithMenu;
            if (menu != null)
            {
                var sellDatas = GetListDataByType(removeArm.Category);
                for (int j = 0; j < sellDatas.length; j++)
                {
                    var arm2 = sellDatas[j] as Arm;
                    if (arm2 != null && arm2.GDSID == removeArm.GDSID && arm2.PlayerID == removeArm.PlayerID)
                    {
                        sellDatas.RemoveAt(j);
                        UpdateListByCategoty(removeArm.Category);
                        break;
                    }

                }
            }
            GearManager.Instance().GearWeaponry.RemoveArm(removeArm);
            GearData.Instance().RemoveArm(removeArm);
        }
        SetStorageData();

        // The gold total comes from the server reply's "golds" field, not from the price shown in
        // the confirmation.
        string price = Data.getArString("ToastMsg.SellEuquipmentDone") + " " + result["golds"].Value + " " + Data.getArString("Common.gold");
        MenuMgr.instance.PushMessage(price);

        // The notification "cancelSellBtn" is sent to menus through MenuMgr.
        MenuMgr.instance.sendNotification("cancelSellBtn", null);
    }

    protected virtual void setSellConfirmDialogLayout()
    {
        confirmDialog.setLayout(600, 320);
        confirmDialog.setContentRect(70, 75, 0, 140);
        confirmDialog.setDefaultButtonText();
    }

    /// <summary>
    /// Toggles sell mode. Leaving it clears IsSelectToBuy on every arm in every list and makes
    /// ChangeSellState the sell button's handler again. Entering it turns the sell button grey and
    /// points it at OnClickSellBtn, and handleUpdateSellBtn turns it blue once something is picked.
    /// Every list is refreshed in both cases, so items redraw for the new mode.
    /// </summary>
    public virtual void ChangeSellState()
    {
        if (UnderSellState)
        {
            UnderSellState = false;
            btnCancel.SetVisible(false);
            btnSell.changeToBlue();
            btnSell.OnClick = ChangeSellState;
            btnSell.txt = Data.getArString("Common.Sell");

            UnityScript.Lang.Array datas = null;
            for (int j = 0; j < equipScrollLists.Length; j++)
            {
                datas = equipScrollLists[j].Datas;
                Arm arm = null;
                for (int k = 0; k < datas.length; k++)
                {
                    arm = datas[k] as Arm;
                    if (null != arm)
                        arm.IsSelectToBuy = false;
                }
            }
        }
        else
        {
            UnderSellState = true;
            btnCancel.SetVisible(true);
            btnSell.changeToGrey();
            btnSell.OnClick = OnClickSellBtn;
            btnSell.txt = Data.getArString("Common.Sell");
        }
        for (int m = 0; m < equipScrollLists.Length; m++)
            equipScrollLists[m].UpdateData();
    }

    /// <summary>
    /// Greys the sell button, then makes it blue again if a sale is possible. In sell mode that
    /// means some unlocked arm in the lists is flagged for sale. Outside sell mode it means the
    /// weaponry holds an unlocked arm that is not equipped.
    /// </summary>
    public virtual void handleUpdateSellBtn()
    {
        btnSell.changeToGrey();
        int i = 0;
        Arm arm = null;
        if (UnderSellState)
        {
            UnityScript.Lang.Array datas = null;
            for (i = 0; i < equipScrollLists.Length; i++)
            {
                datas = equipScrollLists[i].Datas;
                for (int j = 0; j < datas.length; j++)
                {
                    arm = datas[j] as Arm;
                    if (null != arm && !arm.Locked && arm.IsSelectToBuy)
                    {
                        btnSell.changeToBlue();
                        return;
                    }
                }
            }
        }
        else
        {
            List<Arm> arms = GearManager.Instance().GearWeaponry.GetArms();
            for (i = 0; i < arms.Count; i++)
            {
                arm = arms[i];
                if (!arm.Locked && !arm.IsEquipped)
                {
                    btnSell.changeToBlue();
                    break;
                }
            }
        }
    }

    void OnClickSell()
    {
        ChangeSellState();
        for (int i = 0; i < equipScrollLists.Length; i++)
            equipScrollLists[i].UpdateData();
    }

    /// <summary>
    /// If the gear system is unlocked, the equipment view is shown and the current kind tab is
    /// rebuilt if needed. The callback passed to the unlock check hides the view and fills the
    /// locked prompt from the unlock conditions it receives.
    /// </summary>
    public virtual void OnMenuTabChanged(int index)
    {
        System.Action<UnityScript.Lang.Array> checkPrisonCallback = delegate (UnityScript.Lang.Array resultDatas)
        {
            ShowEquipmentTab(false);
            storageCnt.SetVisible(false);
            storageCntAddBtn.SetVisible(false);
            cntAddBg.SetVisible(false);
            lockedPrompt.SetVisible(true);
            if (null != resultDatas)
            {
                UnityScript.Lang.Array unlockBuildKinds = new UnityScript.Lang.Array();
                UnityScript.Lang.Array prisonConditions = resultDatas as UnityScript.Lang.Array;
                // Only type-1 conditions are used. Their key is a building kind and their val a
                // level. Each one pushes its level and then the localized building name, so two
                // conditions give [level1, name1, level2, name2].
                foreach (SystemCfgCondition cfgCondition in prisonConditions)
                {
                    var conditionType = Global.INT32(cfgCondition.type);
                    if (conditionType == 1)
                    {
                        int kind = Global.INT32(cfgCondition.key);
                        int level = Global.INT32(cfgCondition.val);
                        string kindName = Data.getArString("buildingName." + "b" + kind);
                        unlockBuildKinds.Push(level);
                        unlockBuildKinds.Push(kindName);
                    }
                }

                // The unlock text takes exactly four arguments, that is, two type-1 conditions.
                // With fewer than four entries, the missing ones are empty strings.
                if (unlockBuildKinds.Count != 4) Global.Log("Not match the Gear.BlacksmithUnlockDesc paramters!!!");
                while (unlockBuildKinds.Count < 4) unlockBuildKinds.Push("");
                string lockPromptText = string.Format(Data.getArString("Gear.BlacksmithUnlockDesc"), unlockBuildKinds[0], unlockBuildKinds[1], unlockBuildKinds[2], unlockBuildKinds[3]);
                lockedPrompt.txt = lockPromptText;
            }
        };
        if (ServiceLocator.GetGearSysController().CheckIsGearSysUnlocked(null, new DelegateCallable(checkPrisonCallback)))
        {
            lockedPrompt.SetVisible(false);
            ShowEquipmentTab(true);
            SetStorageData();
            OnEquipKindsTabChanged(equipKindsToolbar.selectedIndex);
        }

    }

    /// <summary>
    /// Shows only the storage label. It sets the same text as SetStorageData but leaves the add
    /// button and its background as they are.
    /// </summary>
    public virtual void UpdateStorage()
    {
        storageCnt.SetVisible(true);
        Weaponry weaponry = GearManager.Instance().GearWeaponry;
        List<Arm> arms = weaponry.GetArms();
        int limitCnt = GearManager.Instance().GetStorageCount();
        string limitStr = Data.getArString("Gear.StorageLimit") + ":{0}/{1}";
        storageCnt.txt = string.Format(limitStr, arms.Count, limitCnt);
    }

    /// <summary>
    /// Shows the storage controls and sets the label to "&lt;limit text&gt;:count/limit". Example:
    /// 37 arms with a limit of 50 give ":37/50" after the text.
    /// </summary>
    public virtual void SetStorageData()
    {
        storageCnt.SetVisible(true);
        storageCntAddBtn.SetVisible(true);
        cntAddBg.SetVisible(true);
        Weaponry weaponry = GearManager.Instance().GearWeaponry;
        List<Arm> arms = weaponry.GetArms();
        int limitCnt = GearManager.Instance().GetStorageCount();
        string limitStr = Data.getArString("Gear.StorageLimit") + ":{0}/{1}";
        storageCnt.txt = string.Format(limitStr, arms.Count, limitCnt);
    }

    /// <summary>
    /// The list at this index reloads only when its tab is next shown through
    /// OnEquipKindsTabChanged.
    /// </summary>
    public virtual void MarkNeedRebuild(int index)
    {
        needRebuildEquips[index] = true;
    }

    /// <summary>
    /// Tries to load every list whose rebuild flag is set, one per toolbar label.
    /// </summary>
    void FillAllEquipLists()
    {
        for (int i = 0; i < equipKindsToolbar.toolbarStrings.Length; i++)
            UpdateScrollList(i, GetArmTypeByTabIndex(i));
    }

    private void UpdateScrollList(int index, int kind)
    {
        // Lists are rebuilt only when marked. If the kind has no arms, the list is emptied and the
        // flag stays set, so the rebuild is tried again next time.
        if (!needRebuildEquips[index]) return;

        Weaponry weaponry = GearManager.Instance().GearWeaponry;
        // On a rebuild, sale flags are cleared and the flag is reset. The list gets a copy of the
        // arms made by ToArray, so clearing the fetched list afterwards leaves the shown data
        // intact. ResetPos moves the list back to its start.
        List<Arm> arms = weaponry.GetSortArmsByType(kind);
        if (arms.Count == 0)
        {
            equipScrollLists[index].Clear();
            return;
        }

        foreach (Arm arm in arms)
        {
            arm.IsSelectToBuy = false;
        }
        needRebuildEquips[index] = false;
        ScrollList list = equipScrollLists[index];
        list.Clear();
        list.SetData(arms.ToArray());
        list.ResetPos();
        list.UpdateData();
        arms.Clear();
    }

    /// <summary>
    /// Finds the kind by matching the tab's label against each localized key in order. It returns
    /// -1 if no label matches. If two keys localize to the same text, the first one wins.
    /// </summary>
    int GetArmTypeByTabIndex(int tabIndex)
    {
        int armType = -1;
        string tabText = equipKindsToolbar.toolbarStrings[tabIndex];
        if (tabText == Data.getArString(ToolbarStrings[0])) { armType = ArmConst.Sword; }
        else if (tabText == Data.getArString(ToolbarStrings[1])) { armType = ArmConst.Shield; }
        else if (tabText == Data.getArString(ToolbarStrings[2])) { armType = ArmConst.Helmet; }
        else if (tabText == Data.getArString(ToolbarStrings[3])) { armType = ArmConst.Armer; }
        else if (tabText == Data.getArString(ToolbarStrings[4])) { armType = ArmConst.Pants; }
        return armType;
    }

    /// <summary>
    /// Shows or hides the whole equipment view together, including storage controls and the sell
    /// button. The cancel button is handled only by ChangeSellState.
    /// </summary>
    void ShowEquipmentTab(bool show)
    {
        equipKindsToolbar.SetVisible(show);
        for (int i = 0; i < equipScrollLists.Length; i++)
        {
            equipScrollLists[i].SetVisible(show);
        }
        bottomBg.SetVisible(show);
        storageCnt.SetVisible(show);
        storageCntAddBtn.SetVisible(show);
        cntAddBg.SetVisible(show);
        btnSell.SetVisible(show);
    }

    public virtual void SelectEquipKindsTabIndex(int index)
    {
        OnEquipKindsTabChanged(index);
    }

    /// <summary>
    /// Loads the chosen list if it is flagged, then makes it the only visible list. Indexes beyond
    /// the list count are logged and ignored.
    /// </summary>
    void OnEquipKindsTabChanged(int index)
    {
        if (index >= equipScrollLists.Length)
        {
            UnityEngine.Debug.LogWarning("Array out of range!!!");
            return;
        }
        UpdateScrollList(index, GetArmTypeByTabIndex(index));

        for (int i = 0; i < equipScrollLists.Length; i++)
        {
            equipScrollLists[i].SetVisible(i == index);
        }
    }

    /// <summary>
    /// Entry point for events raised by list items, which get this object as their delegate.
    /// Unknown action names are ignored.
    /// </summary>
    public virtual void handleItemAction(string action, object param)
    {
        switch (action)
        {
            case "GearEquip_OnInit":
                OnInitEquipItem(param);
                break;
            case "GearEquip_OnClickItem":
                OnClickEquipItem(param);
                break;
            case "GearEquip_OnReqLock":
                OnEquipItemReqLock(param);
                break;
        }
    }

    /// <summary>
    /// Items with data are marked as shown from the blacksmith.
    /// </summary>
    void OnInitEquipItem(object param)
    {
        KnightInfoEquipItem uiObject = param as KnightInfoEquipItem;
        if (null == uiObject || uiObject.Data == null)
            return;
        uiObject.VisitSource = KnightInfoEquipItem.VisitSourceType.BlackSmith;
    }

    /// <summary>
    /// Clicking an item with no data clears the current selection instead of opening a tip.
    /// </summary>
    void OnClickEquipItem(object param)
    {
        KnightInfoEquipItem uiObject = param as KnightInfoEquipItem;
        if (null == uiObject || uiObject.Data == null)
        {
            ClearSelectEquipItem();
            return;
        }
        SelectEquipItem(uiObject);
    }

    /// <summary>
    /// A new tip opens only when none is shown or the current one has finished its animation. While
    /// it is open, this tab and the menu's tab clicks are disabled. The clicked item is always
    /// highlighted and stored as the selection.
    /// </summary>
    void SelectEquipItem(KnightInfoEquipItem uiObject)
    {
        if (null != gearTip && (!gearTip.IsShowTip() || gearTip.IsInFinish()))
        {
            gearTip.SetIsShowCompare(false);
            SetDisabled(true);
            gearTip.ShowTip(uiObject.Data as Arm);
            var curMenu = MenuMgr.getInstance().GetCurMenu() as BlackSmithMenu;
            if (curMenu != null) curMenu.SetEnableTabClick(false);
        }
        selectItem = uiObject;
        selectItem.itemIcon.Hilighten();
    }

    /// <summary>
    /// The tip is closed and the tab re-enabled only when a tip is shown and has finished
    /// animating. The stored item is darkened and released every time.
    /// </summary>
    public virtual void ClearSelectEquipItem()
    {
        if (null != gearTip && gearTip.IsShowTip() && gearTip.IsInFinish())
        {
            SetDisabled(false);
            gearTip.CloseTip();
            var curMenu = MenuMgr.getInstance().GetCurMenu() as BlackSmithMenu;
            if (curMenu != null) curMenu.SetEnableTabClick(true);
        }

        if (selectItem) selectItem.itemIcon.Darken();
        selectItem = null;
    }

    /// <summary>
    /// The parameter is the item's new lock state: true shows the locked message, false the
    /// unlocked one.
    /// </summary>
    void OnEquipItemReqLock(object param)
    {
        if ((bool)param)
        {
            ShowToastText(Data.getArString("Gear.GearLockedDesc"));
        }
        else
        {
            ShowToastText(Data.getArString("Gear.GearUnlockDesc"));
        }
    }

    /// <summary>
    /// The toast goes at y 420 across 640 units. It is 80 tall when the text wraps past one line at
    /// screen width, otherwise 70.
    /// </summary>
    void ShowToastText(string text)
    {
        toastText.rect.x = 0; toastText.rect.y = 420; toastText.rect.width = 640;
        float height = toastText.mystyle.CalcHeight(new GUIContent(text), Screen.width);
        if (height > toastText.mystyle.lineHeight)
        {
            toastText.rect.height = 80;
        }
        else
        {
            toastText.rect.height = 70;
        }

        toastText.SetVisible(true);
        toastText.txt = text;
        toastTiming = 0;
        // For one toast, the counter goes 0, then 1.2 after the 0.5 s extend, then 2.2 after the
        // 2.2 s stay, which meets the threshold and hides the label. A newer toast resets the
        // counter to 0, so an older chain's last callback usually falls short and does not hide
        // it.
        BothwayExtendAnim.StartAnim(toastText, BothwayExtendAnim.ExtendStyle.UpDown, 0.5f, new CallableAction(() =>
        {
            toastTiming += 1.2f;
            TimeStayAnimation.StartAnim(toastText, 2.2f, new CallableAction(() =>
            {
                toastTiming += 1;
                if (toastTiming >= 2.2f)
                {
                    toastText.SetVisible(false);
                }
            }));
        }));
    }

    /// <summary>
    /// Maps an arm category to the data array of its list, using the tab order in ToolbarStrings.
    /// Other categories return null.
    /// </summary>
    public virtual UnityScript.Lang.Array GetListDataByType(int type)
    {
        if (type == ArmConst.Sword)
            return equipScrollLists[0].Datas;
        if (type == ArmConst.Shield)
            return equipScrollLists[1].Datas;
        if (type == ArmConst.Helmet)
            return equipScrollLists[2].Datas;
        if (type == ArmConst.Armer)
            return equipScrollLists[3].Datas;
        if (type == ArmConst.Pants)
            return equipScrollLists[4].Datas;
        return null;
    }

    /// <summary>
    /// Refreshes the list of the given category. Other categories do nothing.
    /// </summary>
    public virtual void UpdateListByCategoty(int type)
    {
        if (type == ArmConst.Sword)
            equipScrollLists[0].UpdateData();
        else if (type == ArmConst.Shield)
            equipScrollLists[1].UpdateData();
        else if (type == ArmConst.Helmet)
            equipScrollLists[2].UpdateData();
        else if (type == ArmConst.Armer)
            equipScrollLists[3].UpdateData();
        else if (type == ArmConst.Pants)
            equipScrollLists[4].UpdateData();
    }

    /// <summary>
    /// Refreshes the storage text and forces the current kind's list to reload from the weaponry.
    /// </summary>
    public virtual void OnTopMenuChanged()
    {
        SetStorageData();
        needRebuildEquips[equipKindsToolbar.selectedIndex] = true;
        OnEquipKindsTabChanged(equipKindsToolbar.selectedIndex);
    }

    /// <summary>
    /// True only when the first touch has just begun. Any other phase, or no touch at all, gives
    /// false.
    /// </summary>
    private bool IsTouched()
    {
        bool down = false;
        if (Input.touchCount > 0)
        {
            var touch = Input.touches[0];
            if (touch.phase == TouchPhase.Began)
                down = true;
            else if (touch.phase == TouchPhase.Canceled)
                down = false;
        }

        return down;
    }
}
