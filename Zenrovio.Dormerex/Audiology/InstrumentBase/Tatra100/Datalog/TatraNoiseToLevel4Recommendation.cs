/*
 * Builds the recommendation that moves a memory's noise adjustment from position 3 to the top
 * level, 4. It requires some channel's noise-only gain reduction to reach -13 dB or lower and the
 * speech-only count to be valid. Unlike the lower levels, it also requires the memory's
 * OtherSpeechGainReduction adjustment to be active, meaning away from position 0. The priority is
 * 405 plus the base memory factor.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraNoiseToLevel4Recommendation : NoiseRecommendation
    {
        public TatraNoiseToLevel4Recommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _displayText = string.Format(System.Globalization.CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraNoiseToLevel4Recommendation), memoryIndex + 1);
            _newPositionForTheApply = 4;
        }
        protected override bool GainReductionConditionMet()
        {
            bool greaterThanOrEqualToThirteenCheck = false;
            // The loop ends as soon as one channel qualifies.
            for (int gainReductionIndex = 0; gainReductionIndex < AudiologyInstrument.GetMemory(MemoryIndex).Channels.Count && !greaterThanOrEqualToThirteenCheck; gainReductionIndex++)
            {
                // The test is open-ended. For example, -13.0 and -20 match, but -12.5 does not.
                greaterThanOrEqualToThirteenCheck = _dataLogMemory.NoiseOnlyGainReductionPerChannel[gainReductionIndex] <= -13.0;
            }
            return greaterThanOrEqualToThirteenCheck && ((TatraDataLogMemoryV1)_dataLogMemory).HasValidAGRCount(EnvironmentType.SpeechOnly);
        }
        protected override bool AdjPositionConditionMet()
        {
            bool positionCheck = false;
            // When the OtherSpeechGainReduction lookup gives null, the check stays false.
            if (AudiologyInstrument.GetMemory(MemoryIndex).Adjustments["OtherSpeechGainReduction"] != null)
            {
                // Both conditions must hold: the other adjustment is not at 0, and this adjustment
                // is at 3.
                positionCheck = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments["OtherSpeechGainReduction"].Position != 0 && _adjustment.Position == 3;
            }
            return positionCheck;
        }
        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraNoiseToLevel4Recommendation))
            {
                return 405 + base.GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
