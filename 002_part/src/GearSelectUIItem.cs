/*
 * Gear card for the selection list. It extends GearInfoPanel with a header, a footer, a lock
 * button and a select toggle. It talks to its menu only through toggleCallback, which gets (arm,
 * selected) when the toggle changes, and showToggleCallback, which decides whether an unselected
 * toggle is drawn. Locked arms never show the toggle. The lock button sends a request and updates
 * the local lock state and button image when the reply arrives.
 */
using fortress;

[System.Serializable]
public class GearSelectUIItem : GearInfoPanel
{
	public Button btnLock;
    public ToggleButton toggleSelect;

    public Label labelFooter;
    public Label labelHeader;

    public Boo.Lang.ICallable toggleCallback;
    public Boo.Lang.ICallable showToggleCallback;
    public Boo.Lang.ICallable lockCallback;
 
    public override void Init()
    {
        base.Init();
        // List cards hide the description background that the preview panel shows.
        this.SetShowBg(false);

        btnLock.OnClick = new System.Action(delegate
        {
            OnLockGear();
        });

        // Forwarded only when a callback is set; arm is read at the moment the toggle changes.
        toggleSelect.valueChangedFunc2 = delegate(ToggleButton toggle, bool selected) {
            if (toggleCallback != null)
	            this.toggleCallback.Call(new object[] { arm, selected });
        };
    }

    public virtual void SetArm(Arm arm)
    {
        // A count of 1 means no "X" suffix. The toggle starts from GearExchangeMan's state for
        // this GDSID and PlayerID.
        base.SetArm(arm, 1);
        this.toggleSelect.selected = GearExchangeMan.Instance()
                .IsGearSelected(arm.GDSID, arm.PlayerID);
        UpdateLockButton();
    }

    public override void Update()
    {
        
    }

    /// <summary>
    /// Releases only the star; the base version also releases the legendary frame.
    /// </summary>
    public override void DestroyResource()
    {
        this.star.OnPopOver();
    }

    public override void OnPopOver()
    {
        this.DestroyResource();
    }

    protected override void DrawItem()
    {

        this.labelHeader.Draw();
        base.DrawItem();


        this.btnLock.Draw();
        // Locked arms never show the toggle. A selected toggle is always drawn; an unselected one
        // asks the menu first. showToggleCallback is called without a null check, so it must be
        // set before drawing.
        if (!this.arm.Locked)
        {
		    if (toggleSelect.selected)
		    {
                toggleSelect.Draw();
            }
            else if ((bool)this.showToggleCallback.Call(new object[] { arm }))
            {
                toggleSelect.Draw();
            }
        }
        this.labelFooter.Draw();
    }

    public virtual bool IsSelected
    {
	    get { return this.toggleSelect.selected; }
    }

    void UpdateLockButton()
    {
        // The lock image follows arm.Locked and is loaded from the gear texture path.
        string imgName = "title_unlock_1";
        if (this.arm.Locked)
            imgName = "title_lock_1";
        this.btnLock.mystyle.normal.background = TextureMgr.instance().LoadTexture(imgName, TexturePath.GEAR);
    }

    void OnLockGear()
    {
        var hash = new System.Collections.Hashtable();
        // The request is keyed by PlayerID and asks for the opposite of the current state: "lock"
        // 1 locks, 0 unlocks.
        hash.Add("uniqId", arm.PlayerID);
        if (!arm.Locked)
        {
            hash.Add("lock", 1);
        }
        else
        {
            hash.Add("lock", 0);
        }
        // The local flag changes only when the server replies; locking also clears the selection,
        // and the menu is told through toggleCallback since setting selected does not call it.
        UnityNet.ReqGearLockEquip(hash, delegate(HashObject result) {
            arm.Locked = !arm.Locked;
		    if (arm.Locked)
		    {
                bool wasSelected = this.toggleSelect.selected;
                this.toggleSelect.selected = false;
                if (wasSelected && toggleCallback != null)
                    this.toggleCallback.Call(new object[] { arm, false });
		    }
            UpdateLockButton();
        }, null);
    }
}
