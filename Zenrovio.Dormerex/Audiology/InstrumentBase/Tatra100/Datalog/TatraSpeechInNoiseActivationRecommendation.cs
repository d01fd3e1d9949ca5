/*
 * Proposes switching the inherited speech-in-noise adjustment on for one memory when it still sits
 * at 0 and the log shows enough loud-level or noise-only time. Applying the proposal moves the
 * adjustment straight to position 2, and its priority of 403 plus the memory factor ranks it among
 * the noise steps.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using System;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraSpeechInNoiseActivationRecommendation : OtherSoundsRecommendation
    {
        public TatraSpeechInNoiseActivationRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _displayText = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraSpeechInNoiseActivationRecommendation),
                memoryIndex + 1);
            // Activation moves straight to match level 2, skipping level 1.
            _newPositionForTheApply = 2; //match level 2
        }
        /// <summary>
        /// Only two bands are summed, 75 to 80 dB and above 90 dB, so this is not a continuous
        /// range. For example, 0.20 + 0.15 = 0.35 exceeds 0.30 and qualifies with no noise time at
        /// all, while noise-only time above 0.05 qualifies on its own.
        /// </summary>
        protected override bool EnvPercentageConditionMet()
        {
            //"or" condition
            return _dataLogMemory.FirmwareInputLevelPercentage[FirmwareInputLevel.Between75and80] +
                _dataLogMemory.FirmwareInputLevelPercentage[FirmwareInputLevel.Above90] > 0.30 || _dataLogMemory.EnvironmentPercentage[EnvironmentType.NoiseOnly] > 0.05;

        }

        protected override bool AdjPositionConditionMet()
        {
            // Once the adjustment has left position 0, this activation proposal is no longer
            // offered.
            return _adjustment.Position == 0;
        }
        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraSpeechInNoiseActivationRecommendation))
            {
                // 403 places this between the noise level 3 (400) and level 4 (405) steps.
                return 403 + base.GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
