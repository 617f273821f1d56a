// Stand-in for the Unity engine (UnityEngine): Input (nothing is ever pressed or touched).
namespace UnityEngine
{
    /// <summary>
    /// Fakes Unity's input with nothing pressed: key and mouse queries give false, touchCount is
    /// zero and mousePosition is the origin, where Unity reports the real devices.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27, A = 97, C = 99, D = 100, F = 102, G = 103, H = 104, O = 111, S = 115, W = 119 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString { get { return ""; } }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        internal static void Reset()
        {
            multiTouchEnabled = true;
            imeCompositionMode = IMECompositionMode.Auto;
        }
    }
}
