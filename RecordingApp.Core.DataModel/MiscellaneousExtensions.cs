/*
 * Formats and parses durations as compact minute-and-second text, and provides lookup helpers that
 * return a default instead of throwing when a nullable struct has no value or a dictionary lacks a
 * key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RecordingApp.Core.DataModel
{
    public static class MiscellaneousExtensions
    {
        public static string AsUserTime(this TimeSpan time)
        {
            // Writes the minutes part, a literal "m", the seconds part and a literal "s", so 3 min
            // 7 s gives "3m7s"; the hours component is not in the pattern, so 1 h 3 min 7 s also
            // gives "3m7s".
            return time.ToString("m\\ms\\s", CultureInfo.InvariantCulture);
        }

        public static TimeSpan? ParseUserTime(this string userTime)
        {
            TimeSpan time;
            // Text in any other shape, such as "3:07", and a null string both give null instead of
            // an exception.
            if (!TimeSpan.TryParseExact(userTime, "m\\ms\\s", CultureInfo.InvariantCulture, out time))
                return null;
            return time;
        }

        public static TResult NullSafeSelect<T, TResult>(this T? obj, Func<T, TResult> selector) where T : struct
        {
            return NullSafeSelect(obj, selector, default(TResult));
        }

        public static TResult NullSafeSelect<T, TResult>(this T? obj, Func<T, TResult> selector, TResult defaultValue)
          where T : struct
        {
            // The selector runs only when a value is present, so it never receives a null.
            return obj == null ? defaultValue : selector(obj.Value);
        }

        public static TValue GetReferenceOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
          where TValue : class
        {
            TValue result;
            // A missing key yields null rather than a KeyNotFoundException.
            return dictionary.TryGetValue(key, out result) ? result : default(TValue);
        }

        public static TValue? GetNullableValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
          where TValue : struct
        {
            TValue result;
            return dictionary.TryGetValue(key, out result) ? result : new TValue?();
        }
    }
}
