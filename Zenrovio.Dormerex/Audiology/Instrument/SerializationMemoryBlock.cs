namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the memory blocks in the serialization file.
    /// </summary>
    public enum SerializationMemoryBlock
    {
        /// <summary>
        /// The first memory block.
        /// </summary>
        Memory1 = 0,

        /// <summary>
        /// Real ear map.
        /// </summary>
        RealEarMeasurement = 1,

        /// <summary>
        /// The second memory block.
        /// </summary>
        Memory2 = 2,

        /// <summary>
        /// The third memory block.
        /// </summary>
        Memory3 = 3,

        /// <summary>
        /// The fourth memory block.
        /// </summary>
        Memory4 = 4,

        /// <summary>
        /// The fifth memory block.
        /// </summary>
        Memory5 = 5,

        /// <summary>
        /// The sixth memory block.
        /// </summary>
        Memory6 = 6,

        /// <summary>
        /// The block that holds the model data.
        /// </summary>
        Model = 1200,
    }
}
