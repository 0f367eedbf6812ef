// Stand-in for Unity: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        public string name { get; set; } = string.Empty;
        internal bool destroyed;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool asset;
        /// <summary>
        /// Any string is accepted here. Unity throws for a tag that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here. Unity accepts only layers 0 to 31 and logs an error for anything
        /// else.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset) {
            this.name = name;
            this.asset = asset;
            AddComponent<Transform>();
            if (!asset) {
                Engine.objects.Add(this);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public T AddComponent<T>() where T : Component {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            if (!asset && activeInHierarchy) {
                Engine.Wake(c);
            }
            return c;
        }

        public T GetComponent<T>() where T : Component {
            foreach (Component c in components) {
                if (c is T t && !c.destroyed) {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Only records the flag, and wakes the tree on activation. Unity also sends OnEnable when
        /// an object is activated and OnDisable when it is deactivated; nothing here ever sends
        /// either.
        /// </summary>
        public void SetActive(bool value) {
            activeSelf = value;
            if (value && !asset && activeInHierarchy) {
                Engine.WakeTree(this);
            }
        }

        internal bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain flag: changing it sends no OnEnable or OnDisable, as it would in Unity. Engine
        /// skips disabled behaviours for Start, Update and OnGUI.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;
    }

    public class Transform : Component {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : parentTransform.rotation.Inverse() * value; }
        }
        public Vector3 eulerAngles {
            get { return rotation.EulerAngles(); }
            set { rotation = Quaternion.Euler(value); }
        }
        public Transform parent {
            get { return parentTransform; }
            set {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null) {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null) {
                    value.children.Add(this);
                }
                position = p;
                rotation = r;
            }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        internal Vector3 lossyScale {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }
        internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        internal Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 l = rotation.Inverse() * (p - position), s = lossyScale;
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }
    }
}
