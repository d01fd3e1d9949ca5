using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Provides modeled 2cc gain responses for a memory.
    /// </summary>
    public interface IModeledGainResponseProvider
    {
        /// <summary>
        /// Modeled 2cc response at one input level.
        /// </summary>
        Curve GetModeled2ccResponse(int memoryIndex, int inputLevel);
        /// <summary>
        /// signals the instrument relay that the output curves from the model may have changed. 
        /// This is typically called when mutable parameters change so simulator can refetch colored
        /// curves as needed.
        /// </summary>
        void ResetModeledData(int memoryIndex);
    }
}
