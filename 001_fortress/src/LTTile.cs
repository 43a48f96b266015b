using System;
using UnityEngine;

/// <summary>
/// One sprite placed on a map layer: the sprite collection it comes from, its raw sprite id (tile
/// id in the low 24 bits, tk2dTileFlags in the high 8), its position in pixels and its scale.
/// </summary>
[Serializable]
public class LTTile {
    public int spriteCollectionId;
    public int SpriteId;
    public Vector3 SpritePos;
    public Vector2 scale = Vector2.one;
}
