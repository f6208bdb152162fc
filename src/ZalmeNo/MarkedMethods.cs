using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZalmeNo
{
    /// <summary>The methods of a type marked with an attribute, base classes' first (an overridden method once), found once per type.</summary>
    internal static class MarkedMethods
    {
        private static readonly ConcurrentDictionary<(Type, Type, Type), (MethodInfo, Attribute)[]> Cache =
            new ConcurrentDictionary<(Type, Type, Type), (MethodInfo, Attribute)[]>();

        /// <summary>The marked methods declared by type and its bases below stop.</summary>
        public static IEnumerable<(MethodInfo Method, T Attribute)> Of<T>(Type type, Type stop) where T : Attribute =>
            Cache.GetOrAdd((type, stop, typeof(T)), _ => Find<T>(type, stop)).Select(m => (m.Item1, (T)m.Item2));

        private static (MethodInfo, Attribute)[] Find<T>(Type type, Type stop) where T : Attribute
        {
            var types = new List<Type>();
            for (var t = type; t != stop; t = t.BaseType)
            {
                types.Insert(0, t);
            }
            return types.SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (Method: m, Attribute: (Attribute)m.GetCustomAttribute<T>(false)))
                .Where(m => m.Attribute != null)
                .GroupBy(m => m.Method.GetBaseDefinition())
                .Select(g => g.Last())
                .ToArray();
        }
    }
}
