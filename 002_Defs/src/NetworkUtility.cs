/*
 * Reports whether the device is offline by sampling Unity's reachability at most once per check
 * interval, and classifies the purchase-point error codes.
 */
using UnityEngine;

public static class NetworkUtility
{
    private static float lastOfflineCheckedTime;
    private static bool cachedOffline;

    public static bool IsOffline()
    {
        float time = Time.realtimeSinceStartup;

        // Before the first interval has passed since startup, this check fails and the default
        // false is returned as online.
        if (lastOfflineCheckedTime + Defs.Network.OfflineCheckInterval < time)
        {
            lastOfflineCheckedTime = time;

            NetworkReachability reachability = Application.internetReachability;
            // Any reachability other than NotReachable counts as online.
            cachedOffline = reachability == NetworkReachability.NotReachable;
        }

        return cachedOffline;
    }

    /// <summary>
    /// Extension method that returns true only for the five purchase-point codes listed.
    /// </summary>
    public static bool IsPointRewardError(this WWW_ERROR_CODE self)
    {
        return self == WWW_ERROR_CODE.PurchasePointEmptyEncodedSignedData
            || self == WWW_ERROR_CODE.PurchasePointWithoutRewSuffix
            || self == WWW_ERROR_CODE.PurchasePointNotFoundMasterData
            || self == WWW_ERROR_CODE.PurchasePointEmptyContentsColumn
            || self == WWW_ERROR_CODE.PurchasePointInvalidState;
    }
}
