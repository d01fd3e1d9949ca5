/*
 * Helpers for the FittingSide values Left, Right, Both and None, treating Both as the union of
 * Left and Right.
 */
using System;
using System.Collections.Generic;

namespace evlaLio.Common
{
    public static class SideExtensions
    {
        public static bool IsSideIncluded(this FittingSide side, FittingSide includeSide)
        {
            return (side == FittingSide.Both || side == includeSide);
        }

        /// <summary>
        /// Yields Right before Left; Both gives both sides and None gives nothing.
        /// </summary>
        public static IEnumerable<FittingSide> Enumerate(this FittingSide side)
        {
            if (IsSideIncluded(side, FittingSide.Right))
            {
                yield return FittingSide.Right;
            }
            if (IsSideIncluded(side, FittingSide.Left))
            {
                yield return FittingSide.Left;
            }
        }

        /// <summary>
        /// Merges a side into an existing one: Both stays Both, and Left with Right gives Both.
        /// Otherwise the new side wins; for example, Left plus None returns None and None plus Left
        /// returns Left.
        /// </summary>
        public static FittingSide AddSide(this FittingSide side, FittingSide newSide)
        {
            if (side == FittingSide.Both)
            {
                return FittingSide.Both;
            }
            if ((side == FittingSide.Left) && (newSide == FittingSide.Right))
            {
                return FittingSide.Both;
            }
            if ((side == FittingSide.Right) && (newSide == FittingSide.Left))
            {
                return FittingSide.Both;
            }
            return newSide;
        }

        public static bool IsSingleSide(this FittingSide side)
        {
            return side == FittingSide.Left || side == FittingSide.Right;
        }

        public static FittingSide OppositeSide(this FittingSide side)
        {
            // Both and None have no opposite, so they throw.
            if (!side.IsSingleSide())
            {
                throw new InvalidOperationException("OppositeSide requires either FittingSide.Left or Right");
            }
            return side == FittingSide.Left ? FittingSide.Right : FittingSide.Left;
        }
    }
}
