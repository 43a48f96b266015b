/// <summary>
/// 一幅地图二维数组
/// 由于TileMap可能过大，需要将其拆分成chunks，每个chunk包含m*n个方块，共有M*N个chunks
///     |_|_|_|_|_|
///     |_|_|_|_|_|
///     |_|_|_|_|_|
///     |_|_|_|_|_|
///     
/// chunkId与相应chunk的图元坐标的对应关系如下：
///     
///     8   9  10  11
///     4   5   6   7
///     0   1   2   3
/// 
/// 一个Layer包含MxN个chunks，逻辑上组成一个二维数组。
/// </summary>

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一层图层
/// </summary>
[Serializable]
public class LTLayer
{
    public GameObject gameObject;
    /// <summary>
    /// A flat list of chunks, where index = row * numberOfCol + col and row 0 is at the bottom, as
    /// in the layout diagram. Both constructors give each chunk an id equal to its index.
    /// </summary>
    public List<LTTileChunk> chunks;
    public int hash;        //层次唯一的hash编码

    public float width;
    public float height;
    public int numberOfCol;
    public int numberOfRow;

    /// <summary>
    /// These defaults are overwritten by both constructors with width / numberOfCol and height /
    /// numberOfRow; for example, 960 / 3 gives 320.
    /// </summary>
    [HideInInspector]
    public float chunkWidth = 320;
    [HideInInspector]
    public float chunkHeight = 480;

    /// <summary>
    /// Takes its size and grid from the map and creates one empty chunk per cell.
    /// </summary>
    public LTLayer(int hash, LTMap map) {
        this.hash = hash;
        width = map.width;
        height = map.height;
        numberOfCol = map.numberOfCol;
        numberOfRow = map.numberOfRow;

        this.chunkWidth = this.width / this.numberOfCol;
        this.chunkHeight = this.height / this.numberOfRow;

        chunks = new List<LTTileChunk>();

        for (int i = 0; i < numberOfCol * numberOfRow; i++) {
            chunks.Add(new LTTileChunk(i));
        }
    }

    /// <summary>
    /// Same as the map-based constructor, but with explicit sizes; the int sizes are stored as
    /// floats before dividing.
    /// </summary>
    public LTLayer(int hash, int width, int height, int numberOfCol, int numberOfRow) {
        this.hash = hash;
        this.width = width;
        this.height = height;
        this.numberOfCol = numberOfCol;
        this.numberOfRow = numberOfRow;

        this.chunkWidth = this.width / this.numberOfCol;
        this.chunkHeight = this.height / this.numberOfRow;

        chunks = new List<LTTileChunk>();

        for (int i = 0; i < numberOfCol * numberOfRow; i++) {
            chunks.Add(new LTTileChunk(i));
        }
    }


    /// <summary>
    /// Covers both a list that was never set and one with no chunks.
    /// </summary>
    public bool IsEmpty { get { return chunks == null || chunks.Count == 0; } }

    /// <summary>
    /// 获取chunk
    /// </summary>
    /// <param name="chunkId"></param>
    /// <returns></returns>
    public LTTileChunk GetChunk(int chunkId) {
        // No range check; an id outside the list throws.
        return chunks[chunkId];
    }

    /// <summary>
    /// Example: with 320 x 480 chunks and 4 columns, the point (700, 500) gives row 1, col 2, which
    /// is index 6. An index past the end returns null.
    /// </summary>
    public LTTileChunk GetChunkBySpritePos(Vector2 spritePos) {
        int index = this.CalcChunkIndexBySpritePos(spritePos);

        if (index < this.chunks.Count) {
            return this.chunks[index];
        }

        return null;
    }

    /// <summary>
    /// The index comes from the map's own formula, not CalcChunkIndexBySpritePos.
    /// </summary>
    public LTTileChunk GetChunkByColRow(LTMap map ,int col, int row) {
        int index = map.CalcChunkIndexByColRow(col, row);
        return this.chunks[index];
    }

    public void ClearDirtyFlag() {
        foreach (var chunk in chunks) {
            chunk.Dirty = false;
        }
    }


    /// <summary>
    /// Only chunks that report HasGameData are asked to destroy it.
    /// </summary>
    public void DestroyGameData(LTMap tilemap) {
        for (int i = 0; i < chunks.Count; ++i) {
            var chunk = chunks[i];
            if (chunk.HasGameData) {
                chunk.DestroyGameData(tilemap);
            }
        }
    }

    /// <summary>
    /// 根据范围查找tile
    /// </summary>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <param name="tileSelection"></param>
    /// <returns>是否找到</returns>
    public bool FetchTilesByBounds(Vector3 min, Vector3 max, out LTTileSelection tileSelection) {
        // Bounds are inclusive and only x and y of SpritePos are tested. Each hit records the
        // tile, its chunkId and its index within that chunk's tiles.
        tileSelection = new LTTileSelection();

        foreach (var chunk in chunks) {
            for (int j = 0; j < chunk.tiles.Count; j++) {
                var tile = chunk.tiles[j];
                var tilePos = tile.SpritePos;

                if (tilePos.x >= min.x && tilePos.x <= max.x
                    && tilePos.y >= min.y && tilePos.y <= max.y) {
                    tileSelection.Add(tile, chunk.chunkId, j);
                }
            }
        }

        Debug.Log("selected count:" + tileSelection.tiles.Count);

        return tileSelection.tiles.Count > 0;
    }

    private int CalcChunkIndexBySpritePos(Vector2 spritePos) {
        int row = (int)(spritePos.y / chunkHeight);
        int col = (int)(spritePos.x / chunkWidth);
        return numberOfCol * row + col;
    }

    /// <summary>
    /// The chunk's lower-left corner in pixels, scaled to metres; for example, col 2, row 1 gives
    /// (640, 480, 0) * MetrePerPixel with the default sizes.
    /// </summary>
    public Vector3 GetChunkPosition(LTMap tileMap, int col, int row)
    {
        return new Vector3(chunkWidth * col, chunkHeight * row, 0) * tileMap.MetrePerPixel;
    }

    /// <summary>
    /// 复制到目标layer
    /// </summary>
    /// <param name="dstLayer"></param>
    public void CopyTo(LTLayer dstLayer) {
        // Chunks are paired by index, so dstLayer needs at least as many chunks as this layer.
        for (int i = 0; i < chunks.Count; ++i) {
            var srcChunk = chunks[i];
            var dstChunk = dstLayer.chunks[i];
            srcChunk.CopyTo(dstChunk);
        }
    }
}
