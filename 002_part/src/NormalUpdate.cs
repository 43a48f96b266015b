/*
 * Offers an optional update in the confirm dialog, which is sized and labelled before it is
 * pushed. MenuMgr's bShowUpgradeDialog is set while the dialog is up. Each handler and closeWindow
 * clear it again: view opens the update URL, and ignore pops the menu.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class NormalUpdate : BaseTemplate
{
    public override void openWindow(PopupInfor _infor)
    {
        base.openWindow(_infor);

        ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
        dialog.setLayout(600, 320);
        dialog.setContentRect(70, 80, 0, 140);
        dialog.setButtonText(Data.getArString("PopUpInfor.ButtonView"), Data.getArString("PopUpInfor.ButtonIgnore"));
        MenuMgr.getInstance().PushConfirmDialog(Data.getArString("PopUpInfor.NormalUpdate"),
            string.Empty, new CallableAction(viewHandler), new CallableAction(laterHandler));
        MenuMgr.getInstance().bShowUpgradeDialog = true;
    }

    void viewHandler()
    {
        MenuMgr.getInstance().bShowUpgradeDialog = false;
        Application.OpenURL(infor.URL);
    }

    void laterHandler()
    {
        MenuMgr.getInstance().bShowUpgradeDialog = false;
        MenuMgr.getInstance().PopMenu(string.Empty);
    }

    public override void closeWindow()
    {
        MenuMgr.getInstance().bShowUpgradeDialog = false;
    }
}
