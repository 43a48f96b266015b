using System;

/// <summary>
/// Resource folders that TextureMgr puts before a file name, so each ends with a slash.
/// </summary>
[Serializable]
public class TexturePath
{
	public const string BUILDING = "Textures/building/";
	public const string BUTTON = "Textures/UI/button/";
	public const string DATA = "Data/";
	public const string DECORATION = "Textures/UI/decoration/";
	public const string GEAR = "Textures/UI/gear/";
	public const string ICON = "Textures/UI/icon/";
	public const string PVE = "Textures/PVE/";
	public const string UI_PVE = "Textures/UI/PVE/";
}
