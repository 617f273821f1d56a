namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// DO NOT USE DIRECTLY.  Used internally to interact with the Play Games
    /// Service via JNI.
    /// </summary>
    public enum DataSource
    {
        /// Read from cache, fallback to the network when the data is not available in cache.
        ReadCacheOrNetwork = 0,
        /// Read from the network, return error code when the device is not connected.
        ReadNetworkOnly = 1,
    }
}
