/*
 * Guide step that waits for a named NGUI menu or tab pane, then finds a target object below it.
 * Begin splits traceObjName on dots. A coroutine polls for the first segment every half second,
 * for up to 60 seconds. Once the pane is found, OnBeginDone resolves the remaining segments into
 * traceNGUIObj and displayData.traceObjGo. If the pane never appears, or the path is wrong, the
 * current guide step is force-completed through GUICommon. PreDone can send a configured message
 * to a receiver object, and Done hides the guide widget before notifying.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using fortress;
using fortress.Views.Common;

public class FteStepActionNGUI : FteStepAction
{   
    #region PATH    
    protected GameObject traceNGUIObj;
    protected GameObject reciverObj;
    /// <summary>
    /// Seconds to wait for the menu or tab. With a poll every 0.5 s, that is at most 120 polls.
    /// </summary>
    private readonly float Wait_Menu_Time = 60;
    #endregion
    //部分功能会出现ParseError的情况，通过接口直接搜索总能找到，不需要沿路径查找
    private string[] mTracePathNames = new string[] { }; //目标菜单UI的文件路径,
    public FteStepActionNGUI(NewFteDisplayData displayData) : base(displayData)
    {
        traceNGUIObj = null;
        reciverObj = null;
    }
    //获得追踪的NGUI物件(任务类型一)
    public override void Begin(int fteID)
    {
        base.Begin(fteID);        
        //注意trace的路径名字可能为空，只有相应对应 NGUIMenuPaneCS 以及tab条管理响应的ItemName,才会有对应的节点名字
        mTracePathNames = displayData.traceObjName.Split('.');
        if (displayData.isNGUITab)
        {
            CoHelper.Instance.StartCo(WaitForNGUITab());
        }
        else
        {
            CoHelper.Instance.StartCo(WaitForMenu());
        }          
    }

    IEnumerator WaitForNGUITab()
    {        
        if (mTracePathNames.Length > 0)
        {
            string menuName = mTracePathNames[0];
            float waitTime = Wait_Menu_Time;
            while (waitTime > 0)
            {
                // Tabs are found by GameObject name in the scene, while menus go through MenuMgrCS
                // in WaitForMenu.
                GameObject tabGo = GameObject.Find(menuName);
                if (tabGo != null)
                {
                    var tabPane = tabGo.GetComponent<NGUIPaneBase>();
                    if (tabPane != null)
                    {
                        // If the pane is already showing, the step starts now. Otherwise it starts
                        // from the pane's show-start event, and this coroutine ends without
                        // polling further.
                        if (tabPane.IsActive)
                        {
                            OnBeginDone();
                            yield break;
                        }
                        tabPane.RegistShowStartEvt(() =>
                        {
                            OnBeginDone();
                        });
                        yield break;
                    }
                    else
                    {
                        // An object with this name but no NGUIPaneBase ends the step at once
                        // instead of waiting out the timeout.
                        GUICommon.Instance.ForceCompleteCurFte();
                        yield break;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                    waitTime -= 0.5f;
                }
            }
            // Reached only when the pane was not found within the 60 seconds.
            GUICommon.Instance.ForceCompleteCurFte();            
        }
        yield break;
    }
        
    IEnumerator WaitForMenu()
    {        
        if (mTracePathNames.Length > 0)
        {
            string menuName = mTracePathNames[0];
            float waitTime = Wait_Menu_Time;
            while (waitTime > 0)
            {
                NGUIMenuPane nguiMenu = MenuMgrCS.getInstance().GetNGUIMenu(menuName);
                if (nguiMenu != null)
                {
                    OnBeginDone();
                    yield break;
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                    waitTime -= 0.5f;
                }
            }
            GUICommon.Instance.ForceCompleteCurFte();
        }
        yield break;
    }

    /// <summary>
    /// Resolves the target below the menu. For example, "MenuA.Panel.Btn" finds MenuA, then looks
    /// for Panel and Btn below it. When the menu itself is missing, nothing is set and the step is
    /// left as it is.
    /// </summary>
    void GetTraceNGUIObj()
    {
        string[] temp = displayData.traceObjName.Split('.');
        if (temp.Length == 0)
        {
            return;
        }
        GameObject objNGUIMenu = null;        
        if (displayData.isNGUITab)
        {
            objNGUIMenu = GameObject.Find(temp[0]);
        }
        else
        {
            NGUIMenuPane nguiMenu = MenuMgrCS.getInstance().GetNGUIMenu(temp[0]);
            if (nguiMenu != null)
            {
                objNGUIMenu = nguiMenu.gameObject;
            }
        }

        if (objNGUIMenu != null)
        {
            // Passes the part of the array that starts at index 1 and has Length - 1 entries,
            // which leaves out the menu name.
            displayData.traceObjGo = traceNGUIObj = UtilityTools.FindChildGameObject(objNGUIMenu, UtilityTools.SubArray(temp, 1, temp.Length - 1));
            if (null == traceNGUIObj)
            {
                Global.Log("traceObjName:" + displayData.traceObjName);
                Debug.LogWarning("Hi, do you write a wrong traceObjName:" + displayData.traceObjName);
                // A wrong path ends the guide step instead of leaving it waiting on an object that
                // cannot be found.
                GUICommon.Instance.ForceCompleteCurFte();
            }
        }
    }//end fun GetTraceNGUIObj
    //结点完成前执行
    public override void PreDone()
    {
        // Runs only when both a message name and a receiver name are configured. A receiver that
        // cannot be found throws instead of being skipped.
        if (displayData.stepDoneDelegateStr != string.Empty && displayData.stepDelegateReciverName != string.Empty)
        {
            reciverObj = UtilityTools.GetNGUIMenuMemberObject(displayData.stepDelegateReciverName);
            if (reciverObj == null)
            {
                Global.Log("reciverObjName:" + displayData.traceObjName);
                throw new NullReferenceException("Hi, do you write a wrong reciverObjName:" + displayData.stepDelegateReciverName);
            }
            object runtimeParams = null;
            if (displayData.StepDoneFunctionParams != null)
            {
                // The configured values, in key order, as one array argument.
                object[] values = Global.GetObjectValues(displayData.StepDoneFunctionParams);
                for (int i = 0; i < values.Length; i++)
                {
                    // Each value must be a HashObject, or the cast throws. Its Value is unwrapped
                    // in place in the same array.
                    values[i] = ((HashObject)values[i]).Value;
                }
                runtimeParams = values;
            }
            // Calls the method named by stepDoneDelegateStr on the receiver's components. It gets
            // the unwrapped array, or null when no parameters are configured.
            reciverObj.SendMessage(displayData.stepDoneDelegateStr, runtimeParams);
        }
    }
    /// <summary>
    /// Called only once the menu or tab exists, so the child lookup never runs before the pane
    /// does.
    /// </summary>
    protected override void OnBeginDone()
    {
        GetTraceNGUIObj();
    }
    protected override void Done()
    {
        // Sets isDone and hides the widget first; base.Done then sets isDone again and notifies
        // doneDelegate.
        isDone = true;
        NewFteDisplayMgrNGUI.Instance.HideFteWidget();
        base.Done();
    }
    public override void Active(bool active)
    {
        // Also toggles the shared display manager, so the guide overlay follows the step's active
        // state.
        NewFteDisplayMgrNGUI.Instance.Active(active);
        base.Active(active);
    }
}
