// Stand-in for Unity: keys, the mouse and touches, as the host sets them.
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Only these keys, numbered from zero, unlike Unity's KeyCode, whose values differ.
    /// </summary>
    public enum KeyCode { W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, RightShift, LeftControl, RightControl, Escape, Mouse0 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Vector3 mouse;
        internal static List<Touch> fingers = new List<Touch>();

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static Vector3 mousePosition { get { return mouse; } }
        public static Touch[] touches { get { return fingers.ToArray(); } }
    }
}
