/*
 * Serializable record of a skill's type, level and general star.
 */
using System;

[Serializable]
public class ReportSkillInfo
{
	public int skillType;

	public int skillLV;

	public int generalStar;

	public ReportSkillInfo()
	{
	}
}
