/*
 * Pop-up where the player picks which owned gears of one kind go into an exchange. OnPush expects
 * a Hashtable with "piece" (a Piece) and "callback". It loads all arms with the piece's id, seeds
 * the selected set from GearExchangeMan, and builds one GearSelectUIItem per arm. Items report
 * toggles through SelectGearCallback, which updates the set and the requirement label, and ask
 * ShowToggleCallback whether to draw an unselected toggle. On pop, the PlayerIDs of selected items
 * are sent to the callback together with the piece id.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using fortress;

[System.Serializable]
public class GearSelectMenu : PopMenu, IEventHandler
{
    public GearSelectUIItem gearInfoPanelPrefab;
    public ScrollView scrollView;
    public Label scrollBg;

    public Button btnOK;
    public Label labelRequire;

    private List<Arm> arms;
    private Piece piece;
    private Boo.Lang.ICallable callback;
    /// <summary>
    /// Holds the PlayerIDs of selected gears; being a set, adding the same id twice still counts
    /// once.
    /// </summary>
    private HashSet<int> selectedGears;

    public override void Init()
    {
        base.Init();
        scrollView.Init();
        this.title.txt = Data.getArString("GearExchange.ExchangeTitle");
        this.btnOK.txt = Data.getArString("Common.OK_Button");
    }

    public override void OnPush(object param)
    {
        Hashtable hash = param as Hashtable;
        // The as-casts give null for a missing key or a wrong type, and piece.id is read right
        // after.
        this.piece = hash["piece"] as Piece;
        this.callback = hash["callback"] as Boo.Lang.ICallable;
        this.arms = GearManager.Instance()
            .GearWeaponry.GetAllArmsByGId(piece.id, false);

        // Must run before PopulateUI, because UpdateRequireLabel and ShowToggleCallback read
        // selectedGears.
        this.PopulateSelectedGears();
        // OK only pops the menu; the selection reaches the caller through OnPop.
        this.btnOK.OnClick = new System.Action(delegate
        {
            MenuMgr.getInstance().PopMenu(string.Empty);
        });
        this.PopulateUI();
    }

    public override void OnPop()
    {
        // Send back the renewed gear event list to the parent menu.
        var gotGears = new List<int>();
        // Pairs each arm with the scroll item at the same index and reads each item's toggle
        // state, not selectedGears.
        for (var i = 0; i < arms.Count; i++)
        {
            var arm = arms[i];
            var item = this.scrollView.getUIObjectAt(i) as GearSelectUIItem;
            if (item.IsSelected)
                gotGears.Add(arm.PlayerID);
        }
        // The callback receives two arguments: the piece id, then the list of selected PlayerIDs.
        this.callback.Call(new object[] { this.piece.id, gotGears });
        // disable the close button since the btOK already close the poupmenu
        if (btnClose != null) btnClose.SetDisabled(true);
    }

    public override void Update()
    {
        this.scrollView.Update();
    }

    private void PopulateUI()
    {
        this.UpdateRequireLabel();
        this.scrollView.clearUIObject();
        GearSelectUIItem item = null;
        foreach (Arm arm in this.arms)
        {
            if (arm == null)
                continue;
            
            item = UnityEngine.Object.Instantiate(this.gearInfoPanelPrefab) as GearSelectUIItem;
            item.Init();
            item.handlerDelegate = this;
            item.SetArm(arm);
            item.toggleCallback = new CallableAdapter(delegate(object[] args) {
                this.SelectGearCallback((Arm)args[0], (bool)args[1]);
                return null;
            });
            item.showToggleCallback = new CallableAdapter(delegate(object[] args) {
                return this.ShowToggleCallback((Arm)args[0]);
            });
            this.scrollView.addUIObject(item);
        }
        this.scrollView.AutoLayout();
        this.scrollView.MoveToTop();
    }

    public virtual void DestroyResource()
    {
        this.scrollView.Clear();
    }

    public override void OnPopOver()
    {
        this.DestroyResource();
    }

    public override void DrawItem()
    {
        if (!this.visible)
            return;
        this.scrollBg.Draw();
        this.scrollView.Draw();
        this.btnOK.Draw();
        this.labelRequire.Draw();
    }

    /// <summary>
    /// While disabled, only Repaint events pass, so input is ignored but the menu still draws. The
    /// close button is drawn only when OutRectClose is false.
    /// </summary>
    public override int Draw()
    {
        if (!this.visible)
            return -1;

        if (disabled && UnityEngine.Event.current.type != UnityEngine.EventType.Repaint)
        {
            return 0;
        }

        DrawMask();

        UnityEngine.GUI.BeginGroup(rect);
        {
            DrawBackground();
            DrawTitle();

            DrawItem();

            frameLabel.Draw();
            DrawCoverFrame();
            if (!OutRectClose)
                btnClose.Draw();
        }
        UnityEngine.GUI.EndGroup();

        return -1;
    }

    private void SelectGearCallback(Arm arm, bool selected)
    {
        if (selected)
            this.selectedGears.Add(arm.PlayerID);
        else
            this.selectedGears.Remove(arm.PlayerID);
        this.UpdateRequireLabel();
    }

    /// <summary>
    /// A selected gear always shows its toggle so it can be cleared; others show it only while the
    /// count is below the need. For example, with need 2 and {7, 9} selected, gear 7 shows a toggle
    /// but gear 12 does not until one is cleared.
    /// </summary>
    private bool ShowToggleCallback(Arm arm)
    {
        if (this.selectedGears.Contains(arm.PlayerID))
            return true;

        return this.selectedGears.Count < this.piece.need;
    }

    private void PopulateSelectedGears()
    {
        this.selectedGears = new HashSet<int>();
        var selectedList = GearExchangeMan.Instance()
            .GetSelectedGears(this.piece.id);
        foreach (int playerId in selectedList)
            this.selectedGears.Add(playerId);
    }

    /// <summary>
    /// For example, need 3 with 1 selected gives "&lt;requirement&gt; 1/3" with the 1 in a color
    /// tag; with 3 selected it gives "&lt;requirement&gt; 3/3".
    /// </summary>
    private void UpdateRequireLabel()
    {
        string label = Data.getArString("Museum.requirement");
        label = label + " ";
        if (this.selectedGears.Count < this.piece.need)
            label = label + "<color=#ff0000ff>" + this.selectedGears.Count + "</color>";
        else 
		    label = label + this.selectedGears.Count;
        label = label + "/" + this.piece.need;
        this.labelRequire.txt = label;
    }

    public override void handleItemAction(string action, System.Object param)
    {

    }

    /// <summary>
    /// Wraps a delegate as a Boo ICallable, the type of GearSelectUIItem's callback fields, and
    /// passes the args array through unchanged.
    /// </summary>
    private class CallableAdapter : Boo.Lang.ICallable
    {
        private readonly Func<object[], object> func;

        public CallableAdapter(Func<object[], object> func)
        {
            this.func = func;
        }

        public object Call(object[] args)
        {
            return this.func(args);
        }
    }
}
