// Plain stand-in for the Unity engine, which can't be had here: objects, components, transforms, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            var root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var order = new List<object>();
            foreach (var go in root.Hierarchy()) {
                order.Add(go);
                order.AddRange(go.components);
            }
            // Every field, serialized or not, is copied to the clone, whereas Unity's Instantiate
            // carries over only serialized fields.
            foreach (var o in order) map[o] = ((Object)o).MemberwiseClone();
            foreach (var o in order) Remap(map[o], map);
            var clone = (GameObject)map[root];
            clone.name += "(Clone)";
            clone.transform.parent = null;
            clone.transform.localPosition = position;
            clone.transform.rotation = rotation;
            foreach (var o in order) Engine.Register((Object)map[o]);
            return (Object)map[original];
        }

        // Points every reference into the original's hierarchy at the clone's counterpart; lists and arrays are copied.
        static void Remap(object clone, Dictionary<object, object> map) {
            object Of(object v) => v != null && map.TryGetValue(v, out var m) ? m : v;
            for (var t = clone.GetType(); t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    var v = f.GetValue(clone);
                    if (v is Array a) {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++) copy.SetValue(Of(a.GetValue(i)), i);
                        v = copy;
                    } else if (v is IList l) {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in l) copy.Add(Of(e));
                        v = copy;
                    } else if (v is IDictionary d) {
                        var copy = (IDictionary)Activator.CreateInstance(v.GetType());
                        foreach (DictionaryEntry e in d) copy[e.Key] = Of(e.Value);
                        v = copy;
                    }
                    f.SetValue(clone, Of(v));
                }
        }

        /// <summary>
        /// Marks the whole hierarchy destroyed at once, even when given a component; Unity removes
        /// only that component, and not before the end of the frame.
        /// </summary>
        public static void DestroyObject(Object obj) {
            foreach (var go in ((obj as Component)?.gameObject ?? (GameObject)obj).Hierarchy()) go.destroyed = true;
        }
    }

    public class GameObject : Object {
        public string name, tag = "Untagged";
        bool active = true;
        internal bool destroyed;
        public readonly Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object", params Type[] components) {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.Register(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component, new() {
            var c = Attach(new T());
            Engine.Register(c);
            return c;
        }

        T Attach<T>(T c) where T : Component {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal IEnumerable<GameObject> Hierarchy() {
            yield return this;
            foreach (var child in transform.children)
                foreach (var go in child.gameObject.Hierarchy()) yield return go;
        }

        /// <summary>
        /// Only an exact name matches; unlike in Unity, a path with slashes finds nothing.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.Find(go => go.name == name && go.activeInHierarchy);

        public void SendMessage(string methodName, object value = null) {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour script) Engine.Call(script, methodName, value);
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.routine == routine);
        public static void print(object message) => Console.WriteLine(message);
    }

    public class Transform : Component {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get; internal set; }
        Vector3 origin => parent == null ? Vector3.zero : parent.position;
        // A parent's rotation turns its children's positions; rotations themselves don't compound here.
        Quaternion turn => parent == null ? Quaternion.identity : parent.rotation;
        public Vector3 position {
            get => origin + turn * localPosition;
            set => localPosition = Quaternion.Inverse(turn) * (value - origin);
        }

        public void SetParent(Transform p) {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = world;
        }

        public void SetSiblingIndex(int index) {
            parent.children.Remove(this);
            parent.children.Insert(Mathf.Clamp(index, 0, parent.children.Count), this);
        }

        /// <summary>
        /// Only children are counted here: a root transform has no parent, so this throws, while
        /// Unity also orders root objects.
        /// </summary>
        public int GetSiblingIndex() => parent.children.IndexOf(this);
    }

    public class RectTransform : Transform { }
}
