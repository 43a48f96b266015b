/*
 * A Tile subclass that adds no members of its own.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class SingleTile : Tile  {
}
