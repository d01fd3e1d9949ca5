using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Works on a Side as a set of single sides: Left and Right are its members, Both holds the
    /// two of them and None holds none.
    /// </summary>
    public class SideHelper
    {
        public SideHelper(Side side)
        {
            this.Side = side;
        }

        /// <summary>
        /// The side the helper holds after the additions and removals made so far.
        /// </summary>
        public Side Side { get; private set; }

        /// <summary>
        /// True when every single side of compareSide is held, so Both includes Left and Right
        /// but Left does not include Both.
        /// </summary>
        public bool IsSideIncluded(Side compareSide)
        {
            return (this.Side & compareSide) == compareSide;
        }

        public bool IsSingleSide
        {
            get { return this.Side == Side.Left || this.Side == Side.Right; }
        }

        public void Add(Side side)
        {
            this.Side |= side;
        }

        public void Remove(Side side)
        {
            this.Side &= ~side;
        }

        /// <summary>
        /// The single sides held, left before right. None yields nothing.
        /// </summary>
        public IEnumerable<Side> SingleSideIterator
        {
            get
            {
                if (this.IsSideIncluded(Side.Left))
                {
                    yield return Side.Left;
                }
                if (this.IsSideIncluded(Side.Right))
                {
                    yield return Side.Right;
                }
            }
        }
    }
}
