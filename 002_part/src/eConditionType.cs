using System;

/// <summary>
/// The type of an unlock condition (SystemCfgCondition.type) as ArmMenu's prompt reads it: a
/// building of a level (as SystemCfgCondition.ConditionDataType.Building).
/// </summary>
[Serializable]
public enum eConditionType
{
	eEC_Building = 1,
}
