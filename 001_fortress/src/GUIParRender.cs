/*
 * Hosts UI particle effects under a dedicated render camera. Init loads a prefab holding that
 * camera. InstantiatePar spawns particle prefabs beneath it and returns integer ids, and later
 * calls move, show, hide or delete a particle by its id. Positions given as screen rectangles
 * become offsets from the screen centre with y pointing up. The static Render draws the camera
 * manually when an instance with a camera exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIParRender : SingletonMonoBehaviour<GUIParRender> {

    private Camera mCamera = null;
    private GameObject mRenderGo = null;
    private Dictionary<int, GameObject> mId2ParGo = new Dictionary<int, GameObject>();
    /// <summary>
    /// This is the next id to hand out. It starts at 1 and only increases, so ids are never reused
    /// and -1 can signal a failed load.
    /// </summary>
    private int mMaxParId = 1;

    protected override void Init() {
        this.InitRender();
    }

    private void InitRender() {
        if (mCamera == null) {
            gameObject.layer = LayerMask.NameToLayer("GUIParticle");
            GameObject obj = Resources.Load("Prefabs/menu/GUIParticle/GUIParRender") as GameObject;
            if (obj != null) {
                mRenderGo = NGUITools.AddChild(this.gameObject, obj);

                mCamera = mRenderGo.GetComponentInChildren<Camera>();
                if (mCamera != null) {
                    // The aspect ratio comes from the design screen size, not from the window.
                    mCamera.aspect = (float)UIConstants.SCREEN_WIDTH / (float)UIConstants.SCREEN_HEIGHT;
                }
            }
        }
    }

    public void Free() {
        GameObject.Destroy(gameObject);
    }

    public int InstantiatePar(string resPath, Rect rect) {
        int parId = -1;
        GameObject par = Resources.Load(resPath) as GameObject;
        if (par != null) {
            GameObject parGo = NGUITools.AddChild(mRenderGo, par);
            mId2ParGo.Add(mMaxParId, parGo);
            parId = mMaxParId++;
            this.SetPosition(parId, rect);
        }

        return parId;
    }

    public void SetPosition(int parId, Rect guiRect) {
        GameObject go;
        if (mId2ParGo.TryGetValue(parId, out go)) {
            // The rect's centre is moved from top-left screen coordinates to an offset from the
            // screen centre, with y flipped. For example, on a 960x640 screen, x=100, w=200, y=50,
            // h=100 gives (-280, 220).
            guiRect.x = guiRect.x + guiRect.width / 2f - UIConstants.SCREEN_WIDTH / 2;
            guiRect.y = UIConstants.SCREEN_HEIGHT / 2 - (guiRect.y + guiRect.height / 2f);

            go.transform.localPosition = new Vector3(guiRect.x, guiRect.y, 0);
        }
    }

    public void SetPosition(int parId, Vector3 localPosition) {
        GameObject go;
        if (mId2ParGo.TryGetValue(parId, out go)) {
            go.transform.localPosition = localPosition;
        }
    }

    /// <summary>
    /// Removing an id destroys its GameObject; removing the last one destroys this whole
    /// renderer.
    /// </summary>
    public void DeletePar(int parId) {
        if (mId2ParGo.ContainsKey(parId)) {
            GameObject.Destroy(mId2ParGo[parId]);
            mId2ParGo.Remove(parId);
        }

        // This check also runs when parId was unknown, so a call made while the map is already
        // empty frees the renderer too.
        if (mId2ParGo.Count <= 0) {
            this.Free();
        }
    }

    public void StartParPlay(int parId) {
        GameObject go;
        if (mId2ParGo.TryGetValue(parId, out go)) {
            NGUITools.SetActive(go, true);
        }
    }

    public void StopParPlay(int parId) {
        GameObject go;
        if (mId2ParGo.TryGetValue(parId, out go)) {
            NGUITools.SetActive(go, false);
        }
    }

    public static void Render() {
        if (SingletonMonoBehaviour<GUIParRender>.HaveInstance && SingletonMonoBehaviour<GUIParRender>.Instance.mCamera != null) {
            SingletonMonoBehaviour<GUIParRender>.Instance.mCamera.Render();
        }
    }
}
