/*
 * Shows the maintenance notice in the shared error dialog. Its action, with an empty label,
 * restarts the whole game through GameMain, and lockScreen is called with false and 0.
 */
using System;

using UnityEngine;
using fortress;

[Serializable]
public class Maintenance : BaseTemplate
{
    public override void openWindow(PopupInfor _infor)
    {
        base.openWindow(_infor);

        ErrorMgr.instance().ForcePushError(string.Empty, Data.getArString("PopUpInfor.ServerIsUnderMaintain"));

        ErrorMgr.instance().m_errorDialog.setAction(string.Empty, new DelegateCallable(callBack));

        ErrorMgr.instance().m_errorDialog.lockScreen(false,0);
    }

    void callBack()
    {
        GameMain.instance().restartGame();
    }

    public override void closeWindow()
    {
    }

}
