// Stand-in for the Unity engine (UnityEngine): the player loop, the host's part that the start program and tests call.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Steps frames at a fixed time step and runs, in Unity's order: Start for behaviours not yet started,
    /// FixedUpdate, Update, coroutines (yield null, WaitForSeconds, WWW, AsyncOperation...), Invokes, LateUpdate,
    /// WaitForEndOfFrame, then the destruction asked for during the frame (OnDisable/OnDestroy).
    /// Awake and OnEnable run at once when a behaviour is added to, or its object becomes, active.
    /// </summary>
    public static class EngineLoop
    {
        private static string s_DataPath;
        private static readonly List<string> s_Missing = new List<string>();

        /// <summary>Seconds of game time one frame lasts (before Time.timeScale).</summary>
        public static float FrameSeconds { get; } = 1f / 30f;

        /// <summary>Application.persistentDataPath: env var GAME_DATA_PATH, else a folder under the temp dir.</summary>
        public static string DataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    s_DataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    if (string.IsNullOrEmpty(s_DataPath)) s_DataPath = Path.Combine(Path.GetTempPath(), "game-data");
                }
                Directory.CreateDirectory(s_DataPath);
                return s_DataPath;
            }
            set { s_DataPath = value; PlayerPrefs.Unload(); }
        }

        /// <summary>Raised with the path of each asset that Resources.Load (or an AssetBundle) did not find.</summary>
        public static event Action<string> MissingAsset;

        /// <summary>The paths Resources.Load did not find since the last Reset.</summary>
        public static IReadOnlyList<string> MissingAssets { get { return s_Missing; } }

        /// <summary>True once the game called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static void ReportMissing(string path)
        {
            s_Missing.Add(path);
            MissingAsset?.Invoke(path);
        }

        /// <summary>One frame.</summary>
        public static void Step()
        {
            Time.BeginFrame(FrameSeconds);
            Http.CompletePending();
            World.RunStarts();
            MonoBehaviour[] behaviours = World.Behaviours();
            World.RunUpdate(behaviours, "FixedUpdate");
            Coroutines.Resume(Coroutines.Wait.FixedUpdate);
            World.RunUpdate(behaviours, "Update");
            Coroutines.Resume(Coroutines.Wait.Frame);
            Invokes.Run();
            World.RunUpdate(behaviours, "LateUpdate");
            Coroutines.Resume(Coroutines.Wait.EndOfFrame);
            World.RunDestroys();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Destroys every object at once (no callbacks) and resets time, input and the stand-in's statics.</summary>
        public static void Reset()
        {
            World.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Http.Clear();
            Time.Reset();
            Input.Reset();
            Random.InitState(0);
            Screen.Reset();
            Application.Reset();
            PlayerPrefs.Unload();
            Camera.main = null;
            RenderTexture.active = null;
            Social.Active = Social.Local;
            s_Missing.Clear();
            QuitRequested = false;
        }
    }
}
