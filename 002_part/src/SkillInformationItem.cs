using System;

/// <summary>
/// A row of the gear help screen (SkillInformationMenu) that explains a skill; the menu keeps it as a
/// part of its prefab.
/// </summary>
[Serializable]
public class SkillInformationItem : ListItem
{
}
