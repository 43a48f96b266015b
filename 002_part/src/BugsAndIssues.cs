using System;
using Boo.Lang;

/// <summary>
/// The player's report of a bug or an issue (the profile's support button): what went wrong,
/// written in the field and sent to the server, which keeps it for whoever looks after the game.
/// </summary>
[Serializable]
public class BugsAndIssues : PopMenu {
	public Label labelDesc;
	public InputTextArea inputReport;
	public Button btnSend;

	public override void Init () {
		base.Init ();
		btnClose.OnClick = Close;
		btnSend.OnClick = OnClickSend;
		btnSend.txt = fortress.Data.getArString ("Common.Send_button");
		title.txt = fortress.Data.getArString ("Settings.ContactUs");
		labelDesc.txt = fortress.Data.getArString ("Settings.BugReportDesc");
		inputReport.Init ();
		inputReport.Text.maxChar = 2000;
	}

	public override void OnPush (object param) {
		base.OnPush (param);
		inputReport.SetTextContent (string.Empty);
	}

	public override void Update () {
		inputReport.Update ();
	}

	public override void DrawItem () {
		labelDesc.Draw ();
		inputReport.Draw ();
		btnSend.Draw ();
	}

	/// <summary>
	/// A blank report is not sent. The popup closes once the server has the report.
	/// </summary>
	public virtual void OnClickSend (object param) {
		string report = inputReport.Text.txt != null ? inputReport.Text.txt.Trim () : null;
		if (string.IsNullOrEmpty (report)) {
			return;
		}
		UnityNet.reqReportBug (report, delegate(HashObject result) {
			MenuMgr.instance.PushMessage (fortress.Data.getArString ("ToastMsg.BugReportSent"));
			MenuMgr.instance.PopMenu ("BugsAndIssues");
		}, null);
	}

	public virtual void Close (object param) {
		MenuMgr.instance.PopMenu ("BugsAndIssues");
	}
}
