// Plain stand-in for the Unity engine, which can't be had here: keys, camera, animator, art and editor attributes.
// It draws nothing and plays no animation clip.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        None, Backspace, Tab, Return, CapsLock, Comma, Minus, Period, Slash, Semicolon, Quote, Equals, LeftBracket, Backslash,
        RightBracket, BackQuote, Insert, Delete, Home, End, PageUp, PageDown, UpArrow, DownArrow, LeftArrow, RightArrow, NumLock,
        LeftControl, RightControl, LeftAlt, RightAlt,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public class Camera : Behaviour {
        public float orthographicSize;
        public static Camera main => Engine.objects.Find(go => go.tag == "MainCamera" && go.activeInHierarchy)?.GetComponent<Camera>();
    }

    public class Animator : Behaviour {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        /// <summary>
        /// A trigger stays true here until it is set again, whereas Unity's Animator resets a
        /// trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public static class Debug {
        /// <summary>
        /// Draws nothing, whereas Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class Sprite : Object { }

    public class Mesh : Object {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;
    }

    public class MeshFilter : Component {
        public Mesh mesh;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) { }
    }
}
