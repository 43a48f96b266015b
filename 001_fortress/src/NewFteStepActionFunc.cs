/*
 * Three guide step types. The first shows the guide widget over the traced control; when the
 * widget's callback runs, it clicks that control and completes the step. The second opens a
 * confirm dialog at once, and either button completes the step. The third reuses the widget flow,
 * but only a successful unlock reply from the server completes it.
 */
using UnityEngine;
using fortress;
using fortress.Views.Common;

/***控件引发任务完成类型***/
//势力值变更为引发型时
public class GuideControlValueChangedNGUI : FteStepActionNGUI
{
    public GuideControlValueChangedNGUI(NewFteDisplayData displayData)
        : base(displayData)
    {
    }    
    protected override void OnBeginDone()
    {
        base.OnBeginDone();
        // traceNGUIObj stays null when the menu or the path was not found, and then no widget is
        // shown.
        if (traceNGUIObj != null)
        {
            displayData.traceObjGo = traceNGUIObj;
            NewFteDisplayMgrNGUI.Instance.ShowFteWidget(displayData, () =>
            {
                if (traceNGUIObj != null)
                {
                    //有些界面上的按钮可能会干扰这个点击消息,特殊情况需要修改,
                    traceNGUIObj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                }                
                // Done runs even when the target was destroyed while the widget was up, so the
                // step cannot get stuck.
                Done();
            });
        }
    }
}//end class GuideControlValueChangedNGUI

//newfte-180
public class NewFte_KNSkillLib2GreatHall : FteStepAction
{
    public NewFte_KNSkillLib2GreatHall(NewFteDisplayData displayData)
        : base(displayData)
    {
    }
    public override void Begin(int fteID)
    {
        base.Begin(fteID);
        // Unlike the NGUI steps, this one waits for no menu; the dialog opens as soon as the step
        // begins.
        OnBeginDone();
    }
    protected override void OnBeginDone()
    {
        base.OnBeginDone();
        GameObject dialogMenuObject = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog);
        ConfirmDialogCS confirmDialog = dialogMenuObject.GetComponent<ConfirmDialogCS>();
        confirmDialog.SetContent(NGUIMediator.GetLocalizedString("KSkill.Fte_SkillUnlocked"))
            .SetLeftBtnText(NGUIMediator.GetLocalizedString("KSkill.GotoGreatHall"))
            .SetRightBtnText(NGUIMediator.GetLocalizedString("Common.Close"))
            .SetBtnDimensions(230, 70);        
        confirmDialog.OkDelegation = ()=>{
            //学院
            MenuMgrCS.getInstance().PopMenu("NGUIMenuPanesMenu");
            MenuMgrCS.getInstance().PopMenu("AcademyBuilding");
            GUICommon.Instance.ShowBuildingMenu(7, 1);
            Done();
        };
        confirmDialog.CancelDelegation = ()=>{
            Done();
        };
    }
    protected override void Done()
    {
        base.Done();
    }
}//end class NewFte_KNSkillLib2GreatHall

//newfte-180
public class NewFte_KNSkillLibReqUnlock : GuideControlValueChangedNGUI
{
    public NewFte_KNSkillLibReqUnlock(NewFteDisplayData displayData)
        : base(displayData)
    {
    }
    public override void Begin(int fteID)
    {
        base.Begin(fteID);
    }
    protected override void OnBeginDone()
    {
        //注册解锁回包等待处理
        GUICommon.Instance.RegistNetCallbackListener("knightSkillUnlock.php", (bool success, HashObject result)=>{
            if (!success || !Global.ToBool(result["ok"]))
            {
                GUICommon.Instance.ForceCompleteCurFte();
            }
            else
            {
                // This calls base.Done, not this.Done. The override below is empty, so the
                // widget's own Done call does nothing and only a successful reply ends the step. A
                // failed reply force-completes it instead.
                base.Done();
            }
        });
        base.OnBeginDone();
    }
    protected override void Done() { }
}//end class NewFte_KNSkillLibReqUnlock
