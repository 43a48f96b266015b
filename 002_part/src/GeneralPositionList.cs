using System;

/// <summary>
/// The list of the city's posts in the general menu (PositionItem rows, from
/// General.getLeaders()).
/// </summary>
[Serializable]
public class GeneralPositionList : ScrollList
{
}
