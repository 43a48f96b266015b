using UnityEngine;

/// <summary>
/// Boosts.
/// </summary>
[System.Serializable]
public class Boosts {

    /// <summary>
    /// Parameterless constructor. The class holds no fields.
    /// </summary>
    public Boosts() { }

}
