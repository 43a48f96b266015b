using System;

/// <summary>
/// The older half names fortress.Constant without its namespace; its nested types and static
/// members are reached through this class.
/// </summary>
[Serializable]
public class Constant : fortress.Constant
{
}
