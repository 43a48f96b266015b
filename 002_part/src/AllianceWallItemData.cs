using System;

/// <summary>
/// A line of the alliance wall: Type 1 a member's message, 2 the notice board, 3 a war report;
/// UserTitle the writer's officer type; LastUpdatedTime a unix time; DeleteVisible and
/// EditVisible whether the player may delete or edit the line.
/// </summary>
[Serializable]
public class AllianceWallItemData
{
	public int Id;
	public int Type;
	public int UserId;
	public string UserName;
	public int UserTitle;
	public string Message;
	public long LastUpdatedTime;
	public bool DeleteVisible;
	public bool EditVisible;
}
