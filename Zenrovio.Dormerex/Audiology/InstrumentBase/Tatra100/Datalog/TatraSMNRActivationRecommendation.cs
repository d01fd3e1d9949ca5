/*
 * Builds the recommendation that activates single-mic noise reduction in one memory. The
 * constructor finds the SingleMicNoiseReduction adjustment and sets the category, the display text
 * with its translated synonym and one-based memory number, the target position and the undo text.
 * The environment check changes with the adjustment's taper length. A two-entry taper looks only
 * at noise, while any other taper, or a missing adjustment, looks at noise and speech together.
 * Applying the recommendation sets the adjustment to its best fit, but only on instruments that
 * support the feature.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using System;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraSMNRActivationRecommendation : EnvironmentDetectionMemoryRecommendation
    {
        public TatraSMNRActivationRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV2 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            // The category combines the flag for this memory with client comfort and Quick
            // support.
            _Category = RecommendationBase.RecommendationCategoryForMemoryIndex(memoryIndex) | RecommendationCategory.ClientComfort | RecommendationCategory.SupportedByQuick;

            _adjustment = base.AudiologyInstrument.GetMemory(MemoryIndex).Adjustments["SingleMicNoiseReduction"];
            _displayText = string.Format(System.Globalization.CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraSMNRActivationRecommendation),
                audiologyInstrument.GetTranslatedSynonym(Synonyms.SMNR), memoryIndex + 1);
            _newPositionForTheApply = 1; //match level 1 when data log redo
            // If the memory has no SingleMicNoiseReduction adjustment, the generic undo text is
            // used instead.
            _undoText = _adjustment != null ? _adjustment.UndoText : AudiologyTranslator.GetString(AudiologyStringKeys.EvIoaUndoText);
        }

        public override void ApplyRecommendation()
        {
            // The cast below requires the adjustment to be an
            // HIASingleMicNoiseReductionAdjustment.
            if (AudiologyInstrument != null && AudiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SingleMicNoiseReduction))
            {
                ((HIASingleMicNoiseReductionAdjustment)_adjustment).SetToBestFitSetting();
            }
        }

        protected override bool EnvPercentageConditionMet()
        {
            bool averageVcIncreasedInNoise = false;
            bool sbTaperCheck = false;
            // A null adjustment falls through to the else branch.
            if (_adjustment != null && _adjustment.Taper.Count == 2)
            {
                // The flag is true when the average volume was not increased in noise.
                averageVcIncreasedInNoise = !WasAverageVcIncreasedInThisSoundClass(EnvironmentType.NoiseOnly);
                sbTaperCheck = _dataLogMemory.EnvironmentPercentage[EnvironmentType.NoiseOnly] > 0.05;
            }
            else
            {
                // Both sound classes must show no average volume increase.
                averageVcIncreasedInNoise = !WasAverageVcIncreasedInThisSoundClass(EnvironmentType.NoiseOnly) && !WasAverageVcIncreasedInThisSoundClass(EnvironmentType.SpeechOnly);
                // Either class passes with a share above 5%. For example, speech at 0.03 and noise
                // at 0.07 passes.
                sbTaperCheck = _dataLogMemory.EnvironmentPercentage[EnvironmentType.SpeechOnly] > 0.05 || _dataLogMemory.EnvironmentPercentage[EnvironmentType.NoiseOnly] > 0.05;
            }
            // A disabled volume control blocks the recommendation whatever the other results are.
            return IsVolumeControlEnabled && averageVcIncreasedInNoise && sbTaperCheck;
        }

        protected override bool AdjPositionConditionMet()
        {
            // The recommendation applies only while noise reduction is off, at position 0.
            return _adjustment.Position == 0;
        }

        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraSMNRActivationRecommendation))
            {
                // Its priority is 415 plus the base memory factor.
                return 415 + base.GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
