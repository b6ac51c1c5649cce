/*
 * Checks whether a type, one of its base types or any interface it implements is built from a
 * given open generic definition, such as IEnumerable<>.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlero.Extensions
{
    public static class TypeExtensions
    {
        public static bool ImplementsGenericTypeDefinition(this Type type, Type genericTypeDefinition)
        {
            if (genericTypeDefinition == null) { throw new ArgumentNullException("genericTypeDefinition"); }
            if (!genericTypeDefinition.IsGenericTypeDefinition)
            {
                throw new ArgumentException("Passed type is not an generic type definition.", "genericTypeDefinition");
            }

            Predicate<Type> implementsGtdDirectly = t => (t.IsGenericType && (t.GetGenericTypeDefinition() == genericTypeDefinition));

            // Walks the type and its base classes first, then all interfaces, including inherited
            // ones. Example: typeof(List<int>) with typeof(IEnumerable<>) is true through its
            // interfaces; a null type throws NullReferenceException at GetInterfaces.
            return (GetTypeHierarchy(type).Any(t => implementsGtdDirectly(t)) ||
                        type.GetInterfaces().Any(t => implementsGtdDirectly(t)));
        }

        private static IEnumerable<Type> GetTypeHierarchy(this Type t)
        {
            while (t != null)
            {
                yield return t;
                // Ends once BaseType is null, which happens after object and right after an
                // interface.
                t = t.BaseType;
            }
        }
    }
}
