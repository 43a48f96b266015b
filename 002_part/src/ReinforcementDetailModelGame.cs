/*
 * Reinforcement list model. Initialize asks allianceWar.php for the current city's reinforcements
 * within the player's alliance and passes the result to OnInitOK. The other overrides take the
 * user id and march labels from game data.
 */
using fortress;
using fortress.Models.AllianceWar.Castle;
using System;
using Boo.Lang;

[Serializable]
public class ReinforcementDetailModelGame : ReinforcementDetailModel
{
	public override void Initialize()
	{
		string url = "allianceWar.php";
		Hash param = new Hash();
		param.Add("_ac", "getReinforceList");
		param.Add("cid", GameMain.instance().getCurCityId());
		param.Add("aid", Alliance.getInstance().MyAllianceId);
		UnityNet.reqWWW(url, param, (result) => { OnInitOK(result); });
	}

	public override int GetUserId()
	{
		return ((Data)Datas.instance()).tvuid();
	}
	
	public override string GetMarchStatus(int status)
	{
		return March.getMarchStatusString(status);
	}
	
	public override string GetMarchType(int type)
	{
		return March.getMarchTypeString(type);
	}
}
