using System;
using fortress;

/// <summary>
/// One step of a tutorial, read from its steps file ("Datas" of Data/Ftes/&lt;StepsFileName&gt;):
/// its id (steps run in id order), the guide action that runs it, whether the server hears of it,
/// and what it shows (NewFteDisplayData). The step's whole JSON stays in OrgData for actions
/// that read their own keys.
/// </summary>
[Serializable]
public class NewFteStepData
{
	public int id;
	public string name;
	public string guideAction;
	// The server is told when this step is done (fte.php).
	public bool isNotifyServer;
	// The tutorial is reported finished to the server as soon as it begins at this step.
	public bool noticeServerDone;
	public NewFteDisplayData displayData;

	private HashObject orgData;

	public NewFteStepData(HashObject jsonData)
	{
		orgData = jsonData;
		id = Global.INT32(jsonData[NewFteConstants.StepNodeKey.Id]);
		name = Global.GetString(jsonData[NewFteConstants.StepNodeKey.Name]);
		guideAction = Global.GetString(jsonData[NewFteConstants.StepNodeKey.GuideAction]);
		isNotifyServer = Global.ToBool(jsonData[NewFteConstants.StepNodeKey.IsNofityServer]);
		noticeServerDone = Global.ToBool(jsonData[NewFteConstants.StepNodeKey.NoticeServerDoneAtThisStep]);
		displayData = NewFteDisplayData.BuildFromJson(jsonData);
	}

	public virtual HashObject OrgData
	{
		get { return orgData; }
	}
}
