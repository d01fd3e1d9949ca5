/*
 * Recommendation that raises gain across the fine-tuning bands of one memory. It applies when the
 * taper value at the logged volume control position exceeds the programmed volume value by more
 * than 2, after the DynamicVolumeControl offset is taken off. VolumeControlConditionMet and
 * CanIncrementGain decide whether it applies. ApplyRecommendation lowers each band's fine-tuning
 * position by half the gap, and GetPriority gives it 240 plus the memory factor.
 */
using System;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraIncreaseOverallGainRecommendation : IncreaseBandGainRecommendation
    {
        public TatraIncreaseOverallGainRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            // The format receives memoryIndex + 1, so memory index 0 is shown as 1.
            this._displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraIncreaseOverallGainRecommendation), memoryIndex + 1);
            this._undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Recommendations_IncreaseOverallGain);
        }

        public override void ApplyRecommendation()
        {
            // With no volume control adjustment nothing happens, and the applied flag is not set
            // either.
            if (this._volumeControlAdjustment != null)
            {
                this._dataLogMemory.IncreaseGainRecommendationHasBeenApplied = true;

                IAdjustment dvc = AudiologyInstrument.Adjustments["DynamicVolumeControl"];
                double dvcFixedOffset = ((dvc != null) ? dvc.Value : 0d);

                // Taper minus value plus the offset, with the offset truncated to int first and
                // the sum halved by integer division toward zero. Taper 13, value 10 and offset 0
                // give 1, which is then subtracted from each band's position.
                int diff = (int)((this._volumeControlAdjustment.Taper[this._dataLogMemory.VolumeControlPosition] - this._volumeControlAdjustment.Value + (int)dvcFixedOffset)) / 2;
                foreach (Band band in this.AudiologyInstrument.GetMemory(this.MemoryIndex).Bands)
                {
                    if (band.FineTuningAdjustment != null)
                    {
                        band.FineTuningAdjustment.Position -= diff;
                    }
                }
            }
        }

        protected override bool VolumeControlConditionMet()
        {
            IAdjustment dvcAdjustment = AudiologyInstrument.Adjustments["DynamicVolumeControl"];
            double dvcFixedOffset = ((dvcAdjustment != null) ? dvcAdjustment.Value : 0d);

            // Passes only when the logged taper value is greater than value + 2 - offset. With
            // value 10 and offset 0, taper 13 passes and taper 12 does not.
            bool retVal = ((this._volumeControlAdjustment != null) &&
                       (this.IsVolumeControlEnabled == true) &&
                       (this._dataLogMemory.IsVolumeControlPositionValid == true) &&
                       (this._volumeControlAdjustment.Taper[_dataLogMemory.VolumeControlPosition] > this._volumeControlAdjustment.Value + 2 - (dvcFixedOffset)));
            return retVal;
        }

        protected override bool CanIncrementGain()
        {
            bool retval = false;
            IMemory audiologyInstrumentMemory = this.AudiologyInstrument.GetMemory(this.MemoryIndex);
            // The loop stops at the first qualifying band; if no band has a fine-tuning
            // adjustment, the result is false.
            for (int k = 0; k < audiologyInstrumentMemory.Bands.Count && !retval; k++)
            {
                if (audiologyInstrumentMemory.Bands[k].FineTuningAdjustment != null)
                {
                    //return true if atleast one FT band is not at Max
                    retval = !audiologyInstrumentMemory.Bands[k].FineTuningAdjustment.IsMax;
                }
            }
            return retval;
        }

        protected override int GetPriority(object recommendationObject, Type type)
        {
            // Only this exact type gets 240; other types fall through to the base priority.
            if (type == typeof(TatraIncreaseOverallGainRecommendation))
            {
                return 240 + base.GetMemoryFactor(recommendationObject, type);
            }

            return base.GetPriority(recommendationObject, type);
        }
    }
}
