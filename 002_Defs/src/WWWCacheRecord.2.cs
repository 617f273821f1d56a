/*
 * Keeps per-key cached objects with an expiry time. WWWCacheHolder maps each key to a
 * WWWCacheRecord, and a record is valid while its expiry is not before WWWManager.Instance.Now.
 */
using System;
using System.Collections.Generic;

public class WWWCacheRecord
{
    public object cache;
    public DateTime expireAt = new DateTime(0);

    /// <summary>
    /// 有効期限か
    /// </summary>
    public bool IsValid
    {
        get
        {
            // An expiry equal to Now still counts as valid. A new or cleared record at tick 0 is
            // expired for any later Now.
            if (expireAt.CompareTo(WWWManager.Instance.Now) < 0) { return false; }
            return true;
        }
    }

    public void Set(object _cache, DateTime _expireAt)
    {
        cache = _cache;
        expireAt = _expireAt;
    }

    public void Clear()
    {
        cache = null;
        expireAt = new DateTime(0);
    }
}

public class WWWCacheHolder<T>
{
    Dictionary<T, WWWCacheRecord> dict = new Dictionary<T, WWWCacheRecord >();

    public WWWCacheHolder()
    {
    }

    public void Clear()
    {
        dict.Clear();
    }

    public bool CacheValid(T param)
    {
        // A key must be present and its record not expired.
        if (!dict.ContainsKey(param)) { return false; }
        if (!dict[param].IsValid) { return false; }
        return true;
    }

    public object GetCache(T param)
    {
        // Returns cached data even after expiry, so callers check CacheValid first.
        if (!dict.ContainsKey(param)) { return null; }
        return dict[param].cache;
    }

    public void SetCache(T param, object cache, DateTime expireAt)
    {
        // A new record replaces any existing one for the key instead of changing it.
        WWWCacheRecord record = new WWWCacheRecord();
        record.Set(cache, expireAt);
        if (dict.ContainsKey(param))
        {
            dict[param] = record;
        }
        else
        {
            dict.Add(param, record);
        }
    }
}
