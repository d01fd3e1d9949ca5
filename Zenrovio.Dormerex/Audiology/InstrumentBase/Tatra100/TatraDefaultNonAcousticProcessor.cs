using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Default non-acoustic processor implementation for Tatra-based
    /// instruments.
    /// </summary>
    internal class TatraDefaultNonAcousticProcessor : INonAcousticProcessor
    {
        /// <summary>
        /// Does non-acoustic processing on the target memory.
        /// </summary>
        /// <param name="masterMemory"></param>
        public void DoNonAcousticProcessing(IMemory masterMemory)
        {
            // Delegates to the special target-rationale processing, using the memory's own
            // environment and false for the final flag.
            NonAcoustic.SpecialTargetMatchProcessor.DoProcessingForSpecialTargetRationales(masterMemory, masterMemory.MemoryEnvironment, false);
        }
    }
}
