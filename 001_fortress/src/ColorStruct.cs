using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity saves these public fields with the scene.
/// </summary>
[Serializable]
public class ColorStruct
{
    public Color backColor;

    public string backName;

    public string backTexName;

    public Color frontColor;

    public string frontTexName;

    public Color middleColor;

    public string middleTexName;

    public SELSARENSprite spt;

    public float texScale;

    // A rune drawn over the jewel (LabelWithColor), the sprite named runeName.
    public bool hasRune;

    public string runeName;
}
