/*
 * Merges two dictionaries into a new one where the second wins on shared keys, and removes an
 * entry while returning its value.
 */
using System;
using System.Collections.Generic;

namespace Zenlero.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Creates a new object that is a copy of the current instance combined with contents of <paramref name="second" /> overwritting all existing values.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of the current instance, combined with contents of <paramref name="second" /> overwritting all existing values.
        /// </returns>
        public static Dictionary<TKey, TValue> MergeWith<TKey, TValue>(this IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
        {
            if (first == null) { throw new ArgumentNullException("first"); }
            if (second == null) { throw new ArgumentNullException("second"); }

            // The copy uses the default key comparer, not any custom comparer that first may have.
            var result = new Dictionary<TKey, TValue>(first);

            // Assigning through the indexer overwrites values for keys already taken from first
            // instead of throwing on duplicates.
            second.ForEach(p => result[p.Key] = p.Value);
            return result;
        }

        /// <summary>
        /// Extracts an item by its key.
        /// </summary>
        public static TValue Extract<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
        {
            TValue value;

            // A missing key returns default(TValue) and leaves the dictionary unchanged, so a
            // stored default value cannot be told apart from absence; a null source throws
            // NullReferenceException.
            if (source.TryGetValue(key, out value))
            {
                source.Remove(key);
                return value;
            }

            return default(TValue);
        }
    }
}
