/*
 * Returns the same instance when it is already an array; otherwise copies into a new array.
 */
using System.Collections.Generic;
using System.Linq;

namespace evlaLio.Logic
{
    public static class NextGenEnumerableExtensions
    {
        public static T[] AsArray<T>(this IEnumerable<T> enumerable)
        {
            return enumerable as T[] ?? enumerable.ToArray();
        }
    }
}
