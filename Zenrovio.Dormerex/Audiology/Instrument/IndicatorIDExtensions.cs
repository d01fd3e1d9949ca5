namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Extension methods to convert <c>IndicatorID</c> to memory index and back.
    /// </summary>
    public static class IndicatorIDExtensions
    {
        /// <summary>
        /// Constructs a strongly typed <c>IndicatorID</c> from a memory index, zero to five.
        /// </summary>
        /// <param name="memoryIndex">Zero to five.</param>
        public static IndicatorID FromMemoryIndex(int memoryIndex)
        {
            // Only indices 0 through 5 map to an IndicatorID. Any other value, negatives included,
            // throws NotSupportedException rather than being clamped.
            switch (memoryIndex)
            {
                case 0: return IndicatorID.Memory1;
                case 1: return IndicatorID.Memory2;
                case 2: return IndicatorID.Memory3;
                case 3: return IndicatorID.Memory4;
                case 4: return IndicatorID.Memory5;
                case 5: return IndicatorID.Memory6;
                default: throw new System.NotSupportedException("Unsupported memory index");
            }
        }

        /// <summary>
        /// Computes the zero-based memory index for this <c>IndicatorID</c>.
        /// </summary>
        /// <param name="type">The <c>IndicatorID</c> to convert.</param>
        /// <returns>Zero to five.</returns>
        public static int MemoryIndex(this IndicatorID type)
        {
            // This is the inverse of FromMemoryIndex: Memory1 to Memory6 give 0 to 5, so
            // FromMemoryIndex(x.MemoryIndex()) returns x. Any other IndicatorID member throws
            // NotSupportedException.
            switch (type)
            {
                case IndicatorID.Memory1: return 0;
                case IndicatorID.Memory2: return 1;
                case IndicatorID.Memory3: return 2;
                case IndicatorID.Memory4: return 3;
                case IndicatorID.Memory5: return 4;
                case IndicatorID.Memory6: return 5;
                default: throw new System.NotSupportedException("Unsupported IndicatorID");
            }
        }
    }
}
