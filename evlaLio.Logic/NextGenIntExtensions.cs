/*
 * Reinterprets as UInt32 by adding 2^32 to negatives: -1 becomes 4294967295 and Int32.MinValue
 * becomes 0x80000000.
 */
using System;

namespace evlaLio.Logic
{
    public static class NextGenIntExtensions
    {
        public static UInt32 ToMobileCompliantUInt(this Int32 x)
        {
            if (x >= 0)
            {
                return (UInt32)x;
            }
            return (UInt32)(uint.MaxValue + x + 1);
        }
    }
}
