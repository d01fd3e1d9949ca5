/*
 * Abstract base for per-memory recommendations to lower gain. The constructor caches the data log
 * memory and the volume-control gain adjustment for subclasses, and ReevaluateRecommendation
 * combines data-log usage and memory state with two subclass checks.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Class encapsulating the logic of recommending band gain levels to be low or decrease.
    /// </summary>
    public abstract class DecreaseBandGainRecommendation  : MemoryRecommendationBase
    {
        protected IAdjustment _volumeControlAdjustment; 
        protected IDataLogMemoryV1 _dataLogMemory;

        public DecreaseBandGainRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex) : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = MemoryRecommendationBase.RecommendationCategoryForMemoryIndex(memoryIndex) | RecommendationCategory.Counseling | RecommendationCategory.Tuning;
            _dataLogMemory = DataLog.GetDataLogMemory(MemoryType);
            _volumeControlAdjustment = AudiologyInstrument.VolumeControlManager.GainAdjustment;
        }

        protected abstract bool VolumeControlConditionMet();

        protected abstract bool CanDecrementGain();

        /// <summary>
        /// Sets the ConditionMet flag for this recommendation.
        /// </summary>
        public override void ReevaluateRecommendation()
        {
            // && short-circuits left to right, so the subclass checks run only when the memory has
            // logged use above zero and is enabled. Once the applied flag is set, the condition
            // stays false whatever the checks return.
            ConditionMet = (DataLog.GetMemoryPercentageValue(MemoryType) > 0) &&
                           AudiologyInstrument.GetMemory(MemoryIndex).Enabled &&
                           VolumeControlConditionMet() &&
                           CanDecrementGain() && !_dataLogMemory.DecreaseGainRecommendationHasBeenApplied;
        }
    }
}
