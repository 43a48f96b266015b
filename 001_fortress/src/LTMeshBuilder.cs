/*
 * Turns the tile chunks of an LTMap into Unity meshes. Build walks the chunk grid of every
 * non-empty layer, skips chunks that are not dirty unless forced, and clears any old mesh. It
 * hands each non-empty chunk to BuildForChunk, then applies the layer's sorting settings and
 * passes the mesh to TouchMesh. BuildForChunk sorts the chunk's tiles in place by the layer's pile
 * order and appends each tile's sprite vertices and UVs at its position. It keeps triangle indices
 * in one list per sprite collection and material, and every non-empty list becomes a submesh with
 * its material.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LTMeshBuilder {
    private const int Y_FACTOR = 10;
    /// <summary>
    /// Index lists are sized from Editor__SpriteCollectionList while sprites and materials are
    /// looked up in SpriteCollectionInstList, so the two lists must line up index for index.
    /// </summary>
    private static void BuildForChunk(Vector3 chunkOffset, LTTilePileOrder tilePileOrder, LTMap tileMap, LTTileChunk chunk) {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        bool need_recalc_normals = false;
        // One index list per material of each sprite collection; every non-empty list later
        // becomes one submesh.
        List<List<int>[]> indicesPerCollectionPerMaterials = new List<List<int>[]>();
        for (int spriteCollectionIndex = 0; spriteCollectionIndex < tileMap.Editor__SpriteCollectionList.Count; spriteCollectionIndex++) {
            tk2dSpriteCollectionData spriteCollection = tileMap.Editor__SpriteCollectionList[spriteCollectionIndex].inst;
            indicesPerCollectionPerMaterials.Add(new List<int>[spriteCollection.materials.Length]);
            for (int i = 0; i < spriteCollection.materials.Length; i++) {
                indicesPerCollectionPerMaterials[spriteCollectionIndex][i] = new List<int>();
            }
        }

        List<LTTile> tiles = chunk.tiles;
        // Sorts chunk.tiles itself, so the new order stays on the chunk, and vertices and indices
        // are appended in that order. Differences are cast to int, so gaps below one pixel compare
        // as equal.
        switch (tilePileOrder) {
            case LTTilePileOrder.DscWithY:
                chunk.tiles.Sort(delegate (LTTile left, LTTile right) {
                    return (int)(right.SpritePos.y - left.SpritePos.y);
                });
                break;
            case LTTilePileOrder.AscWithY:
                chunk.tiles.Sort(delegate (LTTile left, LTTile right) {
                    return (int)(left.SpritePos.y - right.SpritePos.y);
                });
                break;
            case LTTilePileOrder.DscWithX:
                chunk.tiles.Sort(delegate (LTTile left, LTTile right) {
                    return (int)(right.SpritePos.x - left.SpritePos.x);
                });
                break;
            case LTTilePileOrder.AscWithX:
                chunk.tiles.Sort(delegate (LTTile left, LTTile right) {
                    return (int)(left.SpritePos.x - right.SpritePos.x);
                });
                break;
            // Combined orders weight the y difference by tileMap.yFactor so that it outweighs x.
            // With yFactor 1000, comparing A (x 5, y 2) with B (x 300, y 1) under AscWithYAndX
            // gives (5 - 300) + (2 - 1) * 1000 = 705, so A sorts after B despite its smaller x.
            case LTTilePileOrder.DscWithYAndX:
                chunk.tiles.Sort(delegate (LTTile left, LTTile right) {
                    return (int)(right.SpritePos.x - left.SpritePos.x) + (int)(right.SpritePos.y - left.SpritePos.y) * tileMap.yFactor;
                });
                break;
            case LTTilePileOrder.AscWithYAndX:
                chunk.tiles.Sort(delegate (LTTile left, LTTile right) {
                    return (int)(left.SpritePos.x - right.SpritePos.x) + (int)(left.SpritePos.y - right.SpritePos.y) * tileMap.yFactor;
                });
                break;
            case LTTilePileOrder.DscWithYAndAscWithX:
                chunk.tiles.Sort(delegate (LTTile left, LTTile right) {
                    return (int)(left.SpritePos.x - right.SpritePos.x) + (int)(right.SpritePos.y - left.SpritePos.y) * tileMap.yFactor;
                });
                break;
            case LTTilePileOrder.AscWithYAndDscWithX:
                chunk.tiles.Sort(delegate (LTTile left, LTTile right) {
                    return (int)(right.SpritePos.x - left.SpritePos.x) + (int)(left.SpritePos.y - right.SpritePos.y) * tileMap.yFactor;
                });
                break;
        }

        for (int tileIndex = 0; tileIndex < chunk.tiles.Count; ++tileIndex) {
            LTTile page_tile = chunk.tiles[tileIndex];
            // The raw id packs the tile index with flip and rotation flags, which LTMapBuilder
            // separates.
            int rawTile = page_tile.SpriteId;
            int tileId = LTMapBuilder.GetTileFromRawTile(rawTile);
            bool flipH = LTMapBuilder.IsRawTileFlagSet(rawTile, tk2dTileFlags.FlipX);
            bool flipV = LTMapBuilder.IsRawTileFlagSet(rawTile, tk2dTileFlags.FlipY);
            bool rot90 = LTMapBuilder.IsRawTileFlagSet(rawTile, tk2dTileFlags.Rot90);
            bool hasPrefab = tileMap.data.GetPrefab(page_tile.spriteCollectionId, rawTile) != null;
            if (hasPrefab) { // skip tiles that are included as prefabs
                continue;
            }
            // Tile position relative to the chunk origin, in pixels, converted to metres.
            Vector3 pos = tileMap.PixelToMetre(page_tile.SpritePos - chunkOffset);
            // Depth is adjusted from the converted y, so tiles at different heights get different
            // z.
            pos.z += CalcExtraZFromPos(pos, tilePileOrder);
            // A tile whose collection id has no loaded collection adds nothing.
            if (page_tile.spriteCollectionId < tileMap.SpriteCollectionInstList.Count) {
                tk2dSpriteCollectionData spriteCollection = tileMap.SpriteCollectionInstList[page_tile.spriteCollectionId];

                // Ignore null tiles in mesh build
                if (tileId < 0 || tileId >= spriteCollection.spriteDefinitions.Length) {
                    continue;
                }

                tk2dSpriteDefinition def = tileMap.SpriteCollectionInstList[page_tile.spriteCollectionId].spriteDefinitions[tileId];

                // The vertex count before this tile is the base added to the sprite's local
                // indices: with 8 vertices already present, local index 2 becomes 10.
                int curSize = vertices.Count;
                for (int i = 0; i < def.positions.Length; ++i) {
                    // get untrimmed size for the caller to expand the tile to match the original size
                    Vector2 size = def.untrimmedBoundsData[1];
                    var vertex = LTMapBuilder.ApplySpriteVertexTileFlags(def.positions[i], size, flipH, flipV, rot90, page_tile.scale);
                    vertices.Add(pos + vertex);
                    uvs.Add(def.uvs[i]);
                }
                // A single flip mirrors the sprite and reverses triangle winding, so the index
                // order is reversed to restore it; flipping both ways cancels out. Reversing the
                // whole array reverses each triangle, so 0,1,2,2,3,0 becomes 0,3,2,2,1,0.
                bool invertIndices = false;
                if (flipH) {
                    invertIndices = !invertIndices;
                }
                if (flipV) {
                    invertIndices = !invertIndices;
                }
                List<int> indicesAtMaterial = indicesPerCollectionPerMaterials[page_tile.spriteCollectionId][def.materialId];
                for (int i = 0; i < def.indices.Length; ++i) {
                    int nextIndex = invertIndices ? def.indices.Length - 1 - i : i;
                    indicesAtMaterial.Add(curSize + def.indices[nextIndex]);
                }
            }
        }

        // The chunk's mesh is created once and reused; Build has already cleared it.
        if (chunk.mesh == null) {
            chunk.mesh = tk2dUtil.CreateMesh();
        }
        chunk.mesh.vertices = vertices.ToArray();
        chunk.mesh.uv = uvs.ToArray();

        // set materials
        List<Material> materialsInUse = new List<Material>();
        // Only non-empty lists become submeshes. Materials are collected in the same
        // collection-then-material order as the triangles below, so submesh i matches material i.
        int actualSubmeshCount = 0;
        for (int spriteCollectionIndex = 0; spriteCollectionIndex < indicesPerCollectionPerMaterials.Count; ++spriteCollectionIndex) {
            List<int>[] indicesPerMaterial = indicesPerCollectionPerMaterials[spriteCollectionIndex];
            int index = 0;
            foreach (var indices in indicesPerMaterial) {
                if (indices.Count > 0) {
                    materialsInUse.Add(tileMap.SpriteCollectionInstList[spriteCollectionIndex].materialInsts[index]);
                    ++actualSubmeshCount;
                }
                ++index;
            }
        }
        // If no tile produced triangles, the submesh count and renderer materials are left as they
        // were.
        if (actualSubmeshCount > 0) {
            chunk.mesh.subMeshCount = actualSubmeshCount;
            chunk.gameObject.renderer.materials = materialsInUse.ToArray();

            int submeshIndex = 0;
            for (int spriteCollectionIndex = 0; spriteCollectionIndex < indicesPerCollectionPerMaterials.Count; ++spriteCollectionIndex) {
                List<int>[] indicesPerMaterial = indicesPerCollectionPerMaterials[spriteCollectionIndex];
                foreach (var indices in indicesPerMaterial) {
                    if (indices.Count > 0) {
                        chunk.mesh.SetTriangles(indices.ToArray(), submeshIndex++);
                    }
                }
            }
        }

        chunk.mesh.RecalculateBounds();
        if (need_recalc_normals) {
            chunk.mesh.RecalculateNormals();
        }

        // update mesh filter
        MeshFilter meshFilter = chunk.gameObject.GetComponent<MeshFilter>();
        meshFilter.sharedMesh = chunk.mesh;
    }

    public static void Build(LTMap tileMap, bool editMode, bool forceBuild) {
        // Without forceBuild, only chunks marked Dirty are rebuilt.
        bool useOnlyDirty = !forceBuild;

        int numberOfLayers = tileMap.data.NumLayers;
        for (int layerIdx = 0; layerIdx < numberOfLayers; ++layerIdx) {
            LTLayer layer = tileMap.Layers[layerIdx];
            if (layer.IsEmpty) {
                continue;
            }

            LTLayerInfo layerInfo = tileMap.data.Layers[layerIdx];
            bool useSortingLayer = tileMap.data.useSortingLayers;
            for (int row = 0; row < layer.numberOfRow; ++row) {
                for (int col = 0; col < layer.numberOfCol; ++col) {
                    LTTileChunk chunk = layer.GetChunkByColRow(tileMap, col, row);

                    if (useOnlyDirty && !chunk.Dirty) {
                        continue;
                    }

                    // Clean up if mesh exists
                    if (chunk.mesh != null) {
                        // Cleared before the empty check so that a chunk which has become empty
                        // ends with no geometry.
                        chunk.mesh.Clear();
                    }

                    if (chunk.IsEmpty) {
                        continue;
                    }

                    // Chunk origin in pixels: column 2 with chunkWidth 256 gives x = 512.
                    Vector3 chunkOffset = new Vector3(col * layer.chunkWidth, row * layer.chunkHeight, 0);

                    // combine meshes
                    BuildForChunk(chunkOffset, layerInfo.tilePileOrder, tileMap, chunk);

                    // sorting layers
                    if (chunk.gameObject != null && useSortingLayer) {
                        // Sorting layer and order are set only when the map uses sorting layers
                        // and the chunk has a renderer.
                        Renderer renderer = chunk.gameObject.renderer;
                        if (renderer != null) {
                            renderer.sortingLayerName = layerInfo.sortingLayerName;
                            renderer.sortingOrder = layerInfo.sortingOrder;
                        }
                    }

                    if (chunk.mesh != null) {
                        tileMap.TouchMesh(chunk.mesh);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A DscWithY layer adds y / 100 to z, and every other order subtracts it, so y 3 gives +0.03
    /// or -0.03. The y passed in is already in metres.
    /// </summary>
    public static float CalcExtraZFromPos(Vector3 pos, LTTilePileOrder tilePileOrder) {
        return tilePileOrder == LTTilePileOrder.DscWithY ? (pos.y / 100f) : (-pos.y / 100f);
    }
}
