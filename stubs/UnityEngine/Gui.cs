// Stand-in for Unity's engine (UnityEngine.dll): immediate-mode GUI, Input, Event and KeyCode.
// Nothing is drawn: captions are recorded and the controls answer what EngineHost (the player) set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, MiddleLeft = 3, MiddleCenter = 4 }
    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, L = 108, W = 119, LeftControl = 306 }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

    public class GUIContent
    {
        public string text;
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), onNormal = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public bool wordWrap, stretchWidth = true, stretchHeight;
        public float fixedWidth, fixedHeight;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            onNormal = new GUIStyleState { background = other.onNormal.background, textColor = other.onNormal.textColor };
            alignment = other.alignment; fontSize = other.fontSize; wordWrap = other.wordWrap;
            stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
        }
        public static GUIStyle none { get { return new GUIStyle(); } }

        // Text metrics: a character is 0.6 em wide, a line 1.2 em high.
        float Size { get { return fontSize > 0 ? fontSize : 13; } }
        string[] Lines(GUIContent c) { return (c == null || c.text == null ? "" : c.text).Split('\n'); }
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0) return fixedHeight;
            int lines = 0;
            foreach (var l in Lines(content))
                lines += wordWrap && width > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * Size * 0.6f / width)) : 1;
            return lines * Size * 1.2f;
        }
        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            int chars = 0, word = 0;
            foreach (var l in Lines(content))
            {
                chars = Math.Max(chars, l.Length);
                foreach (var w in l.Split(' ')) word = Math.Max(word, w.Length);
            }
            maxWidth = fixedWidth > 0 ? fixedWidth : chars * Size * 0.6f;
            minWidth = fixedWidth > 0 ? fixedWidth : wordWrap ? word * Size * 0.6f : maxWidth;
        }
    }

    public sealed class GUISettings { public Color cursorColor = Color.black; }
    public sealed class GUISkin { public GUISettings settings = new GUISettings(); }
    public class TextEditor { }

    public static class GUIUtility
    {
        static readonly Dictionary<string, object> states = new Dictionary<string, object>();
        public static int keyboardControl { get; set; }
        public static object GetStateObject(Type t, int controlID)
        {
            object o;
            string key = t.FullName + controlID;
            if (!states.TryGetValue(key, out o)) states[key] = o = Activator.CreateInstance(t);
            return o;
        }
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static int depth { get; set; }
        /// <summary>
        /// GUI.enabled starts false here until BeginFrame sets it to true at the start of each
        /// frame; in Unity it is true by default.
        /// </summary>
        public static bool enabled { get; set; }
        static string nextName;

        static void Caption(string text) { if (!string.IsNullOrEmpty(text)) Gui.captions.Add(text); }
        public static void Label(Rect position, string text) { Caption(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Caption(text); }
        public static void Box(Rect position, string text) { Caption(text); }
        public static bool Button(Rect position, string text) { return Button(position, text, null); }
        /// <summary>
        /// Returns true only when the host's queued press equals this caption, and then clears that
        /// press, so one press answers one button; Unity returns true when the user clicks the
        /// control.
        /// </summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Caption(text);
            if (!string.IsNullOrEmpty(text)) Gui.buttons.Add(text);
            if (!enabled || Gui.press == null || Gui.press != text) return false;
            Gui.press = null;
            Gui.pressed = true;
            return true;
        }
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the texture in the rectangle.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, maxLength, null); }
        /// <summary>
        /// The text changes only when the host typed text for this control name, or for the first
        /// field of the frame when no target name is set, and it is cut to maxLength; Unity edits
        /// the text from keyboard input instead.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            string name = nextName ?? "";
            nextName = null;
            Gui.fields.Add(name);
            if (Gui.typed != null && enabled && (Gui.typeInto == null ? Gui.fields.Count == 1 : Gui.typeInto == name))
            {
                text = Gui.typed.Length > maxLength && maxLength > 0 ? Gui.typed.Substring(0, maxLength) : Gui.typed;
                Gui.typed = null;
            }
            return text;
        }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            Caption(text);
            bool v;
            return enabled && text != null && Gui.toggles.TryGetValue(text, out v) ? v : value;
        }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            float v;
            return enabled && Gui.sliders.TryGetValue(Gui.sliderIndex++, out v) ? Mathf.Clamp(v, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue)) : value;
        }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                Caption(texts[i]);
                if (!string.IsNullOrEmpty(texts[i])) Gui.buttons.Add(texts[i]);
                if (enabled && Gui.press != null && Gui.press == texts[i]) { Gui.press = null; Gui.pressed = true; selected = i; }
            }
            return selected;
        }
        public static void SetNextControlName(string name) { nextName = name; }
        public static void FocusControl(string name) { Gui.focus = name; }

        internal static void BeginFrame() { enabled = true; depth = 0; nextName = null; }
    }

    // GUI state the host drives.
    static class Gui
    {
        internal static List<string> captions = new List<string>(), buttons = new List<string>(), fields = new List<string>();
        internal static List<string> lastCaptions = new List<string>(), lastButtons = new List<string>(), lastFields = new List<string>();
        internal static string press, typed, typeInto, focus;
        internal static bool pressed;
        internal static Dictionary<string, bool> toggles = new Dictionary<string, bool>();
        internal static Dictionary<int, float> sliders = new Dictionary<int, float>();
        internal static int sliderIndex;

        internal static void Begin() { captions = new List<string>(); buttons = new List<string>(); fields = new List<string>(); sliderIndex = 0; GUI.BeginFrame(); }
        internal static void End()
        {
            lastCaptions = captions; lastButtons = buttons; lastFields = fields;
            press = null; typed = null; toggles.Clear(); sliders.Clear();
        }
        internal static void Reset()
        {
            Begin(); End(); focus = null; pressed = false;
            GUIUtility.keyboardControl = 0;
        }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool mouseHeld, mouseDown;
        internal static Vector3 mouse;

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        /// <summary>
        /// Same as GetKey here: true for as long as the host holds the key, while Unity's
        /// GetKeyDown is true only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(string name)
        {
            foreach (var k in keys) if (string.Equals(k.ToString(), name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        /// <summary>
        /// Only button 0 ever answers here; Unity also reports the right and middle buttons, 1 and
        /// 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool anyKeyDown { get { return keys.Count > 0 || mouseDown; } }
    }

    public sealed class Event
    {
        static Event currentEvent = new Event();
        public static Event current { get { return currentEvent; } internal set { currentEvent = value; } }
        public EventType type = EventType.Repaint;
        public KeyCode keyCode;
        public Vector2 mousePosition;
        public int clickCount;
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag; } }
        public override string ToString() { return "Event:" + type + (keyCode != KeyCode.None ? " Character:\\0 Modifiers:None KeyCode:" + keyCode : ""); }
    }
}
