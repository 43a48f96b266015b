using System;
using UnityEngine;

/// <summary>
/// Short forms of the game's own on engine and delegate types.
/// </summary>
public static class CommonExtension
{
    /// <summary>
    /// Moves the transform to world x and y; z stays.
    /// </summary>
    public static void SetXY(this Transform transform, float x, float y)
    {
        Vector3 position = transform.position;
        transform.position = new Vector3(x, y, position.z);
    }

    /// <summary>
    /// Moves the transform to world z (its depth on the map); x and y stay.
    /// </summary>
    public static void SetZ(this Transform transform, float z)
    {
        Vector3 position = transform.position;
        transform.position = new Vector3(position.x, position.y, z);
    }

    public static Vector3 ToVector3(this Vector2 vector, float z)
    {
        return new Vector3(vector.x, vector.y, z);
    }

    /// <summary>
    /// The action as a script callable without arguments.
    /// </summary>
    public static Boo.Lang.ICallable ToCallback(this Action action)
    {
        return new CompilerGenerated.VoidCallable(action);
    }
}
