using UnityEngine;

/// <summary>
/// A MonoBehaviour with no members; any behaviour comes from its base class.
/// </summary>
public class Data : MonoBehaviour
{
}
