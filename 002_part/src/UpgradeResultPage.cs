/*
 * Overlay shown after an arm upgrade that lists the skills in an index range of the arm and the
 * might gained. Init must run first to store the parent page that close later re-enables. SetData
 * locks the current ArmMenu's tabs and scrolling, adds a cloned GearSkillItem for each non-empty
 * skill, sets the texts, restarts the fade and binds OK to close. Update raises mAlpha every
 * frame, and Draw applies it as the GUI alpha around the group.
 */
using System;
using Boo.Lang.Runtime;

[System.Serializable]
public class UpgradeResultPage : UIObject, IEventHandler
{
    public Label titleBg;
    public Label holeBg;
    public Label desc;
    public Label resultBg;
    public Label mightTxt;
    public Label might;
    public Button okBtn;
    private Arm mArm;
    private int mStart;
    private int mEnd;
    private int mMight;
    /// <summary>
    /// Update only ever enables okBtn once this is true; it never disables the button again. Init
    /// resets this flag to false.
    /// </summary>
    public bool CouldClose = false;
    public ScrollView scrollView;
    public Label scrollBg;
    public GearSkillItem skillItem;
    private float mAlpha;
    public float alphaSpeed;
    GearArmLevelUpgrade parentPage;

    public override void Update()
    {
        if (CouldClose)
            (okBtn as UIObject).SetDisabled(false);

        // mAlpha grows by alphaSpeed per second and is never clamped. At an alphaSpeed of 2 it
        // reaches 1 after 0.5 s.
        mAlpha += alphaSpeed * UnityEngine.Time.deltaTime;

        scrollView.Update();
    }

    /// <summary>
    /// Undoes the locks that SetData applies: it re-enables the ArmMenu's tabs and scrolling and
    /// the parent page, then hides the overlay.
    /// </summary>
    void close()
    {
        ArmMenu Arm_menu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
        if (Arm_menu != null)
        {
            Arm_menu.SetEnableTabClick(true);
            Arm_menu.SetEnableScroll(true);
        }
        parentPage.SetDisabled(false);
        SetVisible(false);
    }

    public virtual void SetData(Arm _arm, int _beginIndex, int _endIndex, int _might)
    {
        ArmMenu Arm_menu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
        if (Arm_menu != null)
        {
            Arm_menu.SetEnableTabClick(false);
            Arm_menu.SetEnableScroll(false);
        }
        mArm = _arm;
        mStart = _beginIndex;
        mEnd = _endIndex;
        mMight = _might;

        scrollView.clearUIObject();
        GearSkillItem gearSkillItem = null;
        double[] operationArray = GearManager.Instance().CompareSkill(GearData.Instance().CurrentKnight.GetArm(this.mArm.Category), mArm);
        // The range is half-open, so mStart is included and mEnd is not. With 2 and 4, skills 2
        // and 3 are listed, and desc reports 2 even if one of them is null or NullSkillID and gets
        // skipped.
        for (int i = mStart; i < mEnd; ++i)
        {
            ArmSkill skill = this.mArm.ArmSkills[i];
            if (!RuntimeServices.EqualityOperator(skill, null) && skill.ID != Constant.Gear.NullSkillID)
            {
                // Each shown skill gets its own clone of the skillItem template, so the template
                // itself is never changed or added to the view.
                gearSkillItem = (GearSkillItem)UnityEngine.Object.Instantiate(skillItem);
                gearSkillItem.handlerDelegate = null;
                gearSkillItem.SetData(true, i, skill, mArm);
                gearSkillItem.BeginRotation();
                scrollView.addUIObject(gearSkillItem);
            }
        }

        scrollView.AutoLayout();
        // Boo addition concatenates here, so an mMight of 150 gives "+150".
        this.might.txt = (RuntimeServices.op_Addition("+", this.mMight));
        this.titleBg.txt = (fortress.Data.getArString("Gear.Congratuations"));
        this.mightTxt.txt = (fortress.Data.getArString("Gear.GainMight"));
        this.desc.txt = (fortress.Data.getArString("Gear.UpgradeResultTitle", new string[]{(this.mEnd - this.mStart).ToString()}));
        this.okBtn.txt = (fortress.Data.getArString("Common.OK_Button"));
        // Resetting mAlpha to 0 makes every SetData call fade the overlay in again from
        // transparent.
        mAlpha = 0;
        (this.okBtn as UIObject).OnClick = new Action(close);
    }

    public virtual void Init(GearArmLevelUpgrade _parent)
    {
        CouldClose = false;
        parentPage = _parent;
    }

    public override int Draw()
    {
        if (!visible)
        {
            return 0;
        }
        // Only the alpha of GUI.color changes: the current color is kept and its alpha is replaced
        // with mAlpha. color1 is just a zero-initialised carrier for that value.
        float originColorA = UnityEngine.GUI.color.a;
        UnityEngine.Color cacheColor1 = UnityEngine.GUI.color;
        UnityEngine.Color color1 = default(UnityEngine.Color);
        color1.a = mAlpha;
        cacheColor1.a = color1.a;
        UnityEngine.GUI.color = cacheColor1;
        UnityEngine.GUI.BeginGroup(rect);
        this.holeBg.Draw();
        this.titleBg.Draw();
        this.desc.Draw();
        this.resultBg.Draw();
        this.mightTxt.Draw();
        this.might.Draw();
        this.scrollBg.Draw();
        this.scrollView.Draw();
        this.okBtn.Draw();
        // The saved alpha is restored after drawing so that later GUI drawing is not faded.
        float aux = originColorA;
        UnityEngine.Color color2 = UnityEngine.GUI.color;
        color2.a = aux;
        UnityEngine.GUI.color = color2;
        UnityEngine.GUI.EndGroup();
        return 0;
    }
}
