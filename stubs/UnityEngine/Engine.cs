// Stand-in for Unity: the part of the Unity player that runs the scene (messages, Instantiate, Destroy,
// scene loads, the frame). Not a Unity class: the host drives it as Unity's player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    internal static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int levelToLoad = -1;
        internal static string[] sceneNames = new string[0];
        internal static Action[] scenes = new Action[0];
        internal static bool quit;

        internal static void Send(Component target, string message, params object[] args) {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method)) {
                for (Type t = type; t != null && method == null; t = t.BaseType) {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[(type, message)] = method;
            }
            if (method == null) {
                return;
            }
            try {
                method.Invoke(target, args);
            } catch (TargetInvocationException e) {
                Console.WriteLine(e.InnerException);
            }
        }

        internal static void Wake(Component c) {
            if (c is MonoBehaviour b && !b.awoken) {
                b.awoken = true;
                behaviours.Add(b);
                Send(b, "Awake");
            }
        }

        internal static void WakeTree(GameObject g) {
            foreach (Component c in g.components.ToList()) {
                Wake(c);
            }
            foreach (Transform child in g.transform.children.ToList()) {
                if (child.gameObject.activeSelf) {
                    WakeTree(child.gameObject);
                }
            }
        }

        static bool Live(MonoBehaviour b) {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Frame(float deltaTime) {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour b in behaviours.ToList()) {
                if (Live(b) && !b.started) {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Physics.Triggers();
            // Only Start, Update and OnGUI are sent each frame. Unity also sends FixedUpdate and
            // LateUpdate, which behaviours here never receive.
            foreach (MonoBehaviour b in behaviours.ToList()) {
                if (Live(b) && b.started) {
                    Send(b, "Update");
                }
            }
            GUI.drawn.Clear();
            // OnGUI gets exactly one call per frame, with a Repaint event. Unity calls OnGUI
            // several times a frame: with a Layout event before Repaint, and again for each input
            // event.
            Event.current = new Event { type = EventType.Repaint };
            foreach (MonoBehaviour b in behaviours.ToList()) {
                if (Live(b) && b.started) {
                    Send(b, "OnGUI");
                }
            }
            while (toDestroy.Count > 0) {
                List<Object> list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (Object o in list) {
                    DestroyNow(o);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            if (levelToLoad >= 0) {
                int level = levelToLoad;
                levelToLoad = -1;
                Load(level);
            }
        }

        internal static void Load(int level) {
            foreach (GameObject g in objects.Where(o => o.transform.parent == null).ToList()) {
                DestroyNow(g);
            }
            objects.Clear();
            behaviours.Clear();
            Application.loadedLevel = level;
            scenes[level]();
        }

        internal static void LoadLevel(int level) { levelToLoad = level; }
        /// <summary>
        /// An unknown name gives -1, so nothing loads and no message appears. Unity logs an error
        /// for a level that is not in the build.
        /// </summary>
        internal static void LoadLevel(string name) { levelToLoad = Array.IndexOf(sceneNames, name); }

        internal static void Destroy(Object obj) {
            // Assets, and components on assets, are skipped silently here. Unity refuses to
            // destroy an asset and logs an error.
            if (obj && !(obj is GameObject g && g.asset) && !(obj is Component c && c.gameObject.asset)) {
                toDestroy.Add(obj);
            }
        }

        static void DestroyNow(Object obj) {
            if (obj.destroyed) {
                return;
            }
            if (obj is GameObject g) {
                foreach (Transform child in g.transform.children.ToList()) {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in g.components.ToList()) {
                    DestroyNow(c);
                }
                g.destroyed = true;
                objects.Remove(g);
                if (g.transform.parentTransform != null) {
                    g.transform.parentTransform.children.Remove(g.transform);
                }
            } else if (obj is Component c) {
                if (c is MonoBehaviour b && b.awoken) {
                    Send(b, "OnDestroy");
                }
                c.destroyed = true;
                if (!(c is Transform)) {
                    c.gameObject.components.Remove(c);
                }
            }
        }

        // Instantiate: the whole hierarchy, what Unity serializes copied, inner references pointed at the clones.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> made = new List<GameObject>();
            GameObject root = CloneTree(source, null, map, made);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map.ToList()) {
                if (pair.Key is Component from && !(from is Transform)) {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            foreach (GameObject g in made) {
                g.asset = false;
                objects.Add(g);
            }
            if (root.activeSelf) {
                WakeTree(root);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made) {
            GameObject g = new GameObject(source.name, true) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            made.Add(g);
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            if (parent != null) {
                g.transform.parentTransform = parent;
                parent.children.Add(g.transform);
            }
            foreach (Component c in source.components.Skip(1)) {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) {
                CloneTree(child.gameObject, g.transform, map, made);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
                bool own = t.Assembly == typeof(Engine).Assembly;
                if (t == typeof(MonoBehaviour)) {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // For types in this assembly every instance field is copied, including private
                    // and readonly ones. Unity copies only serialized fields, so the clone's other
                    // private fields start at their defaults in Unity. For other types, custom
                    // serializable classes and structs outside UnityEngine are left at default
                    // here, though Unity copies them.
                    if (own || f.IsPublic && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && Serialized(f.FieldType)) {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static bool Serialized(Type t) {
            if (t.IsArray) {
                return Serialized(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                return Serialized(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Namespace == "UnityEngine";
        }

        static object CopyValue(object value, Dictionary<Object, Object> map) {
            if (value is Object o) {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array a) {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) {
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            return value;
        }
    }
}
