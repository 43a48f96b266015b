using System;

/// <summary>
/// The generals tab of GeneralMenu as the assign screens refresh it (GeneralTabContent).
/// </summary>
public interface GeneralTab
{
	void setListData(UnityScript.Lang.Array data);
}
