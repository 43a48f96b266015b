/*
 * Plain data describing a player for PlayerProfile. viewFrom holds one of the ViewFrom constants,
 * which chooses the profile's layout and whether details are fetched from the server.
 */
using System;

[System.Serializable]
public class UserDetailInfo
{
	[NonSerialized]
	public static int ViewFromChat = 1;
	[NonSerialized]
	public static int ViewFromLeaderBoard = 2;
	[NonSerialized]
	public static int ViewFromMail = 3;
	[NonSerialized]
	public static int ViewFromTilePopUp = 4;
	
	public int userId;
    public string userName;
    public string userLevel;
    public string might;
    public string allianceName;
    public string allianceDip;
    public string desc;
	public int allianceId;
	public string glory;

	public int viewFrom;
	public int race;




	public UserDetailInfo()
	{
	    userName = string.Empty; 
	    userLevel = string.Empty; 
	   might = string.Empty; 
	    allianceName = string.Empty;
	    allianceDip = string.Empty; 
	    desc = string.Empty;
	glory = string.Empty;
	}
	
	public virtual void reset()
	{
		userId = 0;
		userName = string.Empty; 
		userLevel = string.Empty; 
		might = string.Empty;
		allianceId = 0;
		allianceName = string.Empty;
		allianceDip = string.Empty; 
		desc = string.Empty;
		viewFrom = 0;
		// reset sets race to 3, while a freshly constructed instance keeps the default 0.
		race = 3;
		glory = string.Empty;
	}
}
