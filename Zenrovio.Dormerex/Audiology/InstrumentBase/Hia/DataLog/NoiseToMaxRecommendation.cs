/*
 * Base for recommendations that raise one memory's noise-only gain reduction to its highest taper
 * position. The constructor captures the data-log memory and the adjustment once.
 * ReevaluateRecommendation checks use, memory state and environment, then hands three tests to
 * subclasses: whether the gain-reduction data is valid, whether the current position qualifies,
 * and whether the logged gain reduction calls for the change.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public abstract class NoiseToMaxRecommendation : MemoryRecommendationBase
    {
        protected IAdjustment _noiseAdj;
        protected IDataLogMemoryV1 _dataLogMemory;

        public NoiseToMaxRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex)
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Noise;

            _dataLogMemory = DataLog.GetDataLogMemory(MemoryType);
            _noiseAdj = AudiologyInstrument.Memories[MemoryIndex].Adjustments[AdjustmentTypeKeys.NoiseOnlyGainReduction];
        }

        public override void ReevaluateRecommendation()
        {
            // This stops evaluation before any subclass test runs when the memory has no such
            // adjustment.
            if (_noiseAdj == null)
            {
                ConditionMet = false;
                return;
            }

            // && short-circuits from left to right, so GainReductionConditionMet is reached only
            // after the validity and position tests have passed.
            ConditionMet =
                   DataLog.GetMemoryPercentageValue(MemoryType) > 0
                && CollectedGainReductionDataIsValid()
                && _noiseAdj != null
                && _noiseAdj.Enabled
                && AudiologyInstrument.Memories[MemoryIndex].Enabled
                && AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.CoilNoise
                && AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.HighPriority
                && AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.Tinnitus
                && AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.LipReading
                && AdjustmentPositionConditionMet()
                && GainReductionConditionMet();
        }

        public override void ApplyRecommendation()
        {
            // The last taper index is the highest position, so a taper of 5 entries gives position
            // 4. An empty taper leaves the position unchanged.
            if (_noiseAdj != null && _noiseAdj.Taper.Count > 0)
            {
                _noiseAdj.Position = _noiseAdj.Taper.Count-1;
            }
        }

        protected abstract bool GainReductionConditionMet();
        protected abstract bool CollectedGainReductionDataIsValid();
        protected abstract bool AdjustmentPositionConditionMet();
    }
}
