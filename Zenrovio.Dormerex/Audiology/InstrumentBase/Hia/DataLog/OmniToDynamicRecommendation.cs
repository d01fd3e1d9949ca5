/*
 * Recommends switching one memory's directionality from Off to Dynamic when the data log shows
 * directional use above DOUBLE_FEW_THRESHOLD and the instrument supports dynamic directionality.
 * The constructor captures the data-log memory and the adjustment, chooses the undo text, and
 * builds display text whose wording depends on the firmware. Evaluation reads memory and
 * adjustment state each time, and applying sets the adjustment to Dynamic.
 */
using System;
using System.Globalization;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class OmniToDynamicRecommendation : MemoryRecommendationBase
    {
        IAdjustment _directionalityAdj;
        IDataLogMemoryV1 _dataLogMemory;

        public OmniToDynamicRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex)
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Directionality;

            _dataLogMemory = DataLog.GetDataLogMemory(MemoryType);
            _directionalityAdj = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypeKeys.Directionality];

            // ToOff serves as the undo text when the memory has no directionality adjustment.
            _undoText = (_directionalityAdj == null) ? AudiologyTranslator.GetString(AudiologyStringKeys.ToOff) :
                        _directionalityAdj.UndoText;

            // memoryIndex is offset by INDEX_TO_MEMORY_PROPERTY to give the memory number shown.
            this._displayText = String.Format(
                    CultureInfo.CurrentCulture,
                    AudiologyTranslator.GetString(AudiologyStringKeys.OmniToDynamicRecommendation_DisplayText_Memory_0),
                    memoryIndex + INDEX_TO_MEMORY_PROPERTY);

            // Any firmware other than E2Firmware replaces the text just built with the non-E2
            // wording.
            if (AudiologyInstrument.Definition.AudiologyInstrumentConfig.Firmware != Zenrovio.Dormerex.Audiology.Definition.Firmware.E2Firmware)
            {
                this._displayText = String.Format(
                                            CultureInfo.CurrentCulture,
                                            AudiologyTranslator.GetString(AudiologyStringKeys.OmniToDynamicRecommendation_NonE2_DisplayText_Memory_0),
                                            memoryIndex + INDEX_TO_MEMORY_PROPERTY);
            }
        }

        public override void ReevaluateRecommendation()
        {
            // The null test comes before any use of the adjustment and && short-circuits, so a
            // missing adjustment yields false. ConditionMet can be true only when the adjustment
            // exists, is enabled and Off, and the memory is enabled, used and not in coil noise.
            ConditionMet = DataLog.GetMemoryPercentageValue(MemoryType) > 0
                && _directionalityAdj != null
                && _directionalityAdj.Enabled
                && AudiologyInstrument.GetMemory(MemoryIndex).Enabled
                && AudiologyInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.DynamicDirectional)
                && _dataLogMemory.DirectionalPercentage > DOUBLE_FEW_THRESHOLD
                && AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment != MemoryEnvironment.CoilNoise
                && _directionalityAdj.Position == AdjustmentPositionNames.Off;
        }

        public override void ApplyRecommendation()
        {
            _directionalityAdj.Position = AdjustmentPositionNames.Dynamic;
        }
    }
}
