/// <summary>
/// Wraps a GearInformationTip and tracks whether its opening animation has completed. Init wires
/// the tip's line and scale animation callbacks: either in-finish sets the flag read by IsInFinish,
/// and either out-finish hides the tip and frees its resources. ShowTip and CloseTip reset the
/// flag, and CloseTip also sets the shared GearInformationTip.EquipID to -1.
/// </summary>
[System.Serializable]
public class GearArmTip
{
    public GearInformationTip tip;
    private bool isInFinish;
    public virtual void Init()
    {
        tip.Init();
        tip.SetVisible(false);
        tip.OnLineInFinish = OnInFinish;
        tip.OnLineOutFinish = OnOutFinish;
        tip.OnScaleInFinish = OnScaleInFinish;
        tip.OnScaleOutFinish = OnScaleOutFinish;
        this.isInFinish = false;
    }
    public virtual bool IsShowTip()
    {
        return tip.isVisible();
    }
    public virtual void UpdateTip(Arm _arm)
    {
        tip.TheArm = _arm;
    }
    public virtual void ShowTip(Arm arm)
    {
        tip.Show();
        tip.SetVisible(true);
        tip.TheArm = arm;
        this.isInFinish = false;
    }
    /// <summary>
    /// Swaps the shown arm without calling Show or resetting the in-finish flag, so an already
    /// opened tip stays in its finished state.
    /// </summary>
    public virtual void ChangeTip(Arm arm)
    {
        tip.SetVisible(true);
        tip.TheArm = arm;
    }
    public virtual void SetIsShowCompare(bool show)
    {
        tip.SetIsShowCompare(show);
    }
    public virtual void CloseTip()
    {
        tip.Hide();
        GearInformationTip.EquipID = -1;
        this.isInFinish = false;
    }
    public virtual bool IsInFinish()
    {
        return isInFinish;
    }
    protected virtual void OnInFinish()
    {
        this.isInFinish = true;
    }
    protected virtual void OnOutFinish()
    {
        tip.SetVisible(false);
        tip.DestroyResource();
    }

    protected virtual void OnScaleInFinish()
    {
        this.isInFinish = true;
    }
    
    protected virtual void OnScaleOutFinish()
    {
        tip.SetVisible(false);
        tip.DestroyResource();
    }

    public virtual void Draw()
    {
        tip.Draw();
    }
    public virtual void OnPopOver()
    {
        tip.OnPopOver();
    }
    public virtual void Update()
    {
        tip.Update();
    }
}
