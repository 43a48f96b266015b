using System;

/// <summary>
/// The campaign numbers PVEManager takes, as fortress._CampaignType.
/// </summary>
[Serializable]
public class CampaignType
{
	public const int e_Normal_Campaign = (int)fortress._CampaignType.NORMAL;
	public const int e_Elite_Campaign = (int)fortress._CampaignType.ELITE;
}
