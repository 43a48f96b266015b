// Stand-in for the game engine: Material and Shader (no renderer: a material keeps its shader and properties).
using System.Collections.Generic;

namespace UnityEngine {
    public class Material : Object {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var p in source.props) props[p.Key] = p.Value;
        }

        internal override Object CloneObject(System.Action<Transform> place) => new Material(this) { name = name + "(Clone)" };

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_ST_offset", Vector2.zero); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_ST_scale", Vector2.one); set => SetTextureScale("_MainTex", value); }

        T Get<T>(string name, T fallback) => props.TryGetValue(name, out var v) && v is T t ? t : fallback;
        // A material knows the properties set on it or on the material it was copied from.
        public bool HasProperty(string name) => props.ContainsKey(name);
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetInt(string name, int value) => props[name] = (float)value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureOffset(string name, Vector2 value) { props[name + "_ST_offset"] = value; props.TryAdd(name, null); }
        public void SetTextureScale(string name, Vector2 value) { props[name + "_ST_scale"] = value; props.TryAdd(name, null); }
        // Nothing is drawn: true when it has a shader to draw with.
        public bool SetPass(int pass) => shader != null;
    }

    public class Shader : Object {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        // One Shader object per name, as the engine's shaders are assets.
        public static Shader Find(string name) {
            if (name == null) return null;
            lock (byName) {
                if (!byName.TryGetValue(name, out var s) || s == null) byName[name] = s = new Shader { name = name };
                return s;
            }
        }
    }
}
