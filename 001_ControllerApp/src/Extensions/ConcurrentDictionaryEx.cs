/*
 * Extra operations for ConcurrentDictionary: removal by key alone, and a get-or-add that also
 * tells the caller whether this call stored the value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ControllerApp.Extensions
{
    public static class ConcurrentDictionaryEx
    {
        /// <summary>
        /// ConcurrentDictionary implements the single-key Remove only explicitly, so the cast makes
        /// it reachable. It returns true when an entry was removed.
        /// </summary>
        public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> self,TKey key) =>
            ((IDictionary<TKey, TValue>)self).Remove(key);

        public static TValue GetOrAdd<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dict,
            TKey key, Func<TKey, TValue> generator, out bool added)
        {
            TValue res;
            // When another thread adds the same key between the lookup and TryAdd, TryAdd fails
            // and the loop runs again, returning that thread's value with added = false. The
            // generator can therefore run more than once, and values that lose the race are
            // dropped.
            while (true)
            {
                if (dict.TryGetValue(key, out var item))
                {
                    added = false;
                    return item;
                }

                res = generator(key);
                if (dict.TryAdd(key, res))
                {
                    added = true;
                    break;
                }
            }

            return res;
        }
    }
}
