// Stand-in for the Unity engine (UnityEngine): SystemInfo, the plain values of one Android phone.
namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1 }

    /// <summary>
    /// Every value is fixed, where Unity reads each from the device the game runs on.
    /// </summary>
    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 8.0.0 / API-26"; } }
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static int systemMemorySize { get { return 3072; } }
        public static string processorType { get { return "ARMv7 VFPv3 NEON"; } }
        public static int processorCount { get { return 8; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0"; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static bool supportsVibration { get { return true; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
    }
}
