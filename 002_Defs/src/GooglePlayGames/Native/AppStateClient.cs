#if (UNITY_ANDROID || (UNITY_IPHONE && !NO_GPGS))

namespace GooglePlayGames.Native
{
    using GooglePlayGames.BasicApi;

    /// <summary>
    /// Wrapper for GPGS native IAppStateManager object for cpp_wingman. Methods which have similar names to methods
    /// in IAppStateManager but don't need to couple tightly behavior levels are implemented on NativeClient.cs.
    /// </summary>
    internal interface AppStateClient
    {
        void LoadState(int slot, OnStateLoadedListener listener);
        void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);
    }
}
#endif
