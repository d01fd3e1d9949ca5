/*
 * Sets up the quiet variant of EnvironmentDetectionMemoryRecommendation by choosing one memory's
 * adjustment and undo text under the amplification category. Subclasses set the display text, the
 * target position and the tests.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public abstract class QuietRecommendation: EnvironmentDetectionMemoryRecommendation
    {
        public QuietRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex)
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Amplification;

            _adjustment = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypeKeys.QuietGainReduction];
            // Expansion is the fallback when quiet gain reduction is missing. A non-null choice
            // must be an IUpDownAdjustment for the undo-text cast to succeed.
            if (_adjustment == null)
            {
                _adjustment = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypeKeys.Expansion];
            }

            _undoText = (_adjustment == null) ? AudiologyTranslator.GetString(AudiologyStringKeys.ToOff) :
                        ((IUpDownAdjustment)_adjustment).UndoText;
        }
    }
}
