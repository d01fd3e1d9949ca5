namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Extensions for data-log memory records.
    /// </summary>
    static public class IDataLogMemoryV1Extensions
    {
        /// <summary>
        /// This post processing output composer will take the current
        /// directionality settings and create a new instance that will 
        /// house these settings.
        /// </summary>
        /// <param name="dlMemory"></param>
        /// <returns></returns>
        static public DataLogDirectionalitySettings GetDirectionalitySettings(this IDataLogMemoryV1 dlMemory, IAudiologyInstrument instrument, int currentMemoryIndex)
        {
            // Percentages are passed through unchanged; the instrument and memory index give them
            // context in the settings object.
            DataLogDirectionalitySettings dlDirectionalitySettings =
                new DataLogDirectionalitySettings(
                    dlMemory.OmniDirectionalPercentage,
                    dlMemory.DirectionalPercentage, 
                    instrument, 
                    currentMemoryIndex);

            return dlDirectionalitySettings;
        } // end method GetDirectionalitySettings


    } // end class IDataLogMemoryV1Extensions
}
