/*
 * Defines the serializable popup record and the templates that show it through ErrorMgr. Each
 * subclass calls BaseTemplate.openWindow first, which stores the record in infor and caches Datas.
 * BanUser shows a locked error whose action restarts the game. PopupMessage pushes an error whose
 * callback asks PopupMgr to close the current window, and its closeWindow pops that error again.
 */
using UnityEngine;
using fortress;
using System;

[Serializable]
public class PopupInfor
{
    public int id;
    public string type;
    public int priority;
    public string message;
    public string title;
    public string URL;
    public long endTime;
    public string version;
    public bool isRepeat;
}

[Serializable]
public class BanUser : BaseTemplate
{
    public override void openWindow(PopupInfor _infor)
    {
        base.openWindow(_infor);
        ErrorMgr.instance().ForcePushError("", Data.getArString("PopUpInfor.BannedUser"));
        ErrorMgr.instance().m_errorDialog.setAction("", new DelegateCallable(delegate() { GameMain.instance().restartGame(); }));
        // The lock uses the record's endTime, so the screen stays locked for the ban period the
        // record carries.
        ErrorMgr.instance().m_errorDialog.lockScreen(true, _infor.endTime);
    }

    public override void closeWindow()
    {
    }
}

[Serializable]
public class BaseTemplate
{
    protected PopupInfor infor = null;
    protected Datas arStrings = null;

    public virtual void openWindow(PopupInfor _infor)
    {
        infor = _infor;
        if (arStrings == null)
            arStrings = Datas.instance();
    }

    public virtual void closeWindow()
    {

    }
}

[Serializable]
public class PopupMessage : BaseTemplate
{
    public override void openWindow(PopupInfor _infor)
    {
        base.openWindow(_infor);
        ErrorMgr.instance().PushError("", infor.message, false, "", new DelegateCallable(delegate() { PopupMgr.Instance.forceCloseCurWindow();}));
    }

    public override void closeWindow()
    {
        ErrorMgr.instance().PopError();
    }
}
