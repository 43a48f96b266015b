/*
 * A tutorial step that sets up fake gear data for the enhancement tutorial. Begin reads the step's
 * .Init then Datas hash into GearDataInList and GearDataInScroll, and makes a fake arm tagged with
 * fteID the only arm in GearData. It then adds that arm to the weaponry, adds the fake items to
 * MyItems, and refreshes the arm menu's enhancement tab if that menu exists. The step ends itself
 * once the base begin work completes.
 */
using UnityEngine;
using System.Collections.Generic;
using JasonReflection;

[System.Serializable]
public class NewFteStep_EnhanceDataInit : GUIStepAction
{
    /// <summary>
    /// Filled by JasonConvertHelper through the JasonData names. "InList" describes the arm to
    /// fake, and "InScroll" lists the items to add; only the values of that dictionary are used,
    /// not its int keys.
    /// </summary>
    private NewFteRewards.GearData m_gearDataInList;
    private Dictionary<int , NewFteRewards.ItemData> m_gearDatasInScroll;

    [JasonReflection.JasonData("InList")]
    public virtual NewFteRewards.GearData GearDataInList
    {
        get { return  m_gearDataInList;}
        set{ m_gearDataInList = value;}
    }

    [JasonReflection.JasonData("InScroll")]
    public virtual Dictionary<int , NewFteRewards.ItemData> GearDataInScroll
    {
        get { return m_gearDatasInScroll; }
        set { m_gearDatasInScroll = value; }
    }
    
    #region Methods

    // 构造 (客户端调用一切的基础)
    public NewFteStep_EnhanceDataInit(NewFteDisplayData data) : base(data) {
        m_gearDatasInScroll = new Dictionary<int, NewFteRewards.ItemData>();
    }
    
    // 显示控件
    public override void Begin(int fteID, NewFteStep fteStep)
    {
        HashObject orgData = fteStep.StepData.OrgData;

        HashObject hashInit = orgData[".Init"];
        HashObject hashDatas = hashInit["Datas"];
        //参数没有成功解析
        if (!JasonConvertHelper.ParseToObjectOnce(this, hashDatas)) {
            // If parsing fails, Begin returns before base.Begin, so none of the fake data is set
            // up and the base begin work never runs.
            return ;
        }
		
		GearData gd = GearData.Instance();
		Arm arm = NewFteRewards.FakeGearArm(m_gearDataInList);
		Arm[] arms = new Arm[]{
			arm};
		arm.belongFteId = fteID;
		// The fake arm replaces every existing arm, and index 0 selects it as the current one.
		gd.Arms = arms;
		gd.CurrentArmIndex = 0;
		GearManager.Instance().GearWeaponry.AddArm(arm);
        
        MenuMgr menuMgr = MenuMgr.getInstance();
        ArmMenu armMenu = (ArmMenu)menuMgr.getMenu("ArmMenu");
        // Without an ArmMenu the fake arm is still in place; only the tab refresh is skipped.
        if (!armMenu) {
            base.Begin(fteID,fteStep);

            return ;
        }
        var armMenuItems = armMenu.tabControl.Items;
        GearSkillEnhancement enhancementTab = null;
        // The loop stops at the first tab that is a GearSkillEnhancement.
        for (int i = 0; i != armMenuItems.Length && enhancementTab == null; ++i) {
            enhancementTab = armMenuItems[i] as GearSkillEnhancement;
        }
        if (enhancementTab != null) {
            GearStoneSelect stoneSelect = enhancementTab.StoneSelect;
            //datain list
            foreach (var v in m_gearDatasInScroll.Keys) {
                var data = m_gearDatasInScroll[v];
                MyItems.instance().AddFteFakeItem(data.itemId , data.itemCount,fteID);
            }
            // The stone list is refreshed only after every fake item has been added, so the fake
            // items are present when it updates.
            stoneSelect.UpdateCurrent();
            if (enhancementTab.armInformationItem != null) {
                enhancementTab.armInformationItem.Data = GearData.Instance().CurrentArm;
            }
        }
        base.Begin(fteID,fteStep);
    }
    
    protected override void OnBeginDone()
    {
        Done();
    }
    
    protected override void Done()
    {
        base.Done();
    }
    
    public override void Active(bool active)
    {
        base.Active(active);
    }	
    #endregion // Methods
}
