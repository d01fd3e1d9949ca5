/*
 * Builds the recommendation that turns on noise handling for one memory, meant to move its
 * adjustment from position 0 to the first match level. The constructor sets the one-based memory
 * label and the target position. The two condition overrides test the logged input levels, the
 * speech share and the current position. GetPriority answers only for this type and passes every
 * other type to the base.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraNoiseActivationRecommendation : NoiseRecommendation
    {
        public TatraNoiseActivationRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            // The memory index is zero-based, so index 0 is shown as memory 1.
            _displayText = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraNoiseActivationRecommendation),
                memoryIndex + 1);
            // Position 1 is the default target. A taper of three or more entries raises it to 2,
            // and a null adjustment leaves it at 1.
            _newPositionForTheApply = 1; //default, match level 1
            if (_adjustment != null && _adjustment.Taper.Count > 2)
            {
                _newPositionForTheApply = 2; //match level 2
            }
        }
        protected override bool EnvPercentageConditionMet()
        {
            double percentageSum = 0.0;
            // Incrementing the enum with i++ visits every level from Between65and70 to
            // Between85and90 inclusive, so those members need consecutive values.
            for (FirmwareInputLevel i = FirmwareInputLevel.Between65and70; i <= FirmwareInputLevel.Between85and90; i++)
            {
                percentageSum += _dataLogMemory.FirmwareInputLevelPercentage[i];
            }
            // Percentages are fractions. For example, 0.10 + 0.12 + 0.09 = 0.31 passes the 0.30
            // limit, and a speech-only share of 0.06 passes on its own.
            return percentageSum > 0.30 || _dataLogMemory.EnvironmentPercentage[EnvironmentType.SpeechOnly] > 0.05;
        }
        protected override bool AdjPositionConditionMet()
        {
            return _adjustment.Position == 0;
        }
        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraNoiseActivationRecommendation))
            {
                // The base memory factor is added to 390, so each memory gets its own value.
                return 390 + base.GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
