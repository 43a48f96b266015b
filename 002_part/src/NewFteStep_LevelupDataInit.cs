/*
 * A tutorial step that sets up fake gear data for the level-up tutorial. Begin parses the step's
 * .Init then Datas hash into the InList arm and the InScroll items, makes a fake arm tagged with
 * fteID the only current arm, and adds that arm to the weaponry. It then adds the fake items to
 * MyItems and points the arm menu's StrengthenTab at the current arm. The step ends itself once
 * the base begin work completes.
 */
using UnityEngine;
using System.Collections.Generic;
using JasonReflection;

[System.Serializable]
public class NewFteStep_LevelupDataInit : GUIStepAction
{
    /// <summary>
    /// Set by the JasonData mapping during Begin. The dictionary starts empty, so a missing
    /// "InScroll" entry adds no items.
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
    public NewFteStep_LevelupDataInit(NewFteDisplayData data) : base(data) {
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
            // If parsing fails, Begin returns early and base.Begin is never called.
            return ;
        }
		
		GearData gd = GearData.Instance();
		Arm arm = NewFteRewards.FakeGearArm(m_gearDataInList);
		Arm[] arms = new Arm[]{
			arm};
		arm.belongFteId = fteID;
		// The arms array holds only the fake arm, and index 0 makes it current.
		gd.Arms = arms;
		gd.CurrentArmIndex = 0;
		GearManager.Instance().GearWeaponry.AddArm(arm);
        
        MenuMgr menuMgr = MenuMgr.getInstance();
        ArmMenu armMenu = (ArmMenu)menuMgr.getMenu("ArmMenu");
        // With no ArmMenu, the data is still set up and the step continues through base.Begin.
        if (!armMenu) {
            base.Begin(fteID,fteStep);

            return ;
        }//end if
        var armMenuItems = armMenu.tabControl.Items;
        StrengthenTab strengthenTab = null;
        // The loop takes the first tab that is a StrengthenTab and stops there.
        for (var i = 0; i != armMenuItems.Length && strengthenTab == null; ++i) {
            strengthenTab = armMenuItems[i] as StrengthenTab;
        }//end for
        
        if (strengthenTab != null) {
            //datain scroll
            foreach (var v in m_gearDatasInScroll.Keys) {
                var data = m_gearDatasInScroll[v];
                MyItems.instance().AddFteFakeItem(data.itemId , data.itemCount ,fteID);
            }
            // The tab's data is set after the fake items are added, so they are already present
            // when the tab receives its data.
            strengthenTab.Data = GearData.Instance().CurrentArm;
        }//end if
        base.Begin(fteID,fteStep);
    }//end func
    
    protected override void OnBeginDone()
    {
        Done();
    }//end func
    
    protected override void Done()
    {
        base.Done();
    }//end func
    
    public override void Active(bool active)
    {
        base.Active(active);
    }//end func
    
    #endregion // Methods
}
