/*
 * Shows one knight's gear panel: five equipment slots, avatar, name, stat labels and an experience
 * bar, plus a popup tip for a clicked arm. A knight arrives through SetRowData (a boxed knight id)
 * or SetUIData (a Knight), and the Data setter fills the stat labels and the slots from it. Init
 * must run before any data is set, and RegisterGesture before gestures reach the panel. Draw
 * recomputes the screen rect each frame for gesture hit tests, and Update re-enables the panel and
 * the menu tabs once the tip is hidden. OnClear or OnPopOver must run at teardown to unregister
 * from GestureManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class GearKnightInfoMenu : ListItem, ITouchable, GestureReceiver {
    public KnightInfoEquipItem prefabEquipItem;
    public KnightInfoEquipItem prefabEquipItem1;
    public KnightInfoEquipItem prefabEquipItem2;
    public KnightInfoEquipItem prefabEquipItem3;
    public KnightInfoEquipItem prefabEquipItem4;
    public Label knightBackground;
    public Label underLineLabel;
    public GeneralIcon knightAvatar;
    public Label knightName;
    public Label knightPropLevel;
    public Label knightPropAttack;
    public Label knightPropLife;
    public Label knightPropTroopLimit;
    public Label knightPropTacticalLead;
    public ProgressBar knightExpProgress;
    public Label knightExpLabel;
    public Button gotoExpBtn;
    public Label[] knightPropExtras;
    private readonly int PropMaxExtraCnt;
    private readonly int EquipMaxCnt;
    private object data;
    private MulticastDelegate touchableActivated;
    private ICallable receiverActivated;
    private Rect screenAbsoluteRect;
    [HideInInspector]
    public ICallable OnLongPressedDelegate;
    [HideInInspector]
    public ICallable OnLongPressReleasedDelegate;
    public GearInformationTip tip;
    /// <summary>
    /// Wraps the inspector-assigned tip; InitTip points its tip field at the same object, so
    /// gearTip.tip and tip are one instance.
    /// </summary>
    private GearArmTip gearTip;
    public GearKnightInfoMenu()
    {
        PropMaxExtraCnt = 2;
        EquipMaxCnt = 5;
    }

    /// <summary>
    /// Forwards to gearTip, so it throws if called before Init has created it.
    /// </summary>
    public virtual bool CheckIsShowTip()
    {
        return gearTip.IsShowTip();
    }

    /// <summary>
    /// Order matters: the equip items and the tip must exist before the click and draw handlers can
    /// use them. The 0.5 progress value is only a placeholder until SetKnightInfo overwrites it
    /// with real experience.
    /// </summary>
    public override void Init()
    {
        GearKnightInfoMenu self = this;
        base.Init();
        knightExpProgress.Init();
        knightExpProgress.SetCurValue(0.5f);
        self.InitBackground();
        self.InitEquipItems();
        self.InitTip();
        self.RegisterGUIEvents();
        self.LocalizeWords();
        self.InitVariables();
        self.ShowKnightVolatiteProps(false);
    }

    private void InitVariables()
    {
    }

    private void InitBackground()
    {
        GearSysHelpUtils.SetLabelTexture(knightBackground, "Brown_Gradients", TexturePath.DECORATION);
    }

    /// <summary>
    /// Each slot gets a fixed index from 0 to 4 that matches the armor type chosen in
    /// GetKnightArmByIndex. All five share OnClickEquipItem, which receives the clicked icon as its
    /// argument.
    /// </summary>
    private void InitEquipItems()
    {
        prefabEquipItem.Init();
        prefabEquipItem1.Init();
        prefabEquipItem2.Init();
        prefabEquipItem3.Init();
        prefabEquipItem4.Init();
        prefabEquipItem.SetIndexInList(0);
        prefabEquipItem1.SetIndexInList(1);
        prefabEquipItem2.SetIndexInList(2);
        prefabEquipItem3.SetIndexInList(3);
        prefabEquipItem4.SetIndexInList(4);
        prefabEquipItem.SetClickItemIcon((ICallable)new CompilerGenerated.ObjectCallable(OnClickEquipItem));
        prefabEquipItem1.SetClickItemIcon((ICallable)new CompilerGenerated.ObjectCallable(OnClickEquipItem));
        prefabEquipItem2.SetClickItemIcon((ICallable)new CompilerGenerated.ObjectCallable(OnClickEquipItem));
        prefabEquipItem3.SetClickItemIcon((ICallable)new CompilerGenerated.ObjectCallable(OnClickEquipItem));
        prefabEquipItem4.SetClickItemIcon((ICallable)new CompilerGenerated.ObjectCallable(OnClickEquipItem));
    }

    /// <summary>
    /// Asks the tip to show a comparison from now on. OnClickEquipItem switches comparison off
    /// again on its own tip before showing an arm.
    /// </summary>
    public virtual void OnSelect()
    {
        tip.CompareRequire = true;
    }

    private void InitTip()
    {
        gearTip = new GearArmTip();
        gearTip.tip = tip;
        gearTip.Init();
    }

    private void LocalizeWords()
    {
        gotoExpBtn.txt = fortress.Data.getArString("Common.PlusExp_button");
    }

    private void RegisterGUIEvents()
    {
        gotoExpBtn.OnClick = ((MulticastDelegate)(new CompilerGenerated.VoidCallable(OnClickGotoExpBtn)));
    }

    /// <summary>
    /// Not called from Init; the owner must call it to receive gestures, and UnregisterGesture in
    /// OnClear and OnPopOver undoes it.
    /// </summary>
    public virtual void RegisterGesture()
    {
        GestureManager.Instance().RegistReceiver(this);
        GestureManager.Instance().RegistTouchable(this);
    }

    private void UnregisterGesture()
    {
        GestureManager.Instance().RemoveReceiver(this);
        GestureManager.Instance().RemoveTouchable(this);
    }

    /// <summary>
    /// A disabled panel is still painted on Repaint events but handles no other GUI events, so it
    /// stays visible while the tip has focus.
    /// </summary>
    public override int Draw()
    {
        GearKnightInfoMenu self = this;
        if (null == ((object)this)) {
            return default(int);
        }
        if (!disabled || disabled && Event.current.type == EventType.Repaint) {
            // The screen rect and gesture callbacks are refreshed before drawing, so hit tests use
            // this frame's position.
            prot_calcScreenRect();
            self.Local2ScreenRect();
            self.UpdateGestures();
            GUI.BeginGroup(rect);
            // Children are drawn inside the group, so their rects are relative to this panel's
            // rect.
            prefabEquipItem.Draw();
            prefabEquipItem1.Draw();
            prefabEquipItem2.Draw();
            prefabEquipItem3.Draw();
            prefabEquipItem4.Draw();
            knightBackground.Draw();
            underLineLabel.Draw();
            knightAvatar.Draw();
            knightName.Draw();
            knightPropLevel.Draw();
            knightPropAttack.Draw();
            knightPropLife.Draw();
            knightPropTroopLimit.Draw();
            knightPropTacticalLead.Draw();
            knightExpProgress.Draw();
            knightExpLabel.Draw();
            gotoExpBtn.Draw();
            if (!RuntimeServices.EqualityOperator(null, knightPropExtras)) {
                int i = 0;
                for (; i < knightPropExtras.Length; i++) {
                    knightPropExtras[i].Draw();
                }
            }
            GUI.EndGroup();
        }
        // The tip is drawn outside the group and after the panel, so it is not clipped by the
        // panel and is painted on top of it.
        self.DrawTip();
        return default(int);
    }

    private void DrawTip()
    {
        if (!RuntimeServices.EqualityOperator(null, gearTip)) {
            gearTip.Draw();
        }
    }

    /// <summary>
    /// The equip items update every frame, and so does the tip.
    /// </summary>
    public override void Update()
    {
        prefabEquipItem.Update();
        prefabEquipItem1.Update();
        prefabEquipItem2.Update();
        prefabEquipItem3.Update();
        prefabEquipItem4.Update();
        gearTip.Update();
        GearMenu menu = (MenuMgr.getInstance().GetCurMenu() as GearMenu);
        // Both checks look at the same tip object. Once it is hidden, tabs and the panel are
        // enabled again, even if OnClickEquipItem did not close it.
        if (menu != null && !gearTip.tip.visible) {
            menu.SetEnableTabClick(true);
        }
        if (!tip.isVisible()) {
            SetDisabled(false);
        }
    }

    /// <summary>
    /// Closes any open tip and drops gesture registration, but unlike OnPopOver does not destroy
    /// the panel.
    /// </summary>
    public override void OnClear()
    {
        GearKnightInfoMenu self = this;
        prefabEquipItem.OnClear();
        prefabEquipItem1.OnClear();
        prefabEquipItem2.OnClear();
        prefabEquipItem3.OnClear();
        prefabEquipItem4.OnClear();
        if (!RuntimeServices.EqualityOperator(null, gearTip)) {
            gearTip.OnPopOver();
        }
        self.UnregisterGesture();
    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
    }

    /// <summary>
    /// The row value must be a boxed int knight id. If GearKnights has no such knight, the lookup
    /// result goes to the Data setter as it is.
    /// </summary>
    public override void SetRowData(object data)
    {
        int knightId = RuntimeServices.UnboxInt32(data);
        Knight knight = GearManager.Instance().GearKnights.GetKnight(knightId);
        Data = knight;
    }

    public virtual void SetUIData(object data)
    {
        Data = data;
    }

    /// <summary>
    /// The setter fills the stat labels and the equipment slots from the new Knight. A null value
    /// goes to NullKnightData, which is empty, so the previous display stays on screen.
    /// </summary>
    public virtual object Data {
        [DuckTypedAttribute]
        get {
            return data;
        }
        set {
            GearKnightInfoMenu self = this;
            data = value;
            if (RuntimeServices.EqualityOperator(null, data)) {
                self.NullKnightData();
                return;
            }
            Knight knight = (data as Knight);
            SetKnightInfo(knight);
            self.SetEquipItems(knight);
        }
    }

    private void NullKnightData()
    {
    }

    /// <summary>
    /// Attack, life, troop and tactical labels are hidden whenever the value is zero or negative.
    /// The second argument to SetKnightProp is passed through unchanged.
    /// </summary>
    public virtual void SetKnightInfo(Knight info)
    {
        GearKnightInfoMenu self = this;
        knightAvatar.InitKnightData(info);
        knightName.txt = GeneralHelper.getKnightShowName(info.Name, GameMain.instance().getCityOrderWithCityId(info.CityID));
        GearSysHelpUtils.SetKnightProp(knightPropLevel, 0, info.Level);
        int attack = GearManager.Instance().GetKnightAttack(info, null);
        int life = GearManager.Instance().GetKnightLife(info, null);
        if (attack > 0) {
            knightPropAttack.SetVisible(true);
            GearSysHelpUtils.SetKnightProp(knightPropAttack, 1, attack);
        } else {
            knightPropAttack.SetVisible(false);
        }
        if (life > 0) {
            knightPropLife.SetVisible(true);
            GearSysHelpUtils.SetKnightProp(knightPropLife, 2, life);
        } else {
            knightPropLife.SetVisible(false);
        }
        int troop = GearManager.Instance().GetKnightTroop(info);
        if (troop > 0) {
            knightPropTroopLimit.SetVisible(true);
            GearSysHelpUtils.SetKnightProp(knightPropTroopLimit, 3, troop);
        } else {
            knightPropTroopLimit.SetVisible(false);
        }
        int tacticalLead = General.instance().GetTacticalCapacity(info.KnightID);
        if (tacticalLead > 0) {
            knightPropTacticalLead.SetVisible(true);
            GearSysHelpUtils.SetKnightProp(knightPropTacticalLead, 11, tacticalLead);
        } else {
            knightPropTacticalLead.SetVisible(false);
        }
        self.SetKnightVolatiteProps(info);
        // Element 0 of the result is read as the current experience and element 2 as the
        // experience needed; for 300 and 1200 the label reads "300/1200" and the bar fills to
        // 0.25.
        UnityScript.Lang.Array expInfo = General.instance().calcExpLvl(Convert.ToString(info.KnightID));
        int curExp = fortress.Global.INT32(expInfo[0]);
        int nextExp = fortress.Global.INT32(expInfo[2]);
        // Sets up the bar for the range 0 to 1, so the fill value below must be a ratio.
        knightExpProgress.Init(null, 0, 1f);
        knightExpLabel.txt = ((curExp).ToString() + "/") + ((nextExp).ToString());
        // Converting to float first makes the division a float division; an integer division would
        // give 0 for any partial progress.
        float curExpValue = UnityScript.Lang.UnityBuiltins.parseFloat(curExp);
        knightExpProgress.SetCurValue(curExpValue / nextExp);
    }

    /// <summary>
    /// Indexes 0 and 1 directly, so knightPropExtras must hold at least two labels. Init keeps
    /// these labels hidden.
    /// </summary>
    private void SetKnightVolatiteProps(Knight info)
    {
        GearSysHelpUtils.SetKnightProp(knightPropExtras[0], 3, info.Level);
        GearSysHelpUtils.SetKnightProp(knightPropExtras[1], 3, info.Level);
    }

    private void ShowKnightVolatiteProps(bool show)
    {
        if (!RuntimeServices.EqualityOperator(null, knightPropExtras)) {
            int i = 0;
            for (; i < knightPropExtras.Length; i++) {
                knightPropExtras[i].SetVisible(show);
            }
        }
    }

    /// <summary>
    /// With a non-empty Arms array each slot gets whatever GetArm returns for its type, which may
    /// itself be null.
    /// </summary>
    private void SetEquipItems(Knight info)
    {
        GearKnightInfoMenu self = this;
        // With an empty Arms array every slot is cleared to null.
        if (info.Arms.Length == 0) {
            prefabEquipItem.Data = null;
            prefabEquipItem1.Data = null;
            prefabEquipItem2.Data = null;
            prefabEquipItem3.Data = null;
            prefabEquipItem4.Data = null;
            return;
        }
        prefabEquipItem.Data = self.GetKnightArmByIndex(info, 0);
        prefabEquipItem1.Data = self.GetKnightArmByIndex(info, 1);
        prefabEquipItem2.Data = self.GetKnightArmByIndex(info, 2);
        prefabEquipItem3.Data = self.GetKnightArmByIndex(info, 3);
        prefabEquipItem4.Data = self.GetKnightArmByIndex(info, 4);
    }

    /// <summary>
    /// Slot order is Sword, Pants, Helmet, Shield, Armer for indexes 0 to 4. Any other index
    /// returns null.
    /// </summary>
    private Arm GetKnightArmByIndex(Knight info, int index)
    {
        Arm ret = null;
        switch (index) {
        case 0: {
            ret = info.GetArm(Constant.ArmType.Sword);
            break;
        }
        case 1: {
            ret = info.GetArm(Constant.ArmType.Pants);
            break;
        }
        case 2: {
            ret = info.GetArm(Constant.ArmType.Helmet);
            break;
        }
        case 3: {
            ret = info.GetArm(Constant.ArmType.Shield);
            break;
        }
        case 4: {
            ret = info.GetArm(Constant.ArmType.Armer);
            break;
        }
        }
        return ret;
    }

    /// <summary>
    /// Works as a toggle. A click on an empty slot while a fully opened tip is showing closes it
    /// and enables the panel and tabs again. A click on an arm while no tip is showing opens the
    /// tip and locks the panel and tabs. A click on an arm while the tip is open does nothing.
    /// </summary>
    private void OnClickEquipItem(object param)
    {
        KnightItemIcon item = (param as KnightItemIcon);
        GearMenu menu = null;
        if (null == item || RuntimeServices.EqualityOperator(null, item.Data)) {
            if (!RuntimeServices.EqualityOperator(null, gearTip) && gearTip.IsShowTip() && gearTip.IsInFinish()) {
                menu = (MenuMgr.getInstance().GetCurMenu() as GearMenu);
                if (menu != null) {
                    menu.SetEnableTabClick(true);
                }
                SetDisabled(false);
                gearTip.CloseTip();
                return;
            }
        }
        if (!RuntimeServices.EqualityOperator(null, gearTip) && !gearTip.IsShowTip()) {
            // A slot whose data is not an Arm yields null and the click is ignored.
            Arm arm = (item.Data as Arm);
            if (RuntimeServices.EqualityOperator(null, arm)) {
                return;
            }
            // The panel is disabled while the tip is open; Update or the closing branch above
            // enables it again.
            SetDisabled(true);
            gearTip.SetIsShowCompare(false);
            gearTip.ShowTip(arm);
            menu = (MenuMgr.getInstance().GetCurMenu() as GearMenu);
            if (menu != null) {
                menu.SetEnableTabClick(false);
            }
        }
    }

    /// <summary>
    /// Takes the knight id from GearData.CurrentKnight, not from the knight this panel displays.
    /// The id is sent under the key "kid".
    /// </summary>
    private void OnClickGotoExpBtn()
    {
        int knightId = GearData.Instance().CurrentKnight.KnightID;
        Hash param = new Hash();
        param.Add("kid", knightId);
        MenuMgr.instance.PushMenu("GenExpBoostMenu", param, "trans_pop");
    }

    /// <summary>
    /// Inside the group, GUI point (0,0) is the panel's top-left corner, so converting it gives the
    /// panel's screen position. The group is closed at once so it does not affect later drawing.
    /// </summary>
    private void Local2ScreenRect()
    {
        GUI.BeginGroup(rect);
        Vector2 screenPoint = GUIUtility.GUIToScreenPoint(new Vector2(0, 0));
        GUI.EndGroup();
        screenAbsoluteRect.x = screenPoint.x;
        screenAbsoluteRect.y = screenPoint.y;
        screenAbsoluteRect.width = rect.width;
        screenAbsoluteRect.height = rect.height;
    }

    /// <summary>
    /// Gives the rect computed in Draw, so it is stale until the first Draw has run.
    /// </summary>
    public override Rect GetAbsoluteRect()
    {
        return screenAbsoluteRect;
    }

    public override string GetName()
    {
        return String.Empty;
    }

    public override bool IsVisible()
    {
        return visible;
    }

    [DuckTypedAttribute]
    public override object GetTag()
    {
        return null;
    }

    /// <summary>
    /// The fixed depth value given to GestureManager for this panel.
    /// </summary>
    public override int GetZOrder()
    {
        return 10;
    }

    public override void SetTouchableActiveFunction(MulticastDelegate activated)
    {
        touchableActivated = activated;
    }

    public virtual void SetReceiverActiveFunction(ICallable activated)
    {
        receiverActivated = activated;
    }

    /// <summary>
    /// Runs every Draw, passing this panel to whatever callbacks GestureManager installed through
    /// the two setters.
    /// </summary>
    private void UpdateGestures()
    {
        if (touchableActivated != null) {
            touchableActivated.DynamicInvoke(new object[] {this});
        }
        if (!RuntimeServices.EqualityOperator(receiverActivated, null)) {
            receiverActivated.Call(new object[] {this});
        }
    }

    public virtual void OnGesture(GestureManager.GestureEventType type, List<ITouchable> touchables, object t)
    {
    }

    /// <summary>
    /// Reports only the first touch, and only in its Began phase; every other phase, or no touch at
    /// all, gives false.
    /// </summary>
    private bool IsTouched()
    {
        bool pressed = false;
        if (Input.touchCount > 0) {
            Touch touch = Input.touches[0];
            if (touch.phase == TouchPhase.Began) {
                pressed = true;
            } else {
                if (touch.phase == TouchPhase.Canceled) {
                    pressed = false;
                }
            }
        }
        return pressed;
    }

    /// <summary>
    /// Releases every child control, unregisters from gestures and then destroys this panel, so it
    /// must not be used afterwards.
    /// </summary>
    public override void OnPopOver()
    {
        GearKnightInfoMenu self = this;
        prefabEquipItem.OnPopOver();
        prefabEquipItem1.OnPopOver();
        prefabEquipItem2.OnPopOver();
        prefabEquipItem3.OnPopOver();
        prefabEquipItem4.OnPopOver();
        knightBackground.OnPopOver();
        underLineLabel.OnPopOver();
        knightAvatar.OnPopOver();
        knightName.OnPopOver();
        knightPropLevel.OnPopOver();
        knightPropAttack.OnPopOver();
        knightPropLife.OnPopOver();
        knightPropTroopLimit.OnPopOver();
        knightPropTacticalLead.OnPopOver();
        knightExpProgress.OnPopOver();
        knightExpLabel.OnPopOver();
        gotoExpBtn.OnPopOver();
        self.UnregisterGesture();
        UIObject.TryDestroy(this);
    }
}
