// Part of the stand-in for the Unity engine: IMGUI, recorded as text (no layout, no drawing).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        static readonly GUIStyle s_none = new GUIStyle();

        /// <summary>
        /// Internal here, while Unity's GUIStyle constructors are public, so game code cannot
        /// create its own styles.
        /// </summary>
        internal GUIStyle() { }

        public int fontSize { get; set; }
        public static GUIStyle none => s_none;
    }

    public sealed class GUISkin : Object
    {
        public GUISkin() { }

        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle textField { get; } = new GUIStyle();
    }

    public static class GUI
    {
        // Like Unity, the skin goes back to the default before each OnGUI call.
        public static GUISkin skin
        {
            get => GuiRecord.skin;
            set => GuiRecord.skin = value ?? GuiRecord.defaultSkin;
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) => GuiRecord.BeginGroup();
        public static void EndHorizontal() => GuiRecord.EndGroup();

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal,
            bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar,
            params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }

        public static void FlexibleSpace() { }

        public static void Box(string text, params GUILayoutOption[] options) => GuiRecord.Add(text ?? "");
        public static void Label(string text, params GUILayoutOption[] options) => GuiRecord.Add(text ?? "");
        public static bool Button(string text, params GUILayoutOption[] options) => GuiRecord.Button(text);
        /// <summary>
        /// Unity's RepeatButton stays true on every frame the button is held; this one acts as a
        /// single click, like Button.
        /// </summary>
        public static bool RepeatButton(string text, params GUILayoutOption[] options) => GuiRecord.Button(text);

        public static string TextField(string text, params GUILayoutOption[] options) => GuiRecord.TextField(text, -1);
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) =>
            GuiRecord.TextField(text, maxLength);

        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption("MinWidth", minWidth);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption("ExpandWidth", expand ? 1f : 0f);
    }

    // The text one frame's OnGUI pass drew, and the clicks and typing the host fed for that pass.
    internal static class GuiRecord
    {
        internal static GUISkin defaultSkin = new GUISkin();
        internal static GUISkin skin = defaultSkin;
        internal static readonly List<(string label, int index)> clicks = new List<(string, int)>();
        internal static string typed;
        internal static string lastText = "";

        static readonly List<string> lines = new List<string>();
        static readonly Stack<List<string>> groups = new Stack<List<string>>();
        static readonly Dictionary<string, int> buttonsDrawn = new Dictionary<string, int>();

        internal static void Reset()
        {
            defaultSkin = new GUISkin();
            skin = defaultSkin;
            clicks.Clear();
            typed = null;
            lastText = "";
            lines.Clear();
            groups.Clear();
            buttonsDrawn.Clear();
        }

        internal static void BeginPass()
        {
            lines.Clear();
            groups.Clear();
            buttonsDrawn.Clear();
        }

        internal static void BeginCall() { skin = defaultSkin; }

        // Closes what an OnGUI call left open.
        internal static void EndCall()
        {
            while (groups.Count > 0) EndGroup();
        }

        internal static void EndPass()
        {
            EndCall();
            lastText = string.Join("\n", lines);
            clicks.Clear();
            typed = null;
        }

        internal static void Add(string item)
        {
            if (groups.Count > 0) groups.Peek().Add(item);
            else lines.Add(item);
        }

        internal static void BeginGroup() => groups.Push(new List<string>());

        internal static void EndGroup()
        {
            if (groups.Count == 0) return;
            List<string> items = groups.Pop();
            if (items.Count > 0) Add(string.Join(" | ", items));
        }

        internal static bool Button(string label)
        {
            label = label ?? "";
            Add("[" + label + "]");
            buttonsDrawn.TryGetValue(label, out int n);
            buttonsDrawn[label] = n + 1;
            // Unity answers true on a mouse release inside the button; here only a click the host
            // queued for this label and this same-label occurrence in the pass counts, and it is
            // used once: the second button drawn as [OK] matches a queued (OK, 1).
            int i = clicks.FindIndex(c => c.label == label && c.index == n);
            if (i < 0) return false;
            clicks.RemoveAt(i);
            return true;
        }

        internal static string TextField(string text, int maxLength)
        {
            if (typed != null)
            {
                text = typed;
                typed = null;
                if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
            }
            text = text ?? "";
            Add("{" + text + "}");
            return text;
        }
    }
}
