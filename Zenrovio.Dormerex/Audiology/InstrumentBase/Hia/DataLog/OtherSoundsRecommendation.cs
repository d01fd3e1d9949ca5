/*
 * Sets up the other-sounds variant of EnvironmentDetectionMemoryRecommendation by choosing which
 * gain reduction adjustment of one memory to act on and its undo text. The base class and
 * subclasses do the evaluation.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public abstract class OtherSoundsRecommendation : EnvironmentDetectionMemoryRecommendation
    {
        public OtherSoundsRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex)
                | RecommendationCategory.Upgrade
                | RecommendationCategory.NoiseDevice;

            _adjustment = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypeKeys.OtherSpeechGainReduction];
            // A memory without other-speech gain reduction falls back to noise management. If both
            // are missing, the adjustment stays null and the undo text becomes ToOff.
            if (_adjustment == null)
            {
                _adjustment = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypeKeys.NoiseManagement];
            }

            _undoText = (_adjustment == null) ? AudiologyTranslator.GetString(AudiologyStringKeys.ToOff) :
                        _adjustment.UndoText;
        }
    }
}
