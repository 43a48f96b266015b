using System;

/// <summary>
/// The rotation setting that menus and some labels keep in a field of this type. Nothing calls a
/// member of it.
/// </summary>
[Serializable]
public class UIRotation
{
}
