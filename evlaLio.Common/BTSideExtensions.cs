/*
 * Converts Side to FittingSide and checks a side. Only Left and Right are accepted, and
 * IsValidSide tests the same two values that ToFS maps.
 */
using System;

namespace evlaLio.Common
{
    public static class BTSideExtensions
    {
        public static FittingSide ToFS(this Side side)
        {
            if (side == Side.Left)
                return FittingSide.Left;
            if (side == Side.Right)
                return FittingSide.Right;

            throw new ArgumentException("Side should only have Left/Right");
        }

        public static bool IsValidSide(this Side side)
        {
            return (side == Side.Left || side == Side.Right);
        }
    }
}
