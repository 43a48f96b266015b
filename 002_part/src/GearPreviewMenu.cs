/*
 * Pop-up that shows one Arm in detail: its own GearInfoPanel copy at the top and a scrolling list
 * of the arm's skills below. Init clones the panel prefab and disables its image button, so the
 * preview cannot push another preview. OnPush takes the Arm, gives it to the panel and rebuilds
 * the skill list. On pop, DestroyResource clears the list, then releases and destroys the panel
 * copy.
 */
using System;
using fortress;

[System.Serializable]
public class GearPreviewMenu : PopMenu, IEventHandler
{
    private Arm arm = null;
    public GearSkillItem skillItem;
    public GearInfoPanel gearInfoPanelPrefab;    
    public ScrollView scrollView;
    public Label scrollBg;
    private GearInfoPanel gearInfoPanel;

    public Label decorateWingLeft;
    public Label decorateWingRight;
    public Label description;
    public Label descBg;

    public override void Init()
    {
        base.Init();
        scrollView.Init();
        description.txt = Data.getArString("Gear.AdditionalProp");
        // Cloning leaves the prefab unchanged. Init and enableOpenPreview must be set before
        // OnPush calls SetArm, because SetArm reads the flag.
        gearInfoPanel = UnityEngine.Object.Instantiate(gearInfoPanelPrefab) as GearInfoPanel;
        gearInfoPanel.Init();
        gearInfoPanel.enableOpenPreview = false;
        gearInfoPanel.SetShowBg(true);
    }

    public override void OnPush(object param)
    {
        this.arm = param as Arm;
        gearInfoPanel.SetArm(arm, 1);
        this.SetScrollData(arm);
    }

    void SetScrollData(Arm arm)
    {
        this.scrollView.clearUIObject();
        GearSkillItem item = null;
        for (int skillIndex = 0; skillIndex < arm.ArmSkills.Count; skillIndex++)
        {
            // A skill is lit when its slot index is below StarLevel; for example, StarLevel 2
            // lights slots 0 and 1. Null or NullSkillID slots are skipped but still count toward
            // the index, so lighting follows slot position.
            bool activeLight = arm.StarLevel > skillIndex;
            ArmSkill skill = arm.ArmSkills[skillIndex];
            if (skill == null || skill.ID == Constant.Gear.NullSkillID)
               continue;
                  
            item = UnityEngine.Object.Instantiate(skillItem) as GearSkillItem;
            item.handlerDelegate = this;
            item.SetData(activeLight, skillIndex, skill, arm);
            this.scrollView.addUIObject(item);           
        }
        // Layout runs once, after every item is added, and the list then scrolls back to the top.
        this.scrollView.AutoLayout();
        this.scrollView.MoveToTop();
    }

    public virtual Arm TheArm {
        get { return this.arm; }
    }

    public virtual void DestroyResource()
    {
        this.scrollView.Clear();
        gearInfoPanel.OnPopOver();
        UIObject.TryDestroy(gearInfoPanel);
    }
    
    public override void OnPopOver() {
        this.DestroyResource();
    }

    /// <summary>
    /// Uses the same guards as GearInfoPanel.Draw, so nothing is drawn until OnPush has set an arm
    /// with skills.
    /// </summary>
    public override void DrawItem()
    {
        if (!this.visible)
            return;

        if (this.arm == null)
            return;
        
        if (this.arm.ArmSkills == null)
            return;
        
        gearInfoPanel.Draw();
        this.descBg.Draw();
        this.description.Draw();
        this.decorateWingLeft.Draw();
        this.decorateWingRight.Draw();
        this.scrollBg.Draw();
        this.scrollView.Draw();
    }

    public override void Update()
    {
        this.scrollView.Update();
    }

    public override void handleItemAction(string action, System.Object param)
    {

    }
}
