/*
 * Adds each value to any IList in enumeration order, one Add call at a time.
 */
using System.Collections.Generic;

namespace Zenlero.Extensions
{
    public static class ListExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> values)
        {
            foreach (var value in values)
            {
                list.Add(value);
            }
        }
    }
}
