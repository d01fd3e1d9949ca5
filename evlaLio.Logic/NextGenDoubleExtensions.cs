/*
 * Converts to UInt32, wrapping negatives modulo 2^32: -1.5 rounds toward zero to -1, which becomes
 * 4294967295.
 */
using System;

namespace evlaLio.Logic
{
    public static class NextGenDoubleExtensions
    {
        public static UInt32 ToMobileCompliantUInt(this Double x)
        {
            if (!(x < 0))
            {
                return (UInt32)x;
            }
            return (UInt32)(4294967295.0 + Math.Ceiling(x) + 1);
        }
    }
}
