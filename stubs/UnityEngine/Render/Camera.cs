// Stand-in for the game engine: Camera (nothing is drawn; the projection between world, viewport and
// screen is computed from the camera's transform, its lens and the screen or target texture size).
using System.Linq;

namespace UnityEngine {
    public class Camera : Behaviour {
        // The camera whose Render() is running, else null.
        public static Camera current { get; private set; }
        public static Camera main => EngineHost.FindObjects(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        float? aspectSet;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        // The normalized part of the screen (or target texture) the camera draws into.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect {
            get {
                float x0 = Mathf.Clamp01(rect.xMin), y0 = Mathf.Clamp01(rect.yMin), x1 = Mathf.Clamp01(rect.xMax), y1 = Mathf.Clamp01(rect.yMax);
                return new Rect(x0 * TargetWidth, y0 * TargetHeight, (x1 - x0) * TargetWidth, (y1 - y0) * TargetHeight);
            }
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        // Width over height of the view unless set.
        public float aspect {
            get => aspectSet ?? (pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f);
            set => aspectSet = value;
        }

        // Half the view's height and width at distance z in front of the camera.
        float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position) {
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float h = HalfHeight(local.z), w = h * aspect;
            return new Vector3((local.x / w + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            float h = HalfHeight(position.z), w = h * aspect;
            var local = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position) {
            var v = WorldToViewportPoint(position);
            var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            var r = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
        }
        // From the near plane, through the screen point.
        public Ray ScreenPointToRay(Vector3 position) {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        // Nothing is drawn: the camera's scripts get OnPreRender and OnPostRender, with this camera current.
        public void Render() {
            var previous = current;
            current = this;
            try {
                Messages.Send(new[] { gameObject }, "OnPreRender", null, false, SendMessageOptions.DontRequireReceiver);
                Messages.Send(new[] { gameObject }, "OnPostRender", null, false, SendMessageOptions.DontRequireReceiver);
            } finally { current = previous; }
        }
    }

    public class Light : Behaviour { }

    public static class RenderSettings {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
