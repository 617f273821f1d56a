// Stand-in for the Unity engine (UnityEngine): Screen, a phone screen in landscape.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        internal static void Reset() { width = 1280; height = 720; fullScreen = true; }
    }
}
