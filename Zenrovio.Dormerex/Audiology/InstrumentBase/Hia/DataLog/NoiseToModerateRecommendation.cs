/*
 * Base for recommendations that move one memory's noise-only gain reduction from MinActive up to
 * Moderate. The constructor captures the data-log memory and the adjustment.
 * ReevaluateRecommendation checks use, memory state and environment, and subclasses decide data
 * validity and the gain-reduction threshold.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public abstract class NoiseToModerateRecommendation : MemoryRecommendationBase
    {
        private IAdjustment _noiseAdj;
        protected IDataLogMemoryV1 _dataLogMemory;

        public NoiseToModerateRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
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
            // With no adjustment, ConditionMet is cleared and the subclass tests are skipped.
            if (_noiseAdj == null)
            {
                ConditionMet = false;
                return;
            }

            // The required start position is fixed here: the adjustment must sit at MinActive and
            // its taper must have more than two entries, so a three-entry taper qualifies and a
            // two-entry one does not. The validity test runs first and the threshold test last.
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
                && _noiseAdj.Position == AdjustmentPositionNames.MinActive
                && _noiseAdj.Taper.Count > 2
                && GainReductionConditionMet();
        }

        public override void ApplyRecommendation()
        {
            // This sets Moderate without consulting ConditionMet, and only a missing adjustment
            // prevents it.
            if (_noiseAdj != null)
            {
                _noiseAdj.Position = AdjustmentPositionNames.Moderate;
            }
        }

        protected abstract bool GainReductionConditionMet();
        protected abstract bool CollectedGainReductionDataIsValid();
    }
}
