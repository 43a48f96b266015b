using System;
using UnityEngine;

/// <summary>
/// The render data of one chunk of a map layer: its game object and mesh, and whether it must be
/// rebuilt.
/// </summary>
[Serializable]
public class LTChunk {
    public GameObject gameObject;
    public Mesh mesh;

    [NonSerialized]
    public bool Dirty;

    public bool HasGameData { get { return gameObject != null || mesh != null; } }

    public void DestroyGameData(LTMap tileMap) {
        if (mesh != null) {
            tileMap.DestroyMesh(mesh);
        }
        if (gameObject != null) {
            tk2dUtil.DestroyImmediate(gameObject);
        }
        gameObject = null;
        mesh = null;
    }
}
