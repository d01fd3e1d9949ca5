/*
 * Recommendation that lowers gain across the fine-tuning bands of one memory. It applies when the
 * taper value at the logged volume control position sits more than 2 below the programmed volume
 * value minus the DynamicVolumeControl offset. VolumeControlConditionMet and CanDecrementGain
 * decide whether it applies. ApplyRecommendation shifts each band's fine-tuning position by half
 * the gap, and GetPriority gives it 245 plus the memory factor.
 */
using System;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraDecreaseOverallGainRecommendation : DecreaseBandGainRecommendation
    {
        public TatraDecreaseOverallGainRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            // The format receives memoryIndex + 1, so memory index 0 is shown as 1.
            this._displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraDecreaseOverallGainRecommendation), memoryIndex + 1);
            this._undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Recommendations_DecreaseOverallGain);
        }

        public override void ApplyRecommendation()
        {
            // With no volume control adjustment nothing happens, and the applied flag is not set
            // either.
            if (this._volumeControlAdjustment != null)
            {
                this._dataLogMemory.DecreaseGainRecommendationHasBeenApplied = true;

                IAdjustment dvc = AudiologyInstrument.Adjustments["DynamicVolumeControl"];
                double dvcFixedOffset = ((dvc != null) ? dvc.Value : 0d);
  
                // Half the gap between the programmed value and the offset plus the logged taper
                // value. It is cast to int before the integer division, which truncates toward
                // zero: value 10, offset 0 and taper 4 give 3, while taper 5 gives 2.
                int diff = (int)((this._volumeControlAdjustment.Value - (dvcFixedOffset + this._volumeControlAdjustment.Taper[this._dataLogMemory.VolumeControlPosition]))) / 2;

                // Every band with a fine-tuning adjustment moves by the same diff, and bands
                // without one are left alone.
                for (int i = 0; i < this.AudiologyInstrument.GetMemory(this.MemoryIndex).Bands.Count; i++)
                {
                    if (this.AudiologyInstrument.GetMemory(this.MemoryIndex).Bands[i].FineTuningAdjustment != null)
                    {
                        this.AudiologyInstrument.GetMemory(this.MemoryIndex).Bands[i].FineTuningAdjustment.Position += diff;
                    }
                }
            }
        }

        protected override bool VolumeControlConditionMet()
        {
            IAdjustment dvcAdjustment = AudiologyInstrument.Adjustments["DynamicVolumeControl"];
            double dvcFixedOffset = ((dvcAdjustment != null) ? dvcAdjustment.Value : 0d);

            // Requires the logged taper value plus 2 to be strictly below the value minus the
            // offset. With value 10 and offset 0, taper 7 passes and taper 8 does not.
            bool retVal = ((this._volumeControlAdjustment != null) &&
                      (this.IsVolumeControlEnabled == true) &&
                      (this._dataLogMemory.IsVolumeControlPositionValid == true) &&
                      (this._volumeControlAdjustment.Taper[_dataLogMemory.VolumeControlPosition] + 2 < this._volumeControlAdjustment.Value - (dvcFixedOffset)));

            return retVal;
        }

        protected override bool CanDecrementGain()
        {
            bool retval = false;
            // The loop stops at the first qualifying band; if no band has a fine-tuning
            // adjustment, the result is false.
            for (int k = 0; k < this.AudiologyInstrument.GetMemory(this.MemoryIndex).Bands.Count && !retval; k++)
            {
                if (this.AudiologyInstrument.GetMemory(this.MemoryIndex).Bands[k].FineTuningAdjustment != null)
                {
                    //return true if atleast one FT band is not at Min
                    retval = !this.AudiologyInstrument.GetMemory(this.MemoryIndex).Bands[k].FineTuningAdjustment.IsMin;
                }
            }
            return retval;
        }

        protected override int GetPriority(object recommendationObject, Type type)
        {
            // Only this exact type gets 245; subclasses and other types fall through to the base
            // priority.
            if (type == typeof(TatraDecreaseOverallGainRecommendation))
            {
                return 245 + base.GetMemoryFactor(recommendationObject, type);
            }

            return base.GetPriority(recommendationObject, type);
        }
    }
}
