/*
 * Builds the recommendation that moves a memory's noise adjustment from position 2 to position 3.
 * It checks whether any channel's noise-only gain reduction lies between -8 and -11 dB and whether
 * the speech-only count is valid. The priority is 400 plus the base memory factor.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraNoiseToLevel3Recommendation : NoiseRecommendation
    {
        public TatraNoiseToLevel3Recommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _displayText = string.Format(System.Globalization.CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraNoiseToLevel3Recommendation), memoryIndex + 1);
            _newPositionForTheApply = 3;
        }
        protected override bool GainReductionConditionMet()
        {
            bool eightToElevenCheck = false;
            // Scanning stops at the first channel inside the window. Only channels that exist in
            // this memory are read.
            for (int gainReductionIndex = 0; gainReductionIndex < AudiologyInstrument.GetMemory(MemoryIndex).Channels.Count && !eightToElevenCheck; gainReductionIndex++)
            {
                // The window is -11 < value <= -8. For example, -8.0 and -10.9 match, but -11.0
                // does not. A value of -7 falls between this window and the level 2 window, so it
                // matches neither.
                eightToElevenCheck = _dataLogMemory.NoiseOnlyGainReductionPerChannel[gainReductionIndex] <= -8.0 && _dataLogMemory.NoiseOnlyGainReductionPerChannel[gainReductionIndex] > -11.0;
            }
            // The cast requires the memory to be a TatraDataLogMemoryV1.
            return eightToElevenCheck && ((TatraDataLogMemoryV1)_dataLogMemory).HasValidAGRCount(EnvironmentType.SpeechOnly);
        }
        protected override bool AdjPositionConditionMet()
        {
            // The step applies only from position 2.
            return _adjustment.Position == 2;
        }
        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraNoiseToLevel3Recommendation))
            {
                return 400 + base.GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
