/*
 * Pairs a cached value with an expiry time, judged against WWWManager.Instance.Now. The
 * two-parameter form also remembers the parameter the value was stored for, so a lookup can check
 * that it matches.
 */
using System;
using UnityEngine;

public class WWWCacheRecord<T> where T : class
{
    public T cache = null;
    /// <summary>
    /// Zero ticks equals DateTime.MinValue, so a new or cleared record reads as expired against any
    /// later clock.
    /// </summary>
    public DateTime expireAt = new DateTime(0);

    public WWWCacheRecord()
    {
    }

    public bool IsValid
    {
        get
        {
            if (expireAt.CompareTo(WWWManager.Instance.Now) < 0)
            {
                return false;
            }

            return true;
        }
    }

    public void Set(T _cache, DateTime _expireAt)
    {
        cache = _cache;
        expireAt = _expireAt;
    }

    public void Clear()
    {
        cache = null;
        expireAt = new DateTime(0);
    }

    public void Expire()
    {
        expireAt = DateTime.MinValue;
    }
}

public class WWWCacheRecord<T, ParamT> where T : class
{
    public T cache = null;
    public ParamT param;
    public DateTime expireAt = new DateTime(0);

    public WWWCacheRecord()
    {
    }

    public bool IsExpired
    {
        get
        {
            return expireAt.CompareTo(WWWManager.Instance.Now) < 0;
        }
    }

    public bool IsValid(ParamT _param)
    {
        // For reference or nullable parameter types, an unset param never matches, even when the
        // lookup parameter is also null.
        if (param == null) return false;
        if (!param.Equals(_param)) return false;
        if (expireAt.CompareTo(WWWManager.Instance.Now) < 0) return false;
        return true;
    }

    public void Set(ParamT _param, T _cache, DateTime _expireAt)
    {
        param = _param;
        cache = _cache;
        expireAt = _expireAt;
    }

    /// <summary>
    /// Leaves param in place and resets only the value and the expiry.
    /// </summary>
    public void Clear()
    {
        cache = null;
        expireAt = new DateTime(0);
    }
}
