using System;

/// <summary>
/// Buff kinds as BuffAndAlert numbers them (Constant.BuffType).
/// </summary>
[Serializable]
public enum BUFFID
{
	ANTISCOUT = (int)fortress.Constant.BuffType.ANTISCOUT
}
