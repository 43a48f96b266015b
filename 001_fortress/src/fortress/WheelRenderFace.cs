/*
 * Data for one quad passed to WheelRenderLayer.AddFace: screen rect, texture UV rect, UV
 * mirroring, vertex color.
 */
using UnityEngine;

namespace fortress
{
    public class WheelRenderFace
    {
        public Rect rect;
        public Rect uv;        
        public UVMirrorDirection uvMirrorDirection;

        public Color color = Color.white;

        public enum UVMirrorDirection
        {
            None,
            Vertical,
            Horizontal,
        }
    }
}
