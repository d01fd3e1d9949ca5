namespace Zenrovio.Dormerex.Audiology.Utility
{
    /// <summary>
    /// An on/off switch adjustment.
    /// </summary>
    public static class Switch
    {
        /// <summary>
        /// The positions of an on/off switch adjustment: Zero is off, One is on.
        /// </summary>
        public enum StandardPositions
        {
            Zero = 0,
            One = 1
        }
    }
}
