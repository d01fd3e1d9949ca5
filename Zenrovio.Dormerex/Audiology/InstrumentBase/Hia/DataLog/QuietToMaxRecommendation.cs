/*
 * Recommends moving one memory's quiet adjustment from MinActive to Active when any channel logs
 * strong gain reduction. The base class calls these tests and applies the stored target position.
 */
using System;
using System.Globalization;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class QuietToMaxRecommendation: QuietRecommendation
    {
        public QuietToMaxRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            this._displayText = String.Format(
                                    CultureInfo.CurrentCulture,
                                    AudiologyTranslator.GetString(AudiologyStringKeys.QuietToMaxRecommendation_DisplayText_Memory_0),
                                    memoryIndex + INDEX_TO_MEMORY_PROPERTY);

            _newPositionForTheApply = AdjustmentPositionNames.Active;
        }

        protected override bool GainReductionConditionMet()
        {
            bool condition = false;
            // Scans the first eight channels and stops at the first one at or below -8.0. For
            // values -3 then -9, it stops at the second and returns true.
            for (int i = 0; i < 8 && !condition; ++i)
            {
                condition = (_dataLogMemory.NoiseManagementGainReductionPerChannel[i] <= -8.0);
            }

            return condition;
        }

        protected override bool AdjPositionConditionMet()
        {
            return (_adjustment.Position == AdjustmentPositionNames.MinActive);
        }

        /// <summary>
        /// Every memory environment is accepted.
        /// </summary>
        protected override bool MemEnvironmentConditionMet()
        {
            return true;
        }
    }
}
