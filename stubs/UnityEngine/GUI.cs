// Stand-in for Unity: the immediate-mode GUI. What is drawn each frame is kept for the host to show.
using System.Collections.Generic;

namespace UnityEngine {
    public enum EventType { Repaint, MouseUp }

    public class Event {
        public static Event current { get; internal set; } = new Event();
        public EventType type { get; internal set; }
    }

    public class GUIContent {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState {
        public Color textColor { get; set; }
    }

    public class GUIStyle {
        public int fontSize { get; set; } = 12;
        public GUIStyleState normal { get; } = new GUIStyleState();

        public Vector2 CalcSize(GUIContent content) {
            return new Vector2(content.text.Length * fontSize * 0.6f, fontSize * 1.2f);
        }
    }

    public class GUISkin {
        public GUIStyle label { get; } = new GUIStyle();
    }

    public static class GUI {
        internal struct Drawn {
            public Rect rect;
            public string text;
            public Texture texture;
        }
        internal static readonly List<Drawn> drawn = new List<Drawn>();

        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static GUISkin skin { get; } = new GUISkin();

        public static void DrawTexture(Rect position, Texture image) { drawn.Add(new Drawn { rect = position, texture = image }); }
        public static void Label(Rect position, string text) { drawn.Add(new Drawn { rect = position, text = text }); }
        /// <summary>
        /// The style is ignored here, unlike Unity, which draws the label with it.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

        // True while the left button is held over it.
        public static bool Button(Rect position, string text) {
            // Unity's GUI.Button returns true once, when a click is released inside it.
            drawn.Add(new Drawn { rect = position, text = text });
            return Input.GetKey(KeyCode.Mouse0) && position.Contains(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        }
    }
}
