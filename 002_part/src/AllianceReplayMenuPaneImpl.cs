/*
 * Requests a replay's animation data by id from the server while menu input is blocked. Both
 * handlers lift the block, and the error path also hides the pane and shows the server's message.
 */
using fortress;
using fortress.Views.AllianceWare.Replay;
using System;
using UnityEngine;

[Serializable]
public class AllianceReplayMenuPaneImpl : AllianceReplayMenuPane
{
    public AllianceReplayMenuPaneImpl()
    {
    }

    protected override void RequestReplayData(object obj)
    {
        string url = "getAnimation.php";
        WWWForm theForm = new WWWForm();
        theForm.AddField("anid", Global.GetString(obj));
        // Set before the download starts, so input stays blocked until OnRequestOK or
        // OnRequestError clears it.
        MenuMgr.instance.netBlock = true;
        UnityNet.shortDownload(url, theForm, delegate (byte[] bytes, string text) {
            this.OnRequestOK(bytes, text);
        }, delegate (string title, string msg) {
            this.OnRequestError(title, msg);
        });
    }

    protected override void OnRequestOK(byte[] bytes, string text)
    {
        base.OnRequestOK(bytes, text);
        MenuMgr.instance.netBlock = false;
    }

    protected override void OnRequestError(string title, string msg)
    {
        this.HideAndClean();
        MenuMgr.instance.netBlock = false;
        ErrorMgr.instance().PushError(title, msg);
    }
}
