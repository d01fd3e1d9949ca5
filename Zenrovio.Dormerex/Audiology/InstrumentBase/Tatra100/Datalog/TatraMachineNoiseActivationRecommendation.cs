/*
 * Recommendation that switches on the machine noise adjustment of one memory. It applies when
 * machine noise exceeds 0.05 of the logged environment, the adjustment is at position 0, and the
 * average volume control was not raised in machine noise. The target is position 2 when the taper
 * has more than two entries, otherwise position 1. On instruments supporting StokesNCHLYS5,
 * applying asks the adjustment for its best fit setting instead.
 */
using System;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraMachineNoiseActivationRecommendation : MachineNoiseRecommendation
    {
        public TatraMachineNoiseActivationRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            this._displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.MachineNoiseRec_Level1_Text), memoryIndex + 1);

            // go to the noisier setting first, but only if there are more settings beyond level 1 available
           _newPositionForTheApply = 1;

           // A taper count above 2 means a position 2 exists; a null adjustment keeps the target
           // at 1.
           if (_adjustment != null && _adjustment.Taper.Count > 2)
              _newPositionForTheApply = 2;
        }

        public override void ApplyRecommendation()
        {
            // When the feature is supported, the cast below requires _adjustment to be an
            // HIAMachineNoiseGainReductionAdjustment.
            if (this.AudiologyInstrument != null && this.AudiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.StokesNCHLYS5) == true)
            {
                ( (HIAMachineNoiseGainReductionAdjustment) this._adjustment).SetToBestFitSetting();
            }
            else
            {
                base.ApplyRecommendation();
            }
        }

        protected override bool EnvPercentageConditionMet()
        {
            return (this._dataLogMemory.EnvironmentPercentage[EnvironmentType.MachineNoise] > 0.05
                );
        }

        protected override bool AdjPositionConditionMet()
        {
            return ((this._adjustment.Position == 0)
                     &&
                (this.WasAverageVcIncreasedInThisSoundClass(EnvironmentType.MachineNoise) == false));
        }

        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraMachineNoiseActivationRecommendation))
            {
                // Only this exact type gets 315 plus the memory factor.
                return 315 + base.GetMemoryFactor(recommendationObject, type);
            }

            return base.GetPriority(recommendationObject, type);
        }
    }
}
