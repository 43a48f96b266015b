/*
 * Sets one render queue on the renderers of every particle system in this object and its children,
 * in the editor as well as at runtime.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetRenderQueue : MonoBehaviour
{
    public int renderQueue = 3000;

    // Use this for initialization
    void Start()
    {
        ParticleSystem[] allPcs = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem pc in allPcs)
        {
            if (pc == null) continue;
            Renderer r = pc.renderer;
            if (r == null) continue;

            // In the editor, play mode included, the shared asset changes for every user of the
            // material; builds edit per-renderer copies instead.
            if (Application.isEditor)
            {
                r.sharedMaterial.renderQueue = renderQueue;
            }
            else
            {
                r.material.renderQueue = renderQueue;
            }
        }
    }
}
