using System;

/// <summary>
/// The text colours of the GUI; FontMgr.GetColorByType gives each its colour. END follows the last
/// colour.
/// </summary>
[Serializable]
public enum FontColor
{
	Description_Dark,
	Description_Light,
	Title,
	SmallTitle,
	OneLvTabDown,
	OneLvTabNormal,
	TwoLvTabDown,
	TwoLvTabNormal,
	TabNormal_Light,
	Red,
	Dark_Red,
	Yellow,
	Light_Yellow,
	Blue,
	Grey,
	Gray,
	Sale_Gray,
	Green,
	DarkGreen,
	Pure_Green,
	Button_White,
	White,
	Milk_White,
	Brown,
	Orange,
	Purple,
	END,
}
