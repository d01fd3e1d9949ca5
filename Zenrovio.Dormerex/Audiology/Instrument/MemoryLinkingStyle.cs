namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines how memory environments are linked
    /// </summary> 
    public enum MemoryLinkingStyle
    {
        /// <summary>
        /// when the environment changes in one memory, the target memory changes
        /// and vice versa
        /// </summary>
        TwoWay = 0,

        /// <summary>
        /// when the environment changes in one memory, the target memory changes,
        /// but not vice versa
        /// </summary>
        OneWay = 1,

        /// <summary>
        /// the linked memories change together, both ways
        /// </summary>
        And = TwoWay,

        /// <summary>
        /// the memory is linked with the same memory of the other side
        /// </summary>
        BinauralLinking = 7
    }
}
