// Stand-in for Sirenix.Utilities' collection extensions: ForEach, AddRange and Sort on an IList.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }

        /// <summary>Sorts the list in place.</summary>
        public static void Sort<T>(this IList<T> list, Comparison<T> comparison)
        {
            var sorted = list.ToList();
            sorted.Sort(comparison);
            for (var i = 0; i < sorted.Count; i++) list[i] = sorted[i];
        }
    }
}
