/*
 * Adds an upsert extension for Dictionary: an existing key has its value replaced, and a missing
 * key is added, so duplicate keys never throw.
 */
using System.Collections.Generic;

namespace Plugin.App.Extensions
{
    public static class DictionaryExtension
    {
        public static void Update<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
        {
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }
    }
}
