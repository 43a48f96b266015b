// Stand-in for the game engine: colliders, layers and ray casts against the scene's box colliders.
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider : Component {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        // The distance along the ray where it enters this collider, and the surface normal there.
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal) { distance = 0f; normal = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Slab test in the box's own space (its transform's position, rotation and scale).
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal) {
            var t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            distance = 0f; normal = Vector3.zero;
            for (int i = 0; i < 3; i++) {
                if (Mathf.Abs(d[i]) < 1e-8f) {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                float near = Mathf.Min(a, b), far = Mathf.Max(a, b);
                if (near > enter) { enter = near; axis = i; sign = d[i] > 0f ? -1f : 1f; }
                if (far < exit) exit = far;
            }
            // A ray that starts inside the box does not hit it.
            if (axis < 0 || enter > exit || enter < 0f) return false;
            var n = Vector3.zero; n[axis] = sign;
            normal = t.TransformDirection(n).normalized;
            distance = enter;
            return true;
        }
    }

    public class Collider2D : Behaviour { }

    public struct RaycastHit {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        // The nearest enabled collider of an active object on the mask's layers that the ray enters.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in EngineHost.FindObjects(typeof(Collider))) {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(ray, out var d, out var n) && d <= maxDistance && (!found || d < hitInfo.distance)) {
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
                    found = true;
                }
            }
            return found;
        }
    }

    public struct LayerMask {
        // The engine's own layers; the project's named layers take the free user layers (8-31) as first asked for.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        static readonly Dictionary<int, string> userLayers = new Dictionary<int, string>();

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName) {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = System.Array.IndexOf(names, layerName);
            if (i >= 0) return i;
            lock (userLayers) {
                foreach (var p in userLayers) if (p.Value == layerName) return p.Key;
                if (userLayers.Count == 24) return -1;
                int layer = 8 + userLayers.Count;
                userLayers[layer] = layerName;
                return layer;
            }
        }
        public static string LayerToName(int layer) {
            if (layer >= 0 && layer < names.Length) return names[layer];
            lock (userLayers) return userLayers.TryGetValue(layer, out var n) ? n : "";
        }
        public static int GetMask(params string[] layerNames) {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
