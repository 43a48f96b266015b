using UnityEngine;

/// <summary>
/// BuildSettings.
/// </summary>
[System.Serializable]
public class BuildSetting : fortress.BuildSetting
{
}
