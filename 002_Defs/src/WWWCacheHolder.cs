/*
 * Keeps one expiring cache record per request parameter. SetCache replaces any earlier record for
 * the same parameter. GetCache ignores expiry, so callers check CacheValid first when stale data
 * must not be used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WWWCacheHolder<T, ParamT> where T : class
{
    Dictionary<ParamT, WWWCacheRecord<T, ParamT>> dict = new Dictionary<ParamT, WWWCacheRecord<T, ParamT>>();

    public WWWCacheHolder()
    {
    }

    public void Clear()
    {
        dict.Clear();
    }

    public bool CacheValid(ParamT param)
    {
        if (!dict.ContainsKey(param))
            return false;

        // A record counts as expired only once expireAt is strictly earlier than
        // WWWManager.Instance.Now, so an equal time is still valid.
        if (dict[param].IsExpired)
            return false;

        return true;
    }

    public T GetCache(ParamT param)
    {
        if (!dict.ContainsKey(param))
            return null;

        return dict[param].cache;
    }

    public void SetCache(ParamT param, T cache, DateTime expireAt)
    {
        WWWCacheRecord<T, ParamT> record = new WWWCacheRecord<T, ParamT>();
        record.Set(param, cache, expireAt);

        if (dict.ContainsKey(param))
            dict[param] = record;
        else
            dict.Add(param, record);
    }
}
