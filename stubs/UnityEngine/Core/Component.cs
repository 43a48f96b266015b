// Stand-in for the game engine: Component (a part of a GameObject) and Behaviour (one that can be enabled).
using System;

namespace UnityEngine {
    public partial class Component : Object {
        internal GameObject go;

        public GameObject gameObject => go;
        // Whether the object is active (the older name of gameObject.active).
        public bool active { get => go.active; set => go.active = value; }
        public Transform transform => go?.transform;
        /// <summary>
        /// A component without a GameObject keeps its own name here; in Unity every component
        /// belongs to one and its name is always the GameObject's name.
        /// </summary>
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        internal override Object CloneObject(Action<Transform> place) => Cloner.Clone(this, place);
    }

    public partial class Behaviour : Component {
        internal bool enabledFlag = true;
        public bool enabled {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; if (go != null) EngineHost.RefreshOne(this); }
        }
    }
}
