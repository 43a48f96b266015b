using System.Collections.Generic;

/// <summary>
/// Tiles picked from a layer (LTLayer.FetchTilesByBounds), each with the id of its chunk and its
/// index in that chunk's tile list.
/// </summary>
public class LTTileSelection {
    public List<LTTile> tiles = new List<LTTile>();
    public List<int> chunkIds = new List<int>();
    public List<int> tileIndices = new List<int>();

    public void Add(LTTile tile, int chunkId, int tileIndex) {
        tiles.Add(tile);
        chunkIds.Add(chunkId);
        tileIndices.Add(tileIndex);
    }
}
