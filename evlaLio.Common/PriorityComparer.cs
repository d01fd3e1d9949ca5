/*
 * Orders IPriority items by ascending Priority. Both arguments must be non-null, because Priority
 * is read directly.
 */
using System.Collections.Generic;
namespace evlaLio.Common
{
    public class PriorityComparer : IComparer<IPriority>
    {
        public int Compare(IPriority x, IPriority y)
        {
            if (x.Priority > y.Priority)
                return 1;

            if (x.Priority < y.Priority)
                return -1;

            return 0;
        }
    }
}
