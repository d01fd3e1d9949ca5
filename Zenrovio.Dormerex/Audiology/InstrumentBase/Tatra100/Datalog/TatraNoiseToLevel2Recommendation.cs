/*
 * Builds the recommendation that moves a memory's noise adjustment from position 1 to position 2.
 * Whether it applies depends on the noise-only gain reduction logged per channel and on a valid
 * speech-only count. The priority is fixed at 395 plus the base memory factor.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraNoiseToLevel2Recommendation : NoiseRecommendation
    {
        public TatraNoiseToLevel2Recommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _displayText = string.Format(System.Globalization.CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraNoiseToLevel2Recommendation), memoryIndex + 1);
            // Position 2 is the target when the recommendation is applied.
            _newPositionForTheApply = 2;
        }
        protected override bool GainReductionConditionMet()
        {
            bool threeToSixcheck = false;
            // The loop covers each channel of this memory and stops at the first one that falls in
            // the window.
            for (int gainReductionIndex = 0; gainReductionIndex < AudiologyInstrument.GetMemory(MemoryIndex).Channels.Count && !threeToSixcheck; gainReductionIndex++)
            {
                // The window is -6 < value <= -3. For example, -3.0 and -4.5 match, but -6.0 and
                // -2.9 do not.
                threeToSixcheck = _dataLogMemory.NoiseOnlyGainReductionPerChannel[gainReductionIndex] <= -3.0 && _dataLogMemory.NoiseOnlyGainReductionPerChannel[gainReductionIndex] > -6.0;
            }
            // The data log memory must be a TatraDataLogMemoryV1, or the cast throws
            // InvalidCastException.
            return threeToSixcheck && ((TatraDataLogMemoryV1)_dataLogMemory).HasValidAGRCount(EnvironmentType.SpeechOnly);
        }
        protected override bool AdjPositionConditionMet()
        {
            // The step applies only from position 1, which is the activation level below it.
            return _adjustment.Position == 1;
        }
        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraNoiseToLevel2Recommendation))
            {
                return 395 + base.GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
