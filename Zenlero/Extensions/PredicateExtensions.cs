/*
 * Combines predicates into one that is true only when all are; the source is re-enumerated per
 * call, stops at the first false, and an empty source yields true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlero.Extensions
{
    public static class PredicateExtensions
    {
        public static Predicate<T> Conjunction<T>(this IEnumerable<Predicate<T>> source)
        {
            return input => source.All(p => p.Invoke(input));
        }
    }
}
