using System;
using System.Collections.Generic;

/// <summary>
/// A chunk of a map layer with the tiles placed in it; chunkId is its index in the layer.
/// </summary>
[Serializable]
public class LTTileChunk : LTChunk {
    public int chunkId;
    public List<LTTile> tiles = new List<LTTile>();

    public LTTileChunk(int chunkId) {
        this.chunkId = chunkId;
    }

    public bool IsEmpty { get { return tiles.Count == 0; } }

    /// <summary>
    /// Copies the tiles (not the render data) into dstChunk and marks it for a rebuild.
    /// </summary>
    public void CopyTo(LTTileChunk dstChunk) {
        dstChunk.tiles = new List<LTTile>();
        foreach (var tile in tiles) {
            LTTile copy = new LTTile();
            copy.spriteCollectionId = tile.spriteCollectionId;
            copy.SpriteId = tile.SpriteId;
            copy.SpritePos = tile.SpritePos;
            copy.scale = tile.scale;
            dstChunk.tiles.Add(copy);
        }
        dstChunk.Dirty = true;
    }
}
