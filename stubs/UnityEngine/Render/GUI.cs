// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent), fonts, text enums and UIVertex:
// values are held; nothing is drawn and no button is ever pressed.
using System;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        public int fontSize { get; set; }
        /// <summary>
        /// Always reports true in this stub. In Unity the value depends on how the font asset was
        /// imported.
        /// </summary>
        public bool dynamic { get { return true; } }
    }

    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = Vector3.back,
            tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255),
        };
    }

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    [Serializable]
    public sealed class GUIStyle
    {
        public GUIStyle() { }

        /// <summary>
        /// Copies only the size, style, alignment, wrapping, rich text, font and the normal state.
        /// The hover and active states start fresh. Unity's copy constructor copies every setting
        /// of the source style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            font = other.font;
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public Font font { get; set; }

        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public class GUIContent
    {
        public GUIContent() : this(string.Empty) { }
        public GUIContent(string text) : this(text, null, string.Empty) { }
        public GUIContent(Texture image) : this(string.Empty, image, string.Empty) { }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }

        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }

        public static GUIContent none { get { return new GUIContent(string.Empty); } }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly object value;

        internal GUILayoutOption(string type, object value) { this.type = type; this.value = value; }
    }

    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        /// <summary>
        /// Returns the given text unchanged because no typing is ever seen. In Unity the call
        /// returns the text as the user edited it.
        /// </summary>
        public static string TextField(Rect position, string text) { return text; }
    }

    public class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
    }
}
