// Stand-in for the game engine: the scene object with its components, name, tag, layer and active flag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public sealed partial class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, keepOnLoad, asset;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) {
            foreach (var type in components) AddComponent(type);
        }
        // asset: a prefab-like object outside the scene (not found, not updated, copied by Instantiate).
        internal GameObject(string name, bool asset) {
            this.name = name;
            this.asset = asset;
            transform = new Transform();
            Attach(transform);
            EngineHost.Register(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored as the tag in this stub, with null turned into "Untagged"; Unity
        /// throws for a tag that is not defined in its tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        // In the running scene and active: its behaviours get their messages.
        internal bool InScene => !destroyed && activeInHierarchy && !transform.root.gameObject.asset;

        public void SetActive(bool value) {
            if (activeFlag == value) return;
            activeFlag = value;
            EngineHost.Refresh(this);
        }
        public void SetActiveRecursively(bool state) {
            foreach (var go in Tree()) go.activeFlag = state;
            EngineHost.Refresh(this);
        }
        // This object and all below it, depth first.
        internal IEnumerable<GameObject> Tree() {
            yield return this;
            foreach (var c in transform.children.ToArray())
                foreach (var go in c.gameObject.Tree()) yield return go;
        }

        internal void Attach(Component c) {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b) EngineHost.behaviours.Add(b);
        }

        public Component AddComponent(Type componentType) {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (componentType == typeof(Transform)) return transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Cloner.Defaults(c);
            Attach(c);
            EngineHost.RefreshOne(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(string className) => AddComponent(Messages.FindType(className));

        static bool Is(Component c, Type t) => !c.destroyed && t.IsInstanceOfType(c);
        static bool Named(Component c, string type) => !c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type);

        public Component GetComponent(Type type) => components.FirstOrDefault(c => Is(c, type));
        public T GetComponent<T>() => GetComponent(typeof(T)) is T r ? r : default;
        public Component GetComponent(string type) => components.FirstOrDefault(c => Named(c, type));
        public T[] GetComponents<T>() => components.Where(c => Is(c, typeof(T))).Cast<T>().ToArray();

        IEnumerable<Component> Below(bool includeInactive) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.ToArray());
        public Component GetComponentInChildren(Type type) => Below(false).FirstOrDefault(c => Is(c, type));
        public T GetComponentInChildren<T>() => GetComponentInChildren(typeof(T)) is T r ? r : default;
        public Component[] GetComponentsInChildren(Type type) => Below(false).Where(c => Is(c, type)).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Below(includeInactive).Where(c => Is(c, typeof(T))).Cast<T>().ToArray();

        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T c) return c;
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => SendMessage(methodName, value, true, options);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, false, options);
        void SendMessage(string m, object v, bool hasArg, SendMessageOptions o) => Messages.Send(new[] { this }, m, v, hasArg, o);
        public void BroadcastMessage(string methodName) => Messages.Send(Tree(), methodName, null, false, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object value) => Messages.Send(Tree(), methodName, value, true, SendMessageOptions.RequireReceiver);

        public static GameObject Find(string name) {
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.Split('/');
            bool fromRoot = parts[0].Length == 0;
            var path = parts.Where(p => p.Length > 0).ToArray();
            if (path.Length == 0) return null;
            foreach (var go in EngineHost.SceneObjects()) {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                var t = go.transform;
                int i = path.Length - 2;
                for (; i >= 0 && t.parent != null && t.parent.name == path[i]; i--) t = t.parent;
                if (i < 0 && (!fromRoot || t.parent == null)) return go;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// An undefined tag just gives an empty array here; Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineHost.SceneObjects().Where(g => g.activeInHierarchy && g.tagName == tag).ToArray();

        internal override Object CloneObject(Action<Transform> place) => Cloner.Clone(this, place);
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum Space { World = 0, Self = 1 }
}
