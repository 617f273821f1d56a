/*
 * Dictionary lookups with a fallback for missing keys.
 */
using System.Collections.Generic;

namespace Ext
{
    public static class DictionaryUtility
    {
        /// <summary>
        /// Returns the alternative for a missing key without storing it.
        /// </summary>
        public static T GetOr<K, T>(this Dictionary<K, T> dic, K key, T alternative)
        {
            T result = default(T);
            if (dic.TryGetValue(key, out result))
            {
                return result;
            }

            return alternative;
        }

        /// <summary>
        /// Stores a new T under a missing key, so later calls get that same instance.
        /// </summary>
        public static T GetOrCreate<K, T>(this Dictionary<K, T> dic, K key) where T : new()
        {
            T result = default(T);
            if (!dic.TryGetValue(key, out result))
            {
                result = new T();
                dic.Add(key, result);
            }

            return result;
        }
    }
}
