/*
 * A tutorial step that removes each arm with a negative PlayerID from the gear weaponry, runs the
 * base Begin, and then ends itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class NewFteStep_CearItemsClear : GUIStepAction
{   
    #region Methods
    
    // 构造 (客户端调用一切的基础)
    public NewFteStep_CearItemsClear(NewFteDisplayData data) : base(data)
    {
    }
    
    // 显示控件
    public override void Begin(int fteID, NewFteStep fteStep)
    {
        List<Arm> curList = GearManager.Instance().GearWeaponry.GetArms();
		foreach(Arm arm in curList){
			if(arm.PlayerID < 0){
				GearManager.Instance().GearWeaponry.RemoveArm(arm);
			}
		}
        base.Begin(fteID, fteStep);
    }
    
    /// <summary>
    /// Ending here means the step finishes as soon as its begin work is done, without waiting for
    /// player input.
    /// </summary>
    protected override void OnBeginDone()
    {
        Done();
    }
    #endregion // Methods
}
