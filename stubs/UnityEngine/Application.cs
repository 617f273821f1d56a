// Stand-in for the Unity engine (UnityEngine): Application (an Android player; paths under EngineLoop.DataPath).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback s_LogHandlers;

        public static event LogCallback logMessageReceived { add { s_LogHandlers += value; } remove { s_LogHandlers -= value; } }

        /// <summary>
        /// The platform is fixed to Android and isEditor to false, unlike Unity, which reports the
        /// platform the game actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always reports a local-area connection, unlike Unity, which reports the device's current
        /// network state, so a NotReachable branch is never taken.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string persistentDataPath { get { return EngineLoop.DataPath; } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return Folder("app"); } }

        private static string Folder(string name)
        {
            string path = Path.Combine(EngineLoop.DataPath, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Sends OnApplicationQuit to every behaviour; the host sees EngineLoop.QuitRequested.</summary>
        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
            World.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>A player would open a browser; here the address is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        private static bool s_InHandler;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (s_LogHandlers == null || s_InHandler) return;
            s_InHandler = true;
            try { s_LogHandlers(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception in a log handler: " + e); }
            finally { s_InHandler = false; }
        }

        internal static void Reset()
        {
            s_LogHandlers = null;
            targetFrameRate = -1;
        }
    }
}
