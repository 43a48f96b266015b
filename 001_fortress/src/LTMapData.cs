using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The settings of a map: its layers, the prefabs standing in for sprites (one array per sprite
/// collection, indexed by tile id) and its building slots.
/// </summary>
[Serializable]
public class LTMapData {
    public List<LTLayerInfo> Layers = new List<LTLayerInfo>();
    public bool layersFixedZ;
    public bool useSortingLayers;
    public LTMapBuildingInfo buildingInfo = new LTMapBuildingInfo();

    [NonSerialized]
    public List<GameObject[]> prefabsList = new List<GameObject[]>();

    public int NumLayers { get { return Layers.Count; } }

    /// <summary>
    /// The prefab placed for a raw tile of a sprite collection, or null when it has none.
    /// </summary>
    public Object GetPrefab(int spriteCollectionId, int rawTile) {
        int tileId = LTMapBuilder.GetTileFromRawTile(rawTile);
        if (spriteCollectionId < 0 || spriteCollectionId >= prefabsList.Count) {
            return null;
        }
        GameObject[] prefabs = prefabsList[spriteCollectionId];
        if (tileId < 0 || tileId >= prefabs.Length) {
            return null;
        }
        return prefabs[tileId];
    }
}
