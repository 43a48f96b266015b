using System;

/// <summary>
/// One alliance boss of the alliance boss table (AllianceBossCSV): CSVReader.ReadAllianceBoss fills
/// the field named by each column's header, as text. The level, id and stay time are read as
/// numbers by the callers; the rewards are reward ids.
/// </summary>
[Serializable]
public class BossInfo
{
	public string bossID;
	public string name;
	public string level;
	public string icon;
	public string headIcon;
	public string damage;
	public string unitID;
	public string unitNum;
	public string goodRewards;
	public string badRewards;
	public string lastTime;
}
