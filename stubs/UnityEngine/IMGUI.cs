// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutUtility, GUIStyle, GUIContent,
// GUISkin, Event): a small one-pass layout that gives each control a rect, records what was drawn
// each frame (Drawn) and reports a mouse click on an enabled button or toggle under the mouse.
// Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, Repaint, Layout }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Event
    {
        public EventType type = EventType.Layout;
        public static Event current { get; internal set; } = new Event();
    }

    public class GUIStyleState
    {
        public Color textColor = Color.white;
        public Texture2D background;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new(), hover = new(), active = new(), focused = new(), onNormal = new(), onHover = new();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText = true;
        public RectOffset padding = new(), margin = new();
        public float fixedWidth, fixedHeight;

        public GUIStyle() { }
        /// <summary>
        /// Copies no focused, onNormal or onHover state: those keep fresh defaults, unlike Unity's
        /// copy constructor.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle;
            alignment = other.alignment; wordWrap = other.wordWrap; richText = other.richText;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            hover = new GUIStyleState { textColor = other.hover.textColor, background = other.hover.background };
            active = new GUIStyleState { textColor = other.active.textColor, background = other.active.background };
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
        }
        public static GUIStyle none => new GUIStyle();
        /// <summary>
        /// Gives a blank style carrying only the name; Unity looks the name up in the current skin.
        /// </summary>
        public static implicit operator GUIStyle(string name) => new GUIStyle { name = name };
    }

    public class GUIContent
    {
        public string text = "";
        public GUIContent() { }
        public GUIContent(string text) { this.text = text ?? ""; }
        public static GUIContent none => new GUIContent();
    }

    public class GUISkin
    {
        public GUIStyle label = new() { name = "label" };
        public GUIStyle button = new() { name = "button", alignment = TextAnchor.MiddleCenter };
        public GUIStyle toggle = new() { name = "toggle" };
        public GUIStyle box = new() { name = "box" };
    }

    public sealed class GUILayoutOption
    {
        internal readonly bool IsWidth;
        internal readonly float Value;
        internal GUILayoutOption(bool isWidth, float value) { IsWidth = isWidth; Value = value; }
    }

    /// <summary>One control drawn in the last GUI pass, in screen coordinates.</summary>
    public record DrawnControl(string Kind, string Text, Rect ScreenRect, bool Enabled);

    public static class GUI
    {
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true;
        public static Matrix4x4 matrix = Matrix4x4.Scale(Vector3.one);
        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>Everything the last finished GUI pass drew, in order.</summary>
        public static List<DrawnControl> Drawn { get; private set; } = new();
        private static List<DrawnControl> _drawing = new();
        private const float LineHeight = 22f, Spacing = 4f;

        private sealed class Frame
        {
            public Vector2 Origin;     // screen position of this frame's (0,0)
            public bool Clip;          // an area, group or scroll view: GetLastRect is relative to it
            public bool Horizontal;
            public float X, Y, Width, Height, Used, Extent;
        }
        private static readonly Stack<Frame> _frames = new();
        internal static Rect LastRect;

        internal static void BeginFrame()
        {
            _drawing = new List<DrawnControl>();
            _frames.Clear();
            _frames.Push(new Frame { Clip = true, Width = Screen.width, Height = Screen.height });
            // Each pass sees only MouseDown or Layout; Unity runs OnGUI more than once a frame,
            // with Layout and Repaint events.
            Event.current = new Event { type = Input.GetMouseButtonDown(0) ? EventType.MouseDown : EventType.Layout };
        }

        internal static void EndFrame() => Drawn = _drawing;

        private static Vector2 ClipOrigin => _frames.First(f => f.Clip).Origin;

        /// <summary>Places a control of the given size (NaN: let the layout choose) in the current group.</summary>
        internal static Rect Place(float width, float height, string text)
        {
            Frame f = _frames.Peek();
            if (float.IsNaN(height)) height = LineHeight;
            // Width is estimated at 8 px a character plus 12 rather than measured with the font;
            // for example, "Save" gives 44 px.
            if (float.IsNaN(width)) width = f.Horizontal ? Math.Max(8f * (text?.Length ?? 0) + 12f, 0f) : f.Width;
            Rect r;
            if (f.Horizontal) { r = new Rect(f.X + f.Used, f.Y, width, height); f.Used += width + Spacing; f.Extent = Math.Max(f.Extent, height); }
            else { r = new Rect(f.X, f.Y + f.Used, width, height); f.Used += height + Spacing; f.Extent = Math.Max(f.Extent, width); }
            // Rects are kept relative to the innermost clip (area, group, scroll view).
            Vector2 shift = f.Origin - ClipOrigin;
            LastRect = new Rect(r.x + shift.x, r.y + shift.y, r.width, r.height);
            return LastRect;
        }

        internal static (float w, float h) Size(GUILayoutOption[] options, GUIStyle style)
        {
            float w = float.NaN, h = float.NaN;
            if (style != null && style.fixedWidth > 0) w = style.fixedWidth;
            if (style != null && style.fixedHeight > 0) h = style.fixedHeight;
            foreach (var o in options ?? Array.Empty<GUILayoutOption>()) { if (o.IsWidth) w = o.Value; else h = o.Value; }
            return (w, h);
        }

        /// <summary>A clip-relative rect in screen coordinates.</summary>
        internal static Rect ToScreen(Rect local) => new Rect(local.x + ClipOrigin.x, local.y + ClipOrigin.y, local.width, local.height);

        /// <summary>Records a control at a clip-relative rect and tells whether the mouse clicked it.</summary>
        internal static bool Control(string kind, string text, Rect local)
        {
            Rect screen = ToScreen(local);
            _drawing.Add(new DrawnControl(kind, text ?? "", screen, enabled));
            // A click counts on mouse down here; a Unity button reports it on mouse up over the
            // same control.
            if (!enabled || Event.current.type != EventType.MouseDown || kind is "Label" or "Texture") return false;
            if (!screen.Contains(Input.GuiMouse)) return false;
            Input.ConsumeClick();
            return true;
        }

        internal static void PushGroup(bool horizontal, float width, float height)
        {
            Frame parent = _frames.Peek();
            Rect r = Place(width, float.IsNaN(height) ? 0 : height, null);
            // Undo the provisional advance; EndGroup advances the parent by the group's real size.
            parent.Used -= (parent.Horizontal ? r.width : r.height) + Spacing;
            var shift = parent.Origin - ClipOrigin;
            _frames.Push(new Frame { Origin = parent.Origin, X = r.x - shift.x, Y = r.y - shift.y, Horizontal = horizontal, Width = r.width, Height = height });
        }

        internal static void PopGroup()
        {
            Frame f = _frames.Pop();
            Frame parent = _frames.Peek();
            float w = f.Horizontal ? Math.Max(f.Used - Spacing, 0) : f.Width;
            float h = f.Horizontal ? f.Extent : Math.Max(f.Used - Spacing, 0);
            if (!float.IsNaN(f.Height) && f.Height > 0) h = f.Height;
            if (parent.Horizontal) { parent.Used += w + Spacing; parent.Extent = Math.Max(parent.Extent, h); }
            else parent.Used += h + Spacing;
            var shift = parent.Origin - ClipOrigin;
            LastRect = new Rect(f.X + shift.x, f.Y + shift.y, w, h);
        }

        internal static void PushClip(Rect local, Vector2 scroll)
        {
            Vector2 origin = ClipOrigin + local.position - scroll;
            _frames.Push(new Frame { Origin = origin, Clip = true, Width = local.width, Height = local.height });
        }

        internal static void PopClip()
        {
            while (_frames.Count > 1 && !_frames.Pop().Clip) { }
        }

        public static void DrawTexture(Rect position, Texture image) => Control("Texture", image?.name, position);
        public static void Label(Rect position, string text) => Control("Label", text, position);
        public static void Label(Rect position, string text, GUIStyle style) => Control("Label", text, position);
        public static bool Button(Rect position, string text) => Control("Button", text, position);
        public static void BeginGroup(Rect position) => PushClip(position, Vector2.zero);
        public static void EndGroup() => PopClip();
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            PushClip(position, scrollPosition);
            return scrollPosition;
        }
        public static void EndScrollView() => PopClip();
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) => new(true, w);
        public static GUILayoutOption Height(float h) => new(false, h);
        /// <summary>
        /// Treated as a fixed width, not a minimum.
        /// </summary>
        public static GUILayoutOption MinWidth(float w) => new(true, w);
        /// <summary>
        /// The argument is ignored: either value lets the layout choose, as if no width were given.
        /// </summary>
        public static GUILayoutOption ExpandWidth(bool expand) => new(true, float.NaN);

        public static void Label(string text, params GUILayoutOption[] options) => Label(text, null, options);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => Label(content.text, null, options);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Label(content.text, style, options);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var (w, h) = GUI.Size(options, style);
            GUI.Control("Label", text, GUI.Place(w, h, text));
        }

        public static bool Button(string text, params GUILayoutOption[] options) => Button(text, null, options);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var (w, h) = GUI.Size(options, style);
            return GUI.Control("Button", text, GUI.Place(w, h, text));
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => Toggle(value, text, null, options);
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var (w, h) = GUI.Size(options, style);
            return GUI.Control("Toggle", text, GUI.Place(w, h, text)) ? !value : value;
        }

        /// <summary>
        /// In a horizontal group this gives a 0-wide rect, so it advances only by the 4 px spacing;
        /// Unity spaces along the group's direction.
        /// </summary>
        public static void Space(float pixels) => GUI.Place(0, pixels, null);
        /// <summary>
        /// Does nothing here; Unity fills the leftover space.
        /// </summary>
        public static void FlexibleSpace() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) => BeginHorizontal((GUIStyle)null, options);
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            var (w, h) = GUI.Size(options, null);
            GUI.PushGroup(true, w, h);
        }
        public static void EndHorizontal() => GUI.PopGroup();

        public static void BeginVertical(params GUILayoutOption[] options) => BeginVertical((GUIStyle)null, options);
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            var (w, h) = GUI.Size(options, null);
            GUI.PushGroup(false, w, h);
        }
        public static void EndVertical() => GUI.PopGroup();

        public static void BeginArea(Rect screenRect) => GUI.PushClip(screenRect, Vector2.zero);
        public static void EndArea() => GUI.PopClip();

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) =>
            BeginScrollView(scrollPosition, null, options);
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
        {
            var (w, h) = GUI.Size(options, null);
            // With no height option a scroll view gets 300 px here; Unity sizes it from the
            // layout.
            if (float.IsNaN(h)) h = 300f;
            Rect r = GUI.Place(w, h, null);
            if (Input.Wheel != 0 && GUI.ToScreen(r).Contains(Input.GuiMouse)) { scrollPosition.y += Input.Wheel; Input.Wheel = 0; }
            if (scrollPosition.y < 0) scrollPosition.y = 0;
            if (scrollPosition.x < 0) scrollPosition.x = 0;
            GUI.PushClip(r, scrollPosition);
            return scrollPosition;
        }
        public static void EndScrollView() => GUI.PopClip();
    }

    public static class GUILayoutUtility
    {
        /// <summary>The last control's or group's rect, relative to the innermost area, group or scroll view.</summary>
        public static Rect GetLastRect() => GUI.LastRect;
    }
}
