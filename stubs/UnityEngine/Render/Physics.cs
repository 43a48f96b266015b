// Stand-in for the game engine: colliders, layers and ray casts against the scene's box colliders.
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider : Component {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        // The distance along the ray where it enters this collider.
        internal virtual bool Intersect(Ray ray, out float distance) { distance = 0f; return false; }
    }

    public class BoxCollider : Collider {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Slab test in the box's own space (its transform's position, rotation and scale).
        internal override bool Intersect(Ray ray, out float distance) {
            var t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++) {
                if (Mathf.Abs(d[i]) < 1e-8f) {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                enter = Mathf.Max(enter, Mathf.Min(a, b));
                exit = Mathf.Min(exit, Mathf.Max(a, b));
            }
            // A ray that starts inside the box does not hit it.
            if (float.IsNegativeInfinity(enter) || enter > exit || enter < 0f) return false;
            distance = enter;
            return true;
        }
    }

    public class Collider2D : Behaviour { }

    public struct RaycastHit {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics {
        const int DefaultRaycastLayers = ~(1 << 2);

        // The nearest enabled collider of an active object, on a layer that ray casts see, that the ray enters.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            foreach (Collider c in EngineHost.FindObjects(typeof(Collider))) {
                if (!c.enabled || (DefaultRaycastLayers & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(ray, out var d) && d < nearest) {
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), collider = c };
                    nearest = d;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask {
        // The engine's own layers; the project's named layers take the free user layers (8-31) as first asked for.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        static readonly List<string> userLayers = new List<string>();

        public static int NameToLayer(string layerName) {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = System.Array.IndexOf(names, layerName);
            if (i >= 0) return i;
            lock (userLayers) {
                i = userLayers.IndexOf(layerName);
                if (i < 0 && userLayers.Count < 24) { i = userLayers.Count; userLayers.Add(layerName); }
                return i < 0 ? -1 : 8 + i;
            }
        }
    }
}
