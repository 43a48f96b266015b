/*
 * Pools inactive instances, keyed by their source prefab. Spawn reuses the most recently recycled
 * instance or instantiates a new one, then parents it, resets it and activates it. Recycle
 * deactivates an instance and parks it under the pool object. Callers must pass the same prefab to
 * both calls, or instances go into the wrong list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class GameObjectPool : SingletonMonoBehaviour<GameObjectPool> {

    private readonly int INIT_POOL_SIZE = 9;
    private Dictionary<GameObject, List<GameObject>> mGameObjectPool = new Dictionary<GameObject, List<GameObject>>();
    
    public GameObject Spawn(GameObject prefab, Transform parent) {
        if (prefab == null) {
            return null;
        }
        
        GameObject go = null;
        List<GameObject> goList;
        if (mGameObjectPool.TryGetValue(prefab, out goList) && goList != null && goList.Count > 0) {
            go = goList[goList.Count - 1];
            goList.RemoveAt(goList.Count - 1);
        }
        
        // This branch also runs when a pooled entry was destroyed elsewhere, because Unity's null
        // comparison treats a destroyed object as null.
        if (go == null) { 
            go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        }
        
        Transform trans = go.transform;
        trans.parent = parent;
        // Position and scale are reset relative to the new parent. Rotation is left as it was.
        trans.localPosition = Vector3.zero;
        trans.localScale = Vector3.one;

        go.SetActive(true);
        return go;
    }
    
    public void Recycle(GameObject prefab, GameObject objToRecycle) {
        if (prefab == null) {
            return;
        }
        
        if (objToRecycle == null) {
            return;
        }
        
        objToRecycle.SetActive(false);
        Transform trans = objToRecycle.transform;
        if (trans == null) {
            return;
        }
        
        trans.parent = this.transform;

        List<GameObject> goList;
        if (mGameObjectPool.TryGetValue(prefab, out goList)) {
            if (goList != null) {
                goList.Add(objToRecycle);
            } else {
                // A key that holds a null list gets a fresh list.
                mGameObjectPool[prefab] = new List<GameObject>(INIT_POOL_SIZE) { objToRecycle };
            }
        } else {
            mGameObjectPool.Add(prefab, new List<GameObject>(INIT_POOL_SIZE) { objToRecycle });
        }
    }
    
    public void ClearPool(GameObject prefab) {
        if (prefab == null) {
            return;
        }
        
        List<GameObject> goList;
        if (mGameObjectPool.TryGetValue(prefab, out goList)) {
            if (goList != null) {
                // The loop runs from the end, so RemoveAt does not shift entries that are still to
                // be visited.
                for (int i = goList.Count - 1; i >= 0; i--) {
                    GameObject go = goList[i];
                    goList.RemoveAt(i);
                    UnityEngine.Object.Destroy(go.gameObject);
                }
            }

            goList = null;
            mGameObjectPool.Remove(prefab);
        }
    }
    
    public void ClearPoolAll() {
        // Destroying the pool object also destroys its children, which include every recycled
        // instance parked under it.
        UnityEngine.Object.Destroy(gameObject);
    }
}
