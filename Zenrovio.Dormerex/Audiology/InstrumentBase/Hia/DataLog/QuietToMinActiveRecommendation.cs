/*
 * Recommends turning one memory's quiet adjustment from Off to MinActive when the memory spends
 * much time in quiet or at low input levels. The base class calls these overrides and applies the
 * stored target position.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class QuietToMinActiveRecommendation: QuietRecommendation
    {
        public QuietToMinActiveRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _displayText = String.Format(
                                    System.Globalization.CultureInfo.CurrentCulture, 
                                    AudiologyTranslator.GetString(AudiologyStringKeys.QuietToMinActiveRecommendation_DisplayText_Memory_0),
                                    memoryIndex + INDEX_TO_MEMORY_PROPERTY);
                                    _newPositionForTheApply = AdjustmentPositionNames.MinActive;
        }

        protected override bool EnvPercentageConditionMet()
        {
            //check combined low and quiet to be reported in here
            double combinedPercentage = 0;
            // Sums every firmware input level from Below40 through Between45and50 (under 50 dB) inclusive, relying on the enum
            // order between them.
            for (FirmwareInputLevel inputLevel = FirmwareInputLevel.Below40; inputLevel <= FirmwareInputLevel.Between45and50; ++inputLevel)
            {
                combinedPercentage += _dataLogMemory.FirmwareInputLevelPercentage[inputLevel];
            }

            // Either test is enough: a quiet share above DOUBLE_MODERATE_THRESHOLD, or low input
            // levels summing to at least DOUBLE_HIGH_THRESHOLD. A memory whose quiet share is
            // below the moderate threshold still qualifies if its sub-50 dB levels together reach
            // the high one.
            return _dataLogMemory.EnvironmentPercentage[EnvironmentType.Quiet] > DOUBLE_MODERATE_THRESHOLD 
                                        || combinedPercentage >= DOUBLE_HIGH_THRESHOLD;
        }

        protected override bool AdjPositionConditionMet()
        {
            return (_adjustment.Position == AdjustmentPositionNames.Off);
        }

        /// <summary>
        /// No environment restriction applies.
        /// </summary>
        protected override bool MemEnvironmentConditionMet()
        {
            return true;
        }
    }
}
