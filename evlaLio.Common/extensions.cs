/*
 * General collection helpers.
 */
using System.Collections.Generic;

namespace evlaLio.Common
{
    public static class Extensions
    {
        /// <summary>
        /// Can be called on a null list, because an extension call does not dereference its
        /// receiver.
        /// </summary>
        public static bool IsListNullOrEmpty<T>(this IList<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(
            this IEnumerable<TSource> source,
            System.Func<TSource, TKey> keySelector)
        {
            // Works lazily and keeps the first element for each key in source order; later
            // elements with a key already seen are skipped.
            var seenKeys = new HashSet<TKey>();

            foreach (var element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}
