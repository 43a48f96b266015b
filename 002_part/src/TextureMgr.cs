/*
 * Gives TextureMgrCS a typed singleton. instance() casts the base-class singleton to TextureMgr
 * and caches it. Awake destroys its own game object if a cached instance already exists.
 */
using System;
using UnityEngine;
using C = Constant;
using fortress;

[Serializable]
public class TextureMgr : TextureMgrCS
{
    private bool otaForceUpdate;
    private UnityScript.Lang.Array assetBundlesImages;
    private bool bLoaded;
    private UnityScript.Lang.Array retryQueue;
    private HashObject updateAssets;
    private static TextureMgr singleton;

    public virtual void Awake()
    {
        if (singleton)
            UnityEngine.Object.Destroy(gameObject);
    }

    public static TextureMgr instance()
    {
        // The `as` cast gives null when the base instance is not a TextureMgr, so the lookup runs
        // again on the next call.
        if (singleton == null)
            singleton = (TextureMgrCS.instance() as TextureMgr);
        return singleton;
    }
}
