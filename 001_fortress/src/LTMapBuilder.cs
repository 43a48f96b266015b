/*
 * Builds and maintains the scene objects of a tile map from its layer data. InitDataStore first
 * lines the map's layer list up with data.Layers, so later passes can index both by the same layer
 * position. CreateRenderData then creates or destroys layer and chunk GameObjects and places them
 * in depth. SpawnPrefabs instantiates tile prefabs under those chunk objects and reuses earlier
 * instances. The integer helpers treat a raw tile as a tile id in the low 24 bits with flag bits
 * above it, where -1 means no tile.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LTMapBuilder {

	// Initializes the tileMap instance datastore
	// This function will only allocate or deallocate data in tileMap.Layers
	// It still retains the contents of the layers that were allocated
	public static bool InitDataStore(LTMap tileMap) {
		tileMap.UpdateSelfData();
		bool modified = false;


		int newNumLayers = tileMap.data.NumLayers;

		// With no list yet, one new layer is created per layer info in data order, and the map
		// always counts as modified.
		if (tileMap.Layers == null) {
			tileMap.Layers = new List<LTLayer>();

			for (int i = 0; i < newNumLayers; ++i) {
				tileMap.Layers.Add(new LTLayer(tileMap.data.Layers[i].hash, tileMap));
			}
			modified = true;
		}
		else {
			// Rebuilds the list in data order: an existing layer with a matching hash is kept,
			// each unmatched hash gets a new layer, and existing layers whose hash no longer
			// appears are dropped with their contents.
			List<LTLayer> newLayers = new List<LTLayer>();

			for (int i = 0; i < newNumLayers; ++i) {
				LTLayerInfo layerInfo = tileMap.data.Layers[i];

				bool foundLayer = false;
				for (int j = 0; j < tileMap.Layers.Count; ++j) {
					if (tileMap.Layers[j].hash == layerInfo.hash) {
						newLayers.Add(tileMap.Layers[j]);
						foundLayer = true;
						break;
					}
				}

				if (!foundLayer) {
					newLayers.Add(new LTLayer(layerInfo.hash, tileMap));
				}
			}

			// Compares the number of non-empty layers in the rebuilt list and in the previous one;
			// a different count, such as after dropping a non-empty layer, reports the map as
			// modified, while reordering alone does not.
			int originalNotEmpty = 0;
			foreach (LTLayer layer in newLayers) {
				if (!layer.IsEmpty)
					originalNotEmpty++;
			}

			int newNotEmpty = 0;
			foreach (LTLayer layer in tileMap.Layers) {
				if (!layer.IsEmpty)
					newNotEmpty++;
			}

			if (originalNotEmpty != newNotEmpty)
				modified = true;

			tileMap.Layers = newLayers;
		}

		return modified;
	}

	// This function cleans up the tile map references to unexisting tile collections.
	// It can happen if the referenced tile collection is changed and the editor window
	// is reopened (the old reference will be lost, leaving dangling references)
	// This call removes those tiles
	public static void CleanUp(LTMap map) {
		foreach (LTLayer layer in map.Layers) {
			foreach (LTTileChunk chunk in layer.chunks) {
				// Tiles are collected first and removed afterwards, because removing from
				// chunk.tiles inside its own foreach would throw InvalidOperationException.
				List<LTTile> removeTiles = new List<LTTile>();
				foreach (LTTile t in chunk.tiles) {
					// With 2 collections, for example, tiles whose id is 2 or higher are removed.
					if (t.spriteCollectionId >= map.Editor__SpriteCollectionList.Count) {
						removeTiles.Add(t);
					}
				}

				foreach (LTTile t in removeTiles) {
					chunk.tiles.Remove(t);
				}
			}
		}
	}

	public static void CreateRenderData(LTMap tileMap, bool editMode, Dictionary<LTLayer, bool> layersActive) {
		if (tileMap.renderData == null) {
			tileMap.renderData = tk2dUtil.CreateGameObject(tileMap.name + " Render Data");
		}
		
		tileMap.renderData.transform.position = tileMap.transform.position;
		tileMap.renderData.transform.localScale = tileMap.transform.localScale;

		// Layer depth accumulates: the first layer sits at 0 and each later layer subtracts its
		// own z value, so z values 0, 0.5 and 0.25 give 0, -0.5 and -0.75.
		float z = 0.0f;
		int layerId = 0;
		foreach (LTLayer layer in tileMap.Layers) {
			float zDelta = tileMap.data.Layers[layerId].z;
			if (layerId != 0) {
				z -= zDelta;
			}

			// Empty layers lose their GameObject and non-empty ones get one, so afterwards a layer
			// has an object exactly when it has content.
			if (layer.IsEmpty && layer.gameObject != null) {
				tk2dUtil.DestroyImmediate(layer.gameObject);
				layer.gameObject = null;
			} else if (!layer.IsEmpty && layer.gameObject == null) {
				GameObject go = layer.gameObject = tk2dUtil.CreateGameObject(string.Empty);
				go.transform.parent = tileMap.renderData.transform;
			}

			// Setup name and layer
			int unityLayerId = tileMap.data.Layers[layerId].unityLayer;

			if (layer.gameObject != null) {
				// Activation from layersActive is applied only outside edit mode, and only to
				// layers in the dictionary whose state differs.
				if (!editMode && layersActive.ContainsKey(layer) && layer.gameObject.activeSelf != layersActive[layer]) {
					layer.gameObject.SetActive(layersActive[layer]);
				}
				layer.gameObject.name = tileMap.data.Layers[layerId].name;
				
				// With layersFixedZ, each layer uses its own negated z instead of the accumulated
				// one.
				layer.gameObject.transform.localPosition = new Vector3(0, 0, tileMap.data.layersFixedZ == true?-zDelta:z);

				layer.gameObject.transform.localRotation = Quaternion.identity;
				layer.gameObject.transform.localScale = Vector3.one;

				layer.gameObject.layer = unityLayerId;
			}

			float chunkZ = 0;
			for (int y = 0; y != layer.numberOfRow; ++y) {
				for (int x = 0; x != layer.numberOfCol; ++x) {
					LTTileChunk chunk = layer.GetChunkByColRow(tileMap, x, y);
					// In edit mode, chunks of a layer that has an object are kept even when empty.
					bool deleteChunk = layer.IsEmpty || (chunk.IsEmpty == true);
					if (editMode && layer.gameObject != null) {
						deleteChunk = false; // no deletion during edit mode
					}

					if (deleteChunk && chunk.HasGameData) {
						chunk.DestroyGameData(tileMap);
					}
					else if (!deleteChunk && chunk.gameObject == null) {
						string chunkName = "Chunk" + y.ToString() + " " + x.ToString();
						GameObject go = chunk.gameObject = tk2dUtil.CreateGameObject(chunkName);
						go.transform.parent = layer.gameObject.transform;

						MeshFilter meshFilter = tk2dUtil.AddComponent<MeshFilter>(go);

						MeshRenderer meshRenderer = tk2dUtil.AddComponent<MeshRenderer>(go);

						chunk.mesh = tk2dUtil.CreateMesh();
						meshFilter.mesh = chunk.mesh;
					}
					
					if (chunk.gameObject != null) {
						// Each row sits a little further along z, so row 3 is offset by 3e-6.
						chunk.gameObject.transform.localPosition = layer.GetChunkPosition(tileMap, x, y) + new Vector3(0, 0, chunkZ);
						chunk.gameObject.transform.localRotation = Quaternion.identity;
						chunk.gameObject.transform.localScale = Vector3.one;

						chunk.gameObject.layer = unityLayerId;
					}
				}

				// add small offset so the chunk rows don't z fight
				chunkZ += 1e-6f;
			}

			layerId++;
		}
	}



	/// <summary>
	/// The low 24 bits hold the tile id, and the bits above are left for tk2dTileFlags.
	/// </summary>
	const int tileMask = 0x00ffffff;	// 16777215
	public static int GetTileFromRawTile(int rawTile) {
		if (rawTile == -1) {
			return -1;
		}

		return rawTile & tileMask;
	}

	/// <summary>
	/// Keeps the flag bits and replaces the id, so raw 0x01000005 with new id 7 gives 0x01000007.
	/// An empty cell (-1) becomes the bare new id with no flags.
	/// </summary>
	public static int ChangeTileIdFromRawTile(int rawTile, int newTileId) {
		if (rawTile == -1) {
			return newTileId;
		}
		int flags = rawTile & ~tileMask;
		return flags | newTileId;
	}

	/// <summary>
	/// Flag reads return false for an empty cell, and the setters below leave -1 untouched, so no
	/// flag edit can turn an empty cell into a tile.
	/// </summary>
	public static bool IsRawTileFlagSet(int rawTile, tk2dTileFlags flag) {
		if (rawTile == -1)
			return false;

		return ( ( rawTile & (int)flag ) != 0 );
	}

	public static void SetRawTileFlag(ref int rawTile, tk2dTileFlags flag, bool setValue) {
		if (rawTile == -1)
			return;

		rawTile = setValue ? 
			rawTile | (int)flag :
			rawTile & ~((int)flag);
	}

	public static void InvertRawTileFlag(ref int rawTile, tk2dTileFlags flag) {
		if (rawTile == -1)
			return;

		bool setValue = ( ( rawTile & (int)flag ) == 0 );

		rawTile = setValue ? 
			rawTile | (int)flag :
			rawTile & ~((int)flag);
	}

	/// <summary>
	/// Scales first, then turns a quarter ((x, y) becomes (y, -x)), then mirrors; z is kept. The
	/// order matters: with unit scale, (1, 2) with rot90 and flipH gives (-2, -1), while flipping
	/// before turning would give (2, 1).
	/// </summary>
	public static Vector3 ApplySpriteVertexTileFlags(Vector3 pos, Vector2 tileSize, bool flipH, bool flipV, bool rot90, Vector2 scale) {
		float aabbMinX = 0;
		float aabbMinY = 0;

		float x = (pos.x - aabbMinX) * scale.x;
		float y = (pos.y - aabbMinY) * scale.y;
		if (rot90) {
			var temp = x;
			x = y;
			y = -temp;
		}

		if (flipH) {
			x *= -1;
		}

		if (flipV) {
			y *= -1;
		}

		pos.x = aabbMinX + x;
		pos.y = aabbMinY + y;
		return pos;
	}

	public static void SpawnPrefabs(LTMap tileMap, bool forceBuild) {
		// Empty layers and empty chunks are skipped, so their tiles get no prefab.
		List<LTMap.LTPrefabInstance> newPrefabInstanceList = new List<LTMap.LTPrefabInstance>();
		int numLayers = tileMap.Layers.Count;
		for (int layerId = 0; layerId < numLayers; ++layerId) {
			LTLayer layer = tileMap.Layers[layerId];
			if (layer.IsEmpty) {
				continue;
			}
			LTLayerInfo layerInfo = tileMap.data.Layers[layerId];
			for (int chunkId = 0; chunkId < layer.chunks.Count; ++chunkId) {
				LTTileChunk chunk = layer.chunks[chunkId];
				if (chunk.IsEmpty) {
					continue;
				}
				SpawnPrefabsForChunk(tileMap, chunk, layerId, chunkId, layerInfo.tilePileOrder, newPrefabInstanceList);
			}
		}

		// Old instances that were not reused are destroyed. This runs after the rebuild because
		// reuse reads the old list, which is replaced only at the end.
		if (tileMap.prefabInstanceList != null) {
			foreach (LTMap.LTPrefabInstance oldInst in tileMap.prefabInstanceList) {
				if (oldInst.instance != null && !newPrefabInstanceList.Exists(p => p.instance == oldInst.instance)) {
					tk2dUtil.DestroyImmediate(oldInst.instance);
				}
			}
		}

		tileMap.prefabInstanceList = newPrefabInstanceList;
	}

	public static void SpawnPrefabsForChunk(LTMap tileMap, LTTileChunk chunk, 
		int layerId, int chunkId, LTTilePileOrder layerPileOrder, List<LTMap.LTPrefabInstance> prefabInstanceList) {
		List<LTTile> tileList = chunk.tiles;
		// Needs the chunk's GameObject, which CreateRenderData creates for non-empty chunks of
		// non-empty layers.
		Transform parentTransform = chunk.gameObject.transform;

		for (int i = 0; i < tileList.Count; ++i) {
			LTTile tile = tileList[i];

			Object prefab = tileMap.data.GetPrefab(tile.spriteCollectionId, tile.SpriteId);
			if (prefab == null) {
				continue;
			}

			// Instances are matched by layer, chunk and tile index, so reordering the tiles in a
			// chunk changes which instance each tile reuses.
			GameObject instance = GetExistingTilePrefabInstance(tileMap, layerId, chunkId, i);
			bool restoredFromExisting = instance != null;

			if (instance == null) {
				// The cast gives null when the prefab is not a GameObject, and such tiles are
				// skipped.
				instance = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			}

			if (instance != null) {
				GameObject prefabGO = prefab as GameObject;

				// Only fresh instances get the prefab name, and reused ones keep their current
				// name.
				if (!restoredFromExisting) {
					instance.name = prefab.name;
				}

				tk2dUtil.SetTransformParent(instance.transform, parentTransform);
				Vector3 newPos = tileMap.PixelToMetre(tile.SpritePos);
				newPos.z = LTMeshBuilder.CalcExtraZFromPos(newPos, layerPileOrder);
				instance.transform.localPosition = newPos;

                LTMap.LTPrefabInstance prefabInstance = new LTMap.LTPrefabInstance();
                prefabInstance.layerId = layerId;
                prefabInstance.chunkId = chunkId;
                prefabInstance.tileId = i;
                prefabInstance.instance = instance;
				prefabInstanceList.Add(prefabInstance);
			}
		}
	}

	public static GameObject GetExistingTilePrefabInstance(LTMap tileMap, int layerId, int chunkId, int tileId) {
		// Linear search where the first match wins; null means there is nothing to reuse.
		foreach (LTMap.LTPrefabInstance inst in tileMap.prefabInstanceList) {
			if (inst.layerId == layerId && inst.chunkId == chunkId && inst.tileId == tileId) {
				return inst.instance;
			} 
		}

		return null;
	}
}
