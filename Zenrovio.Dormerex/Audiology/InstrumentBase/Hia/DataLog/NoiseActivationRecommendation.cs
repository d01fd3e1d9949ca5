/*
 * Base for recommendations that switch one memory's noise-only gain reduction from Off to Moderate
 * when the data log shows loud or noisy use. Subclasses supply only the loud-sound total. The
 * constructor captures the data-log memory and the adjustment once, and ReevaluateRecommendation
 * combines them with the memory's live state. ApplyRecommendation sets Moderate whether or not
 * ConditionMet is set.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public abstract class NoiseActivationRecommendation : MemoryRecommendationBase
    {
        private IAdjustment _noiseAdj;
        protected IDataLogMemoryV1 _dataLogMemory;

        public NoiseActivationRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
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
            // With no adjustment, evaluation stops before the subclass is asked for its loud-sound
            // total.
            if (_noiseAdj == null)
            {
                ConditionMet = false;
                return;
            }

            double totalPercentageOfLoudSounds = GetTotalPercentageOfLoudSounds();
            // The memory must have logged some use, and either the loud total is above
            // DOUBLE_HIGH_THRESHOLD or the noise-only share is above DOUBLE_MODERATE_THRESHOLD. A
            // low loud total still passes if noise-only exceeds the moderate threshold. The
            // adjustment must be enabled and Off, and the memory must be enabled and not in a
            // coil-noise, high-priority, tinnitus or lip-reading environment.
            ConditionMet =
                DataLog.GetMemoryPercentageValue(MemoryType) > 0
                && (totalPercentageOfLoudSounds > DOUBLE_HIGH_THRESHOLD
                || _dataLogMemory.EnvironmentPercentage[EnvironmentType.NoiseOnly] > DOUBLE_MODERATE_THRESHOLD)
                && _noiseAdj != null
                && _noiseAdj.Enabled
                && _noiseAdj.Position == AdjustmentPositionNames.Off
                && AudiologyInstrument.Memories[MemoryIndex].Enabled
                && AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.CoilNoise
                && AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.HighPriority
                && AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.Tinnitus
                && AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.LipReading;
        }

        public override void ApplyRecommendation()
        {
            if (_noiseAdj != null)
            {
                _noiseAdj.Position = AdjustmentPositionNames.Moderate;
            }
        }

        /// <summary>
        /// Each subclass computes this value, and it is compared only against
        /// DOUBLE_HIGH_THRESHOLD.
        /// </summary>
        protected abstract double GetTotalPercentageOfLoudSounds();

    }
}
