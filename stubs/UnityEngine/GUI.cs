// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIText...), plain: nothing is drawn or pressed.
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public enum FontStyle { Normal = 0, Bold = 1 }

    public class GUIContent
    {
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        /// <summary>
        /// Only the font size, font style, alignment and word wrap are copied, while Unity's copy
        /// constructor copies every setting of the style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
        }

        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }

        /// <summary>A rough size: each character half the font size wide, each line the font size high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            // A font size of 0 or less falls back to 12. For example, "ab\ncde" at size 20 gives 3
            // × 20 × 0.5 = 30 wide and 2 × 20 = 40 high.
            float size = fontSize > 0 ? fontSize : 12;
            return new Vector2(longest * size * 0.5f, lines.Length * size);
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle window { get; } = new GUIStyle();
        public GUIStyle horizontalScrollbar { get; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUIUtility
    {
        /// <summary>The system clipboard: here a plain holder of the last text copied.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; set; } = new GUISkin();
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DragWindow() { }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The width is ignored, unlike Unity, where the option fixes the laid-out width; Height
        /// does the same with the height.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        /// <summary>
        /// A button is never pressed here, whereas Unity returns true on the frame it is clicked;
        /// both overloads of Button and RepeatButton behave this way.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        /// <summary>
        /// The value comes back unchanged, while Unity flips it when the toggle is clicked.
        /// </summary>
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }

        /// <summary>
        /// The scroll position comes back as given because nothing scrolls, while Unity returns the
        /// position after the user scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView() { }

        /// <summary>Nothing is drawn, so the window function is not called; the window keeps its place.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return screenRect;
        }
    }

    /// <summary>The old GUIText component, kept as the code uses it.</summary>
    public sealed class GUIText : Behaviour
    {
        public string text { get; set; }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    /// <summary>The on-screen keyboard. None opens here: it is never active and never done.</summary>
    public sealed class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get { return false; } }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            return new TouchScreenKeyboard { text = text };
        }
    }
}
