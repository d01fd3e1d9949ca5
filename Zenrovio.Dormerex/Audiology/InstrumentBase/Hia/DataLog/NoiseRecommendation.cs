/*
 * Sets up the noise-only variant of EnvironmentDetectionMemoryRecommendation by choosing the
 * noise-only gain reduction adjustment, its undo text and the noise-only percentage test. The base
 * class and subclasses do the rest of the evaluation.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public abstract class NoiseRecommendation : EnvironmentDetectionMemoryRecommendation
    {
        public NoiseRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex)
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Noise;

            _adjustment = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypeKeys.NoiseOnlyGainReduction];
            // A missing adjustment gets the ToOff text. A present one must be an
            // IUpDownAdjustment, or the cast throws.
            _undoText = (_adjustment == null) ? AudiologyTranslator.GetString(AudiologyStringKeys.ToOff) :
                        ((IUpDownAdjustment)_adjustment).UndoText;
        }

        protected override bool EnvPercentageConditionMet()
        {
            // Any logged noise-only time above zero passes.
            return _dataLogMemory.EnvironmentPercentage[EnvironmentType.NoiseOnly] > 0.0;
        }
    }
}
