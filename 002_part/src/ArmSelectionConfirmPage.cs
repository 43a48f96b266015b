/*
 * Shows a pop-up that lists the arms it is given and asks the player to confirm an upgrade or
 * cancel it. OnPush reads "DataArray" and "OkFunc" from a HashObject, then builds one
 * ArmCancelSelectItem row per array entry in the scroll view. Continue closes the menu and calls
 * the stored callable with no arguments. Cancel closes it and broadcasts "CancelRareGears".
 * OnPopOver clears the scroll view.
 */
using UnityEngine;
using System;
using Boo.Lang;
using fortress;

[Serializable]
public class ArmSelectionConfirmPage : PopMenu, IEventHandler {

    public ArmCancelSelectItem listItem;
    public Label titleTxt;
    public Label titleDesc;
    public Label scrollViewBg;
    public ScrollView scrollView;
    public Label topMaskForRT;
    public Label bottomMaskForRT;
    public Button btnCancel;
    public Button btnContinue;
    /// <summary>
    /// Set from "OkFunc" in OnPush and called by DoUpgrade with an empty argument array.
    /// </summary>
    ICallable mUpgradeFunc;
    UnityScript.Lang.Array mArmArray = null;
    public override void Init()
    {
        base.Init();
        this.scrollView.Init();
        topMaskForRT.useTile = true;
        topMaskForRT.tile.spt = TextureMgr.instance().BackgroundSpt();
        topMaskForRT.tile.name = "ui_paper_bottom";
        bottomMaskForRT.useTile = true;
        bottomMaskForRT.tile.spt = TextureMgr.instance().BackgroundSpt();
        bottomMaskForRT.tile.name = "ui_paper_bottom";        
        this.titleTxt.txt = Data.getArString("Gear.UseRareEquipTitle");        
    }
    void InitScroll()
    {
        // Old rows are cleared first so a second push does not stack rows; a null array leaves the
        // view empty.
        this.scrollView.clearUIObject();
        if (this.mArmArray == null)
            return;
        ArmCancelSelectItem comp = null;
        for (var i = 0; i < this.mArmArray.length; i++)
        {
            // Each row is a clone of the listItem template, and its handlerDelegate points back at
            // this page.
            comp = MonoBehaviour.Instantiate(this.listItem) as ArmCancelSelectItem;
            comp.Init();
            comp.SetRowData(this.mArmArray[i]);
            comp.handlerDelegate = this;
            this.scrollView.addUIObject(comp);
        }
        this.scrollView.AutoLayout();
    }
    public override void OnPush(object _param)
    {
        if (_param == null)
            return;
        var hObj = _param as HashObject;
        var arr = hObj["DataArray"].Value as UnityScript.Lang.Array;
        mUpgradeFunc = hObj["OkFunc"].Value as ICallable;
        // The continue handler is wired before the null check, so it works even when no array came
        // in.
        btnContinue.OnClick = new Action(DoUpgrade);
        this.mArmArray = arr;
        // Without an array, no rows are built and the cancel button and texts keep their previous
        // values.
        if (this.mArmArray == null)
            return;
        this.InitScroll();
        this.btnCancel.OnClick = new Action(this.OnCancel);
        this.btnCancel.txt = Data.getArString("Common.UnSelect");
        this.btnContinue.txt = Data.getArString("Gear.Upgrade");
        this.titleDesc.txt = Data.getArString("Gear.RareUpgradeTip");
    }

    void OnCancel()
    {
        close();        
        MenuMgr.instance.sendNotification("CancelRareGears", null);       
    }
    public override void Update()
    {
        base.Update();        
        this.scrollView.Update();
    }
    void DoUpgrade()
    {
        // The menu closes before the callback runs; with no callable it only closes.
        close();
        if (this.mUpgradeFunc != null)
            this.mUpgradeFunc.Call(new object[0]);
    }

    void UpdateArmContent()
    {

    }

    public override void DrawItem()
    {
        this.scrollViewBg.Draw();
        this.scrollView.Draw();     
        // The masks are drawn after the scroll view, so they paint over rows that scroll past its
        // top and bottom edges.
        this.topMaskForRT.Draw();
        this.bottomMaskForRT.Draw();
        this.titleTxt.Draw();
        this.titleDesc.Draw();        
        this.btnCancel.Draw();
        this.btnContinue.Draw();
    }

    void menuLeftHandler() { }
    public override void OnPopOver() => this.scrollView.Clear();
}
