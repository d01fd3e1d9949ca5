/*
 * Builds the recommendation that activates quiet gain reduction in one memory. It is based on how
 * much time the log spent in quiet and on where the volume control sat there on average. The
 * constructor finds the QuietGainReduction adjustment and sets the category, display text, target
 * position and undo text. ApplyRecommendation sets that adjustment to its best-fit setting, but
 * only on instruments that support the QuietGain feature. The condition overrides compare the
 * logged average volume position with the current gain.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using System;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraQuietActivationRecommendation : EnvironmentDetectionMemoryRecommendation
    {
        public TatraQuietActivationRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV2 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            // The category combines the flag for this memory with client comfort and Quick
            // support.
            _Category = RecommendationBase.RecommendationCategoryForMemoryIndex(memoryIndex) | RecommendationCategory.ClientComfort | RecommendationCategory.SupportedByQuick;

            _adjustment = base.AudiologyInstrument.GetMemory(MemoryIndex).Adjustments["QuietGainReduction"];
            _displayText = string.Format(System.Globalization.CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraQuietActivationRecommendation), memoryIndex + 1);
            _newPositionForTheApply = 1; //match level 1 when data log redo
            // If the memory has no QuietGainReduction adjustment, the generic undo text is used
            // instead.
            _undoText = _adjustment != null ? _adjustment.UndoText : AudiologyTranslator.GetString(AudiologyStringKeys.EvIoaUndoText);
        }

        public override void ApplyRecommendation()
        {
            // The cast below requires the adjustment to be a TatraQuietGainReductionAdjustment.
            if (AudiologyInstrument != null && AudiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.QuietGain))
            {
                ((TatraQuietGainReductionAdjustment)_adjustment).SetToBestFitSetting();
            }
        }

        protected override bool EnvPercentageConditionMet()
        {
            // Quiet must take up more than 5% of the logged time, given as a fraction.
            return _dataLogMemory.EnvironmentPercentage[EnvironmentType.Quiet] > 0.05;
        }

        protected override bool AdjPositionConditionMet()
        {
            bool positionCheck = false;
            if (AudiologyInstrument != null && AudiologyInstrument.VolumeControlManager.GainAdjustment != null)
            {
                // This reading needs the V2 memory interface, so the cast throws if the memory
                // lacks it.
                double avgVc = ((IDataLogMemoryV2)_dataLogMemory).AverageVCPositionPerSoundClass[EnvironmentType.Quiet];
                // The taper count sets the valid index range.
                double VCRange = AudiologyInstrument.VolumeControlManager.GainAdjustment.Taper.Count;
                // A missing DynamicVolumeControl adjustment counts as 0.
                double quietGainValue = AudiologyInstrument.Adjustments["DynamicVolumeControl"]?.Value ?? 0;
                // This guard keeps the taper index inside its range. The cast to int truncates, so
                // an average of 2.7 reads entry 2.
                if (avgVc >= 0 && avgVc < VCRange)
                {
                    // For example, with a current gain of 10 and a dynamic value of 2, the
                    // threshold is 12, and a taper entry of 14 passes. The adjustment must also be
                    // at 0, and the logged volume position must be valid.
                    positionCheck = (_adjustment.Position == 0
                        && _dataLogMemory.IsVolumeControlPositionValid
                        && AudiologyInstrument.VolumeControlManager.GainAdjustment.Taper[(int)avgVc] > (AudiologyInstrument.VolumeControlManager.GainAdjustment.Value + 4 - quietGainValue));
                }
            }
            return positionCheck;
        }
        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraQuietActivationRecommendation))
            {
                // Its priority is 410 plus the base memory factor.
                return 410 + base.GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
