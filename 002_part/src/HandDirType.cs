using System;

/// <summary>
/// Where a tip's pointing hand sits; the value is the "pos" code HandView reads (0 right, 1 up,
/// 2 left, 3 down), so LeftDown draws the hand that points left.
/// </summary>
[Serializable]
public enum HandDirType
{
	LeftDown = 2,
}
