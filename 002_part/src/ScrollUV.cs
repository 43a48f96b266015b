/*
 * Scrolls the renderer's main texture offset linearly with game time. At the default 0.5 per axis,
 * the offset reaches (1, 1) after 2 seconds.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ScrollUV : MonoBehaviour
{
    public float scrollSpeed_X;
    public float scrollSpeed_Y;

    public ScrollUV()
    {
        scrollSpeed_X = 0.5f;
        scrollSpeed_Y = 0.5f;
    }

    public virtual void Update()
    {
        float offset_X = Time.time * scrollSpeed_X;
        float offset_Y = Time.time * scrollSpeed_Y;
        this.renderer.material.mainTextureOffset = new Vector2(offset_X, offset_Y);
    }
}
