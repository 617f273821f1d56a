// Stand-in for the Unity engine (UnityEngine): Resources, AssetBundle and Caching (no assets here: loads find nothing and report it).
using System;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>There are no prefabs or assets: null, and the path is reported through EngineLoop.MissingAsset.</summary>
        public static Object Load(string path) { EngineLoop.ReportMissing(path); return null; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AssetBundle : Object
    {
        public bool Contains(string name) { return false; }

        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            EngineLoop.ReportMissing(name);
            return new AssetBundleRequest();
        }

        /// <summary>The old name of LoadAsset, kept as the code calls it.</summary>
        public Object Load(string name) { EngineLoop.ReportMissing(name); return null; }
        public Object Load(string name, Type type) { return Load(name); }

        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public struct Cache
    {
        public long maximumAvailableStorageSpace { get; set; }
        public int expirationDelay { get; set; }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static long spaceOccupied { get { return 0; } }
        public static Cache currentCacheForWriting { get { return new Cache { maximumAvailableStorageSpace = long.MaxValue, expirationDelay = 12960000 }; } }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool ClearCache() { return true; }
    }
}
