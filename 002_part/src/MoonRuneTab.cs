/*
 * Shows a list of moon rune items and the daily moon progress, and lets the player reveal and
 * claim either the daily (phase 1) reward or an item's (phase 2) reward. OnEnter builds the list
 * and creates one GravityPagePrefab instance, whose renderTextureTest component plays the reveal.
 * View1Btn and a list row's handleItemAction lead to OnErasePhase1 or OnErasePhase2, which fill
 * resultLabel and re-create the prefab in a reveal mode. UpdateState polls the reveal's
 * disScaleEnd to show the claim button, and refreshes the phase 1 display from
 * MoonDataPhase1.InProc each frame. claimBtn.clickParam carries the phase to OnEraseDone, which
 * sends the claim and resets the prefab, destroying the old instance first.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress;
using Array = UnityScript.Lang.Array;

[Serializable]
public class MoonRuneTab : UIObject, IEventHandler
{
    public GameObject GravityPagePrefab;
    public Button claimBtn;
    private GameObject GravityPageColon;
    /// <summary>
    /// Component found on the current GravityPageColon instance; it is replaced every time the
    /// prefab is re-created.
    /// </summary>
    private renderTextureTest renderTexTest;
    /// <summary>
    /// Set to erasing by Begin and to idle by DisableMoonCamera or the CurState setter; DrawItems
    /// calls DrawEffect only in the erasing and textFadein states.
    /// </summary>
    private ShowState curState;
    public MoonMovement MoonMove;
    public Label woodBg;



    public Label phase1TitleBg;
    public Label phase1Title;
    public Label rewardName;
    public Label timeRemainingTxt;
    public Label timeRemainingTime;
    /// <summary>
    /// X offset shared by the three phase 1 labels, computed from the screen aspect ratio in
    /// AutoLayout.
    /// </summary>
    private float baseRectX;

    public Label phase2TitleBg;
    public Label phase2Title;

    public Button View1Btn;
    public SimpleLabel mask;
    public Label resultLabel;
    /// <summary>
    /// Alpha of the result label and claim button: it restarts at 0 each time the result is shown,
    /// then rises by resultAlphaSpeed per second up to 1.
    /// </summary>
    private float curResultAlpha;
    public float resultAlphaSpeed;
    public Button closeBtn;
    public Label gestureTips;
    public MoonPhase2UIItem phase2ListItem;
    public ScrollView scrollView;

    /// <summary>
    /// Row picked in the list; OnErasePhase2 and the phase 2 claim read it, so it must be set
    /// before either runs.
    /// </summary>
    private MoonRuneItem curItemData;

    /// <summary>
    /// True while a reveal is in progress: list updates stop, and the list, background and View1Btn
    /// are drawn only on repaint events, so they take no input.
    /// </summary>
    public bool disableTilte;

    public AcademyBuilding parentMenu;

    [Serializable]
    public enum ShowState
    {
        idle,
        erasing,
        textFadein,
        showReward,
        animDone
    }

    /// <summary>
    /// Rebuilds the list from scratch: each item gets its own clone of phase2ListItem with this tab
    /// as handler, so row clicks come back to handleItemAction.
    /// </summary>
    void InitScroll()
    {
        scrollView.clearUIObject();
        {
            var items = MyItems.instance().moonItemData.GetItemList();
            MoonPhase2UIItem item = null;
            for (int i = 0; i < items.length; i++)
            {
                item = (MoonPhase2UIItem) UnityEngine.Object.Instantiate(phase2ListItem);
                item.SetRowData(items[i]);
                item.handlerDelegate = this;
                scrollView.addUIObject(item);
            }
        }
        scrollView.AutoLayout();
    }

    public override void Init()
    {
        mask.Sys_Constructor();
        // Loads the black square only when no background is assigned; DrawMask tints it to 80%
        // opaque black.
        if(mask.mystyle.normal.background == null) 
            mask.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/background/square_black") as Texture2D;

        curState = ShowState.idle;
        // View1Btn starts the phase 1 reveal and claimBtn sends the claim; closeBtn, set below,
        // abandons a reveal without claiming.
        View1Btn.OnClick = new Action(OnErasePhase1);
        claimBtn.OnClick = new Action(OnEraseDone);
		resultLabel.SetVisible(false);
        curResultAlpha = 0;
				scrollView.Init();
    

		curItemData = null;
				woodBg.SetVisible(true);
				woodBg.useTile = true;
				woodBg.tile.spt = TextureMgr.instance().BackgroundSpt();
                woodBg.tile.name = "ui_bg_wood";
		closeBtn.SetVisible(false);
		gestureTips.SetVisible(false);
		closeBtn.OnClick = new Action(GiveUpPhase2);

        phase1Title.txt = Data.getArString("MoonRune.DailyTitle");
        phase2Title.txt = Data.getArString("MoonRune.SpecialTitle");

        View1Btn.txt = Data.getArString("MoonRune.View");
        claimBtn.txt = Data.getArString("Common.Claim");
    }

    /// <summary>
    /// The action string is ignored; any data that is not a MoonRuneItem is dropped, and a valid
    /// row starts the phase 2 reveal for that item.
    /// </summary>
    public virtual void handleItemAction(string action, object _data)
    {
        MoonRuneItem data = (_data as MoonRuneItem);

        if ((data)!=(null))
        {
			curItemData = data;
            OnErasePhase2();
        }
    }

    /// <summary>
    /// Write-only and typed as object: the value is unboxed to bool, so a non-bool value throws
    /// InvalidCastException, and the flag is copied to parentMenu when one is set.
    /// </summary>
    public virtual object DisableTilte
    {
        set
        {
            disableTilte = (bool) value;

            if (parentMenu != null)
                parentMenu.disableTilte = disableTilte;
        }
    }
    /// <summary>
    /// Write-only; the value must be a boxed ShowState, or the cast fails.
    /// </summary>
    public virtual object CurState
    {
        set { curState = (ShowState)value; }
    }


    /// <summary>
    /// Moves the label column right as the screen gets taller relative to its width: 1080 high by
    /// 1920 wide gives 0.5625 * 121.5 + 10 = 78.3, and 1920 by 1080 gives 216 + 10 = 226.
    /// </summary>
    void AutoLayout()
    {

        baseRectX = (float.Parse(Screen.height.ToString()) /
                     float.Parse(Screen.width.ToString())) * 121.5f + 10 ;
        timeRemainingTxt.rect.x = baseRectX;
        timeRemainingTime.rect.x = baseRectX;
        rewardName.rect.x = baseRectX;


    }

    /// <summary>
    /// Hides the main screen's moon model, rebuilds the list, then creates the prefab in disScale
    /// mode, taking MoonMove from its MoonGroup so UpdateMoonMove can drive it.
    /// </summary>
    public virtual void OnEnter()
    {
        DisableTilte = false;
        AutoLayout();
        MenuMgr.instance.MainChrom.HideMoonModel();
        InitScroll();
        {
            if (GravityPagePrefab != null)
            {
                GravityPageColon = UnityEngine.Object.Instantiate(GravityPagePrefab) as GameObject;
                renderTexTest = (renderTextureTest) GravityPageColon.GetComponentInChildren(typeof(renderTextureTest));
                renderTexTest.UpdateMode(renderTextureTest.ShowMode.disScale);
                MoonMove = (MoonMovement) renderTexTest.MoonGroup.GetComponent("MoonMovement");
                mask.SetVisible(false);
                claimBtn.SetVisible(false);
            }
        }
    }

    /// <summary>
    /// Syncs the list in place: rows whose eventId is gone from the data are destroyed and rows for
    /// new keys are added, while existing rows keep their old data. For rows {5, 7} and data {7,
    /// 9}, row 5 is destroyed, 9 is added and 7 is untouched.
    /// </summary>
    public virtual void UpdateData()
    {
        Dictionary<int, MoonRuneItem> dataDic = MyItems.instance().moonItemData.GetDataDic();
        var phase2_group = scrollView.getUIObject();
        Dictionary<int, int> phase2_key2_idx = new Dictionary<int, int>();
        MoonPhase2UIItem phase2 = null;
        for (int i = 0; i < phase2_group.length; i++)
        {
            phase2 = phase2_group[i] as MoonPhase2UIItem;
            MoonRuneItem data = phase2.GetData() as MoonRuneItem;
            phase2_key2_idx[data.eventId] = i;

            if (!dataDic.ContainsKey(data.eventId))
                scrollView.DestroyUIObject(phase2);
        }

        foreach (KeyValuePair<int, MoonRuneItem> newPhase2 in dataDic)
        {
            if (!phase2_key2_idx.ContainsKey(newPhase2.Key))
            {
                phase2 = (MoonPhase2UIItem) UnityEngine.Object.Instantiate(phase2ListItem);
                phase2.SetRowData(newPhase2.Value);
                phase2.handlerDelegate = this;
                scrollView.addUIObject(phase2);
            }
        }
        scrollView.AutoLayout();
    }

    /// <summary>
    /// Shared start of both reveals: it blocks list input and shows the close button and gesture
    /// tip.
    /// </summary>
    void OnInitErase()
    {
        DisableTilte = true;
        closeBtn.SetVisible(true);
        gestureTips.SetVisible(true);
    }

    public virtual void OnErasePhase2()
    {
        OnInitErase();
        // "2" tells OnEraseDone to send the item reward request.
        claimBtn.clickParam = "2";

        gestureTips.txt = Data.getArString("MoonRune.GestureTip");
        // With rewards A x3 and B x1 the text becomes "<Result> \n 'A' X 3 ,\n 'B' X 1 ";
        // rewardCount is read at the same index as reward, so it must be at least as long.
        string resultStr = Data.getArString("MoonRune.Result") + " \n ";
        var rewards = curItemData.reward;
        var rewardCounts = curItemData.rewardCount;
        if (rewards != null && rewardCounts != null)
        {
            for (int i = 0; i < rewards.length; i++)
            {
                // Item names are looked up under "itemName.i" followed by the item id.
                resultStr = resultStr + "'" + Data.getArString("itemName."+"i"+rewards[i]) + "' X " + rewardCounts[i];

                if (i < rewards.length - 1)
                    resultStr += " ,\n ";
                else
                    resultStr += " ";
            }
        }


        resultLabel.txt = resultStr;
        if (GravityPagePrefab != null)
        {
            mask.SetVisible(true);
            if (GravityPageColon != null)
            {
                UnityEngine.Object.Destroy(GravityPageColon);
                GravityPageColon = null;
            }
            // A fresh instance is built so the reveal starts clean, with this item's points and
            // colour set before switching to phase2 mode.
            GravityPageColon = UnityEngine.Object.Instantiate(GravityPagePrefab) as GameObject;
            renderTexTest = (renderTextureTest) GravityPageColon.GetComponentInChildren(typeof (renderTextureTest));
            renderTexTest.SetPoints(curItemData.points);
            renderTexTest.SetPhase2Color(MoonPhase2UIItem.ChooseColor(curItemData.colorName));
            renderTexTest.UpdateMode(renderTextureTest.ShowMode.phase2);
        }
    }

    /// <summary>
    /// Same as OnErasePhase2 but for the daily reward from MoonDataPhase1, with the prefab switched
    /// to phase1Reward mode.
    /// </summary>
    public virtual void OnErasePhase1()
    {
        OnInitErase();
        // "1" tells OnEraseDone to send the timed reward request.
        claimBtn.clickParam = "1";

        gestureTips.txt = Data.getArString("MoonRune.GestureTip2");

        string resultStr = Data.getArString("MoonRune.Result") + " \n ";
        var rewards = MoonDataPhase1.instance().Reward;
        var rewardCounts = MoonDataPhase1.instance().RewardCount;
        if (rewards != null && rewardCounts != null)
        {
            for (int i = 0; i < rewards.length; i++)
            {
                resultStr = resultStr + "'" + Data.getArString("itemName."+"i" +rewards[i]) + "' X " + rewardCounts[i];

                if (i < rewards.length - 1)
                    resultStr += " ,\n ";
                else
                    resultStr += " ";
            }
        }


        resultLabel.txt = resultStr;

        if (GravityPagePrefab != null)
        {
            mask.SetVisible(true);
            if (GravityPageColon != null)
            {
                UnityEngine.Object.Destroy(GravityPageColon);
                GravityPageColon = null;
            }
            GravityPageColon = UnityEngine.Object.Instantiate(GravityPagePrefab) as GameObject;
            renderTexTest = (renderTextureTest) GravityPageColon.GetComponentInChildren(typeof (renderTextureTest));
            if (renderTexTest != null)
                renderTexTest.UpdateMode(renderTextureTest.ShowMode.phase1Reward);
        }
    }
    /// <summary>
    /// Server failure callback: it hides the reveal UI; the code "UNKNOWN" is only logged, and any
    /// other code shows the text found under "Error.err_" plus that code.
    /// </summary>
    void ReqRewardError(string msg, string errorCode)
    {       
        mask.SetVisible(false);
        claimBtn.SetVisible(false);
        resultLabel.SetVisible(false);

        Global.Log("ReqRewardError.errorCode:" + errorCode);
        if (errorCode.Equals("UNKNOWN"))
        {
            return;
        }

        string error = Data.getArString("Error.err_" + errorCode);
        ErrorMgr.instance().PushError(null, error);
    }
    /// <summary>
    /// Server success callback. Each reward entry is a table whose key is the item id and whose
    /// value holds the count; every item is added to the inventory and listed in one message such
    /// as "  A X 3 ,B X 1.". It returns false on both paths; an empty reward list returns before
    /// any message or sync.
    /// </summary>
    bool ReqRewardOk(HashObject result)
    {
        mask.SetVisible(false);
        claimBtn.SetVisible(false);
        resultLabel.SetVisible(false);

        var rewardArr = (Array) Global.GetObjectValues(result["reward"]);
        HashObject reward = null;
        long itemId = 0;
        int quant = 0;
        if (rewardArr.length == 0)
        {
            return false;
        }
        String resultStr = "  ";
        for (int i = 0; i < rewardArr.length; i++)
        {
            reward = rewardArr[i] as HashObject;
            if (reward == null)
            {
                continue;
            }

            string key = null;
            string value = null;
            // The id and count come from the last table entry enumerated; if an entry's value is
            // not a HashObject, the count keeps its earlier value, or null.
            foreach (DictionaryEntry de in reward.Table)
            {
                key = de.Key.ToString();
                HashObject vHash = de.Value as HashObject;

                if (vHash != null)
                    value = vHash.Value.ToString();
            }
            itemId = Global.INT64(key);
            quant = Global.INT32(value);

            resultStr = resultStr + Data.getArString("itemName." + "i" + itemId) + " X " + quant;

            if (i < rewardArr.length - 1)
                resultStr += " ,";
            else
                resultStr += ".";

            MyItems.instance().AddItem((int)itemId, quant);
        }

        MenuMgr.instance.PushMessage(Data.getArString("MoonRune.Result") + resultStr);
        // "m1" carries fresh phase 1 state; "itemType" names a consumed item, which is subtracted
        // from the inventory and from the selected row's quant.
        if (result["m1"] != null)
            MoonDataPhase1.instance().SyncData(result["m1"]);

        if (result["itemType"] != null)
        {
            MyItems.instance().subtractItem(Global.INT32(result["itemType"]));
            if (curItemData != null)
                curItemData.quant--;
        }

        return false;
    }
    /// <summary>
    /// Hides the reveal UI and sends the claim for the phase stored in clickParam; any other value
    /// returns before the request and without resetting the prefab.
    /// </summary>
    public virtual void OnEraseDone()
    {
        if (GravityPagePrefab != null)
        {
            DisableTilte = false;
            closeBtn.SetVisible(false);
            gestureTips.SetVisible(false);
            mask.SetVisible(false);
            claimBtn.SetVisible(false);
            resultLabel.SetVisible(false);

            Array argArr = new Array();
              int idx = Global.INT32(claimBtn.clickParam);
            switch (idx)
            {
                case 1:
                    // Argument order for the daily claim: type name, phase 1, then the tier, task
                    // and point ids.
                    argArr.Add("timedReward");
                    argArr.Add(1);
                    argArr.Add(MoonDataPhase1.instance().TierId);
                    argArr.Add(MoonDataPhase1.instance().TaskId);
                    argArr.Add(MoonDataPhase1.instance().PtId);
                    break;
                case 2:
                    if (curItemData != null)
                    {
                        argArr.Add("itemdReward");
                        argArr.Add(2);
                        argArr.Add(curItemData.eventId);
                        argArr.Add(curItemData.itemType);
                    }
                    break;
                default:
                    return;

            }
     
            // The request is asynchronous; the prefab is reset to disScale right away, without
            // waiting for ReqRewardOk or ReqRewardError.
            UnityNet.ClaimMoonReward(argArr, new ReqOk4(ReqRewardOk), new err(ReqRewardError));

            if (GravityPageColon != null)
            {
                UnityEngine.Object.Destroy(GravityPageColon);
                GravityPageColon = null;
            }
            GravityPageColon = UnityEngine.Object.Instantiate(GravityPagePrefab) as GameObject;
            renderTexTest = (renderTextureTest) GravityPageColon.GetComponentInChildren(typeof (renderTextureTest));
            renderTexTest.UpdateMode(renderTextureTest.ShowMode.disScale);
            MoonMove = (MoonMovement) renderTexTest.MoonGroup.GetComponent("MoonMovement");
        }
    }

    /// <summary>
    /// Enters the erasing state and, when InProc is 2 (shown as ready to claim), opens the phase 1
    /// reveal at once.
    /// </summary>
    public virtual void Begin()
    {
        curState = ShowState.erasing;
        int inProc = MoonDataPhase1.instance().InProc;
        if (inProc == 2)
            OnErasePhase1();
    }

    /// <summary>
    /// IMGUI draw pass, so later draws appear on top: list, state effect, titles, phase 1 texts,
    /// mask, render texture, fading result, then close button and tip.
    /// </summary>
    public virtual void DrawItems()
    {
        if (!(disableTilte) || ((disableTilte) && Event.current.type == EventType.repaint))
        {
            scrollView.Draw();
            woodBg.Draw();
            View1Btn.Draw();
        }
        switch (curState)
        {
            case (ShowState.idle):
					break;
            case (ShowState.erasing):
                renderTexTest.DrawEffect();
                break;
            case (ShowState.textFadein):
				renderTexTest.DrawEffect();
                break;
            case (ShowState.showReward):
                break;
            case (ShowState.animDone):
                break;
            default:
                break;
        }

        phase1TitleBg.Draw();
        phase1Title.Draw();
        int inProc = MoonDataPhase1.instance().InProc;
        // InProc 1 and 2 also draw the countdown value; 0 and 3 show only the description and
        // status text; any other value draws none of the three.
        switch (inProc)
        {
            case 0:
                rewardName.Draw();
                timeRemainingTxt.Draw();
                break;
            case 1:
            case 2:
                rewardName.Draw();
                timeRemainingTxt.Draw();
                timeRemainingTime.Draw();
                break;
            case 3:
                rewardName.Draw();
                timeRemainingTxt.Draw();
                break;
        }
        
		phase2TitleBg.Draw();
		phase2Title.Draw();

        DrawMask();

        // Only the next statement belongs to this if; the braced fade block below runs whether or
        // not renderTexTest exists.
        if (renderTexTest != null)
            renderTexTest.Draw();
        {
            if (resultLabel.isVisible())
            {
                // With resultAlphaSpeed 2 and a 0.1 s frame, alpha rises 0.2 per frame and reaches
                // 1 after five frames, then stays clamped.
                curResultAlpha += resultAlphaSpeed*Time.deltaTime;
                curResultAlpha = curResultAlpha <= 1 ? curResultAlpha : 1;
                float oldAlpha = GUI.color.a;

                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, curResultAlpha);

                resultLabel.Draw();
                claimBtn.Draw();

                // Restoring the old alpha keeps the fade from affecting the close button and tip
                // drawn after it.
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, oldAlpha);
            }
        }

        closeBtn.Draw();
        gestureTips.Draw();
    }

    /// <summary>
    /// Cancels a reveal: the same reset as OnEraseDone but with no request, and when InProc is 2
    /// the phase 1 full animation is skipped.
    /// </summary>
    public virtual void GiveUpPhase2()
    {
        if (GravityPagePrefab != null)
        {
            DisableTilte = false;
            closeBtn.SetVisible(false);
            gestureTips.SetVisible(false);
            mask.SetVisible(false);
            claimBtn.SetVisible(false);
            resultLabel.SetVisible(false);

            if (GravityPageColon != null)
            {
                UnityEngine.Object.Destroy(GravityPageColon);
                GravityPageColon = null;
            }
            GravityPageColon = UnityEngine.Object.Instantiate(GravityPagePrefab) as GameObject;
            renderTexTest = (renderTextureTest) GravityPageColon.GetComponentInChildren(typeof (renderTextureTest));

                if (renderTexTest != null)
                {
                    renderTexTest.UpdateMode(renderTextureTest.ShowMode.disScale);
                    int inProc = MoonDataPhase1.instance().InProc;

                    if (inProc == 2)
                        renderTexTest.SkipPhase1FullAnim();                  

                    MoonMove = (MoonMovement) renderTexTest.MoonGroup.GetComponent("MoonMovement");
                }
        }
    }

    /// <summary>
    /// Drops the moon camera to depth 0, shows the main moon model again outside the world scene,
    /// and destroys the prefab instance.
    /// </summary>
    public virtual void DisableMoonCamera()
    {
        curState = ShowState.idle;
        if (renderTexTest != null && renderTexTest.gameObject.camera != null)        
            renderTexTest.gameObject.camera.depth = 0;        

        if (GameMain.instance().getScenceLevel() != GameMainCS.WORLD_SCENCE_LEVEL)
            MenuMgr.instance.MainChrom.MoonFbxObjColone.SetActive(true);

        if (GravityPageColon != null)
        {
            GravityPageColon.SetActive(false);
            UnityEngine.Object.Destroy(GravityPageColon);
            GravityPageColon = null;
        }
    }

    /// <summary>
    /// Clears the list and destroys the prefab instance when the tab closes.
    /// </summary>
    public override void OnPopOver()
    {
        scrollView.Clear();
        if (GravityPageColon != null)
        {
            UnityEngine.Object.Destroy(GravityPageColon);
            GravityPageColon = null;
        }
    }

    /// <summary>
    /// Maps InProc onto the moon and labels: 0 and 3 mean no rune, a grey button and the moon at 0;
    /// 1 counts down with progress from GetCompleteProcess; 2 means ready to claim, a blue button
    /// and the moon at 1.
    /// </summary>
    void UpdateMoonMove()
    {
        int inProc = MoonDataPhase1.instance().InProc;
        if (MoonMove != null)
        {
            switch (inProc)
            {
                case 0:
                    MoonMove.UpdateMove(0);
                    timeRemainingTxt.SetVisible(false);
                    rewardName.txt = Data.getArString("MoonRune.NoRuneDesc");

                    View1Btn.changeToGrey();
                    break;
                case 3:
                    View1Btn.changeToGrey();
                    MoonMove.UpdateMove(0);
                    rewardName.txt = Data.getArString("MoonRune.NoRuneDesc");
                    timeRemainingTxt.SetVisible(false);
                    break;
                case 1:
                    rewardName.txt = Data.getArString("MoonRune.RuneDesc");
                    View1Btn.changeToGrey();
                    MoonDataPhase1.instance().CalcRemainingTime();
                    // Cases 1 and 2 read GravityPageColon directly and reactivate it if
                    // DisableMoonCamera had turned it off.
                    if (!GravityPageColon.activeSelf)
                        GravityPageColon.SetActive(true);
                    MoonMove.UpdateMove(MoonDataPhase1.instance().GetCompleteProcess());
                    timeRemainingTxt.SetVisible(true);
                    timeRemainingTxt.txt = Data.getArString("MoonRune.CountDown");
                    timeRemainingTime.txt = Global.timeFormatStrShort(MoonDataPhase1.instance().TimeRemaining);
                    break;
                case 2:
                    // The model state changes to unableToComplete only from none, so any later
                    // state set elsewhere is kept.
                    if (renderTexTest != null && renderTexTest.MoonModelState == renderTextureTest.MoonModelShowState.none) {
                        renderTexTest.MoonModelState = renderTextureTest.MoonModelShowState.unableToComplete;
                    }
                    rewardName.txt = Data.getArString("MoonRune.RuneDesc");
                    View1Btn.changeToBlue();
                    if (!GravityPageColon.activeSelf)
                        GravityPageColon.SetActive(true);
                    timeRemainingTxt.SetVisible(true);
                    timeRemainingTxt.txt = Data.getArString("MoonRune.ReadyToClaim");
                    timeRemainingTime.txt = string.Empty;
                    MoonMove.UpdateMove(((float) 1));
                    break;
            }
        }
    }

    /// <summary>
    /// Each frame, once a phase2 or phase1Reward reveal reports disScaleEnd, the claim button and
    /// result appear and the close button hides; the visibility checks make this happen once per
    /// reveal. It always returns true.
    /// </summary>
    public virtual bool UpdateState()
    {
        if (!disableTilte)
            scrollView.Update();

        if (renderTexTest != null)
            if (renderTexTest.mode == renderTextureTest.ShowMode.phase2 || renderTexTest.mode == renderTextureTest.ShowMode.phase1Reward)
            {
                if (renderTexTest.disScaleEnd)
                {
                    if (!claimBtn.isVisible())
                    {
                        claimBtn.SetVisible(true);
						closeBtn.SetVisible(false);
                    }
                }

                if (renderTexTest.disScaleEnd)
                {
                    if (!resultLabel.isVisible())
                    {
                        resultLabel.SetVisible(true);
                        curResultAlpha = 0;
                        gestureTips.txt = Data.getArString("MoonRune.ClickClaim");
                    }
                }
            }

        UpdateMoonMove();

        return true;
    }

    /// <summary>
    /// Draws the mask as 80% opaque black and restores the previous GUI colour.
    /// </summary>
    public virtual void DrawMask()
    {
        var oldColor = GUI.color;
        GUI.color = new Color(0, 0, 0, 0.8f);
        mask.Draw();
        GUI.color = oldColor;
    }
}
