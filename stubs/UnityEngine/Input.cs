// Stand-in for the Unity engine (UnityEngine): Input (nothing pressed unless the host says so through EngineLoop).
using System.Collections.Generic;

namespace UnityEngine
{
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
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly bool[] s_Mouse = new bool[3], s_MouseBefore = new bool[3], s_MouseSet = new bool[3];
        private static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return s_Touches.Length; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString { get { return ""; } }

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_Mouse[button] && !s_MouseBefore[button]; }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        internal static void SetKey(KeyCode key, bool down) { if (down) s_Keys.Add(key); else s_Keys.Remove(key); }

        internal static void SetMouse(int button, bool down, Vector3 position)
        {
            s_MouseSet[button] = down;
            mousePosition = position;
        }

        internal static void SetTouches(Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { s_MouseBefore[i] = s_Mouse[i]; s_Mouse[i] = s_MouseSet[i]; }
        }

        internal static void Reset()
        {
            s_Keys.Clear();
            for (int i = 0; i < 3; i++) s_Mouse[i] = s_MouseBefore[i] = s_MouseSet[i] = false;
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
            imeCompositionMode = IMECompositionMode.Auto;
        }
    }
}
