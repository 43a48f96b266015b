using UnityEngine;

/// <summary>
/// Widget array
/// </summary>
public class NGUIWidgetArray : MonoBehaviour 
{
    /// <summary>
    /// elements
    /// </summary>
    [SerializeField]
    protected UIWidget[] elements;

    /// <summary>
    /// Returns the serialized array itself, not a copy.
    /// </summary>
    public UIWidget[] allElements { get { return elements; } }
}
