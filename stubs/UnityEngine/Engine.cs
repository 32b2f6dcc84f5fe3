// Plain stand-in for the Unity engine, which can't be had here: the player loop that runs the scripts frame by frame,
// coroutines, contacts and key input. Engine is not Unity's API: it is what the example calls to do the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static List<(MonoBehaviour owner, IEnumerator routine, float at)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();
        static List<(GameObject self, Collider2D other)> contacts = new List<(GameObject, Collider2D)>();
        internal static int frameCount;

        public static void Reset() {
            objects.Clear();
            scripts.Clear();
            coroutines.Clear();
            contacts.Clear();
            frameCount = 0;
            Input.Set(new KeyCode[0], Enum.GetValues<KeyCode>());
        }

        internal static void Register(Object o) {
            if (o is GameObject go) objects.Add(go);
            if (o is MonoBehaviour script) {
                script.started = false;
                scripts.Add(script);
            }
        }

        public static void Frame(KeyCode[] down = null, KeyCode[] up = null) {
            down ??= new KeyCode[0];
            up ??= new KeyCode[0];
            Input.Set(down, up);
            foreach (var s in scripts.ToArray())
                if (!s.started && s.gameObject.activeInHierarchy) {
                    s.started = true;
                    Call(s, "Start");
                }
            foreach (var (self, other) in contacts.ToArray())
                if (self.activeInHierarchy && other.gameObject.activeInHierarchy) Broadcast(self, "OnTriggerStay2D", other);
            foreach (var s in Running()) Call(s, "Update");
            foreach (var c in coroutines.ToArray())
                if (Time.time + 1e-4f >= c.at && coroutines.Remove(c)) Resume(c.owner, c.routine);
            // Unity calls OnGUI several times per frame for layout, repaint and input events; here
            // it runs only once for each pressed or released key, always with a key event.
            foreach (var key in down.Concat(up)) {
                Event.current = new Event { isKey = true, keyCode = key };
                foreach (var s in Running()) Call(s, "OnGUI");
            }
            foreach (var go in objects.ToArray())
                if (go.destroyed) {
                    objects.Remove(go);
                    go.transform.parent?.children.Remove(go.transform);
                }
            scripts.RemoveAll(s => s.gameObject.destroyed);
            coroutines.RemoveAll(c => c.owner.gameObject.destroyed);
            contacts.RemoveAll(c => c.self.destroyed);
            frameCount++;
        }

        static IEnumerable<MonoBehaviour> Running() => scripts.ToArray().Where(s => s.started && s.gameObject.activeInHierarchy);

        // A contact of self (and its children) with another object's trigger, as the engine's physics would report it.
        public static void Touch(GameObject self, Collider2D other) => contacts.Add((self, other));

        public static void Leave(GameObject self, Collider2D other) {
            if (contacts.Remove((self, other))) Broadcast(self, "OnTriggerExit2D", other);
        }

        static void Broadcast(GameObject self, string method, object arg) {
            foreach (var go in self.Hierarchy().ToArray()) go.SendMessage(method, arg);
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine) {
            // Any yielded value other than WaitForSeconds is treated here as a zero-second wait,
            // whereas Unity waits for a yielded coroutine to finish.
            if (routine.MoveNext()) coroutines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
        }

        internal static void Call(MonoBehaviour script, string method, object arg = null) {
            var m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            var ps = m.GetParameters();
            var args = ps.Length == 0 ? null : new[] { arg is IConvertible ? Convert.ChangeType(arg, ps[0].ParameterType) : arg };
            m.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time {
        /// <summary>
        /// Fixed at a sixtieth of a second here, whereas Unity measures each frame's real duration;
        /// time likewise counts frames rather than elapsed time.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time => Engine.frameCount / 60f;
    }

    public static class Input {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        internal static void Set(KeyCode[] pressed, KeyCode[] released) {
            down = new HashSet<KeyCode>(pressed);
            up = new HashSet<KeyCode>(released);
            held.UnionWith(pressed);
            held.ExceptWith(released);
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public class Event {
        public static Event current;
        public bool isKey;
        public KeyCode keyCode;
    }
}
