/*
 * A tutorial step that trims the fake data registered for this fteID, runs the base Begin, and
 * then ends itself without waiting for any player action.
 */
using UnityEngine;
using System;
[System.Serializable]
public class NewFteStep_ClearFakeDatas : GUIStepAction
{   
    #region Methods
    
    // 构造 (客户端调用一切的基础)
    public NewFteStep_ClearFakeDatas(NewFteDisplayData data) : base(data)
    {
    
    }
    
    // 显示控件
    public override void Begin(int fteID, NewFteStep fteStep)
    {
        //remove everything about this fte to restore
        //datas
        NewFteFakeDatasMgr.Instance().TrimFteFakeDatas(fteID);
        base.Begin(fteID, fteStep);
    }
    
    protected override void OnBeginDone()
    {
        Done();
    }
    #endregion // Methods
}
