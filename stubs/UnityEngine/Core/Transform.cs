// Stand-in for the game engine: Transform, the place of a GameObject in the hierarchy (parent, children,
// local and world position, rotation and scale). Enumerating a Transform gives its children.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public partial class Transform : Component, IEnumerable {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        internal Transform() { }

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == (object)parentT) return;
            for (var t = p; t != null; t = t.parentT)
                if (t == (object)this) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            var (pos, rot, scale) = (position, rotation, lossyScale);
            SetParentRaw(p);
            if (worldPositionStays) {
                rotation = rot;
                position = pos;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            EngineHost.Refresh(gameObject);
        }
        internal void SetParentRaw(Transform p) {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }

        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException here; Unity throws a
        /// UnityException ("Transform child out of bounds").
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // A child by name, or a path of names "a/b" below this one.
        public Transform Find(string name) {
            if (name == null) return null;
            var t = this;
            foreach (var part in name.Split('/')) {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 position {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        public Vector3 TransformPoint(Vector3 p) {
            var q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p) {
            var q = Quaternion.Inverse(localRotation) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Matrix4x4 localToWorldMatrix {
            get {
                var m = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentT == null ? m : parentT.localToWorldMatrix * m;
            }
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

        public void Rotate(Vector3 eulerAngles) => localRotation = localRotation * Quaternion.Euler(eulerAngles);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }
}
