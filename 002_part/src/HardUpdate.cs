/*
 * Shows a blocking update prompt in the shared error dialog. The close button is hidden, so the
 * only action left is confirm, which opens the URL carried by the popup info.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class HardUpdate : BaseTemplate
{
    public override void openWindow(PopupInfor _infor)
    {
        base.openWindow(_infor);

        ErrorMgr.instance().ForcePushError(string.Empty, Data.getArString("PopUpInfor.HardUpdate"));

        ErrorMgr.instance().m_errorDialog.setAction(Data.getArString("PopUpInfor.ButtonUpdate"), null);
        ErrorMgr.instance().m_errorDialog.btnConfirm.OnClick = updateHandle;

        ErrorMgr.instance().m_errorDialog.btnClose.SetVisible(false);
    }

    void updateHandle()
    {
        Application.OpenURL(infor.URL);
    }

    public override void closeWindow()
    {
    }

}
