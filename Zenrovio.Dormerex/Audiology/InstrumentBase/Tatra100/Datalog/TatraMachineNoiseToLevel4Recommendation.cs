/*
 * Recommends moving machine-noise reduction in one memory from level 3 to level 4, the target
 * position set in the constructor, when the log shows strong gain reduction in high noise. The
 * position, gain-reduction and priority overrides feed the inherited recommendation logic, as the
 * other level recommendations do.
 */
using System;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraMachineNoiseToLevel4Recommendation : MachineNoiseRecommendation
    {
        public TatraMachineNoiseToLevel4Recommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            this._displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraMachineNoiseToLevel4Recommendation), memoryIndex + 1);

            this._newPositionForTheApply = 4;
        }

        /// <summary>
        /// Requires a reduction of -13 dB or lower in at least one channel, plus a valid AGR count
        /// for high noise.
        /// </summary>
        protected override bool GainReductionConditionMet()
        {
            bool geThirteenInOneChannel = false;
            int numOfChannels = this.AudiologyInstrument.GetMemory(this.MemoryIndex).Channels.Count;
            // The channel count comes from the instrument memory, and each channel index up to it
            // is read from the logged per-channel array.
            for (int i = 0; i < numOfChannels && !geThirteenInOneChannel; i++)
            {
                // There is no lower bound, so -20 dB matches while -12 dB does not.
                geThirteenInOneChannel = (this._dataLogMemory.MachineNoiseGainReductionPerChannel[i] <= -13);
            }

            return (geThirteenInOneChannel
                && ((TatraDataLogMemoryV1)(this._dataLogMemory)).HasValidAGRCount(EnvironmentType.MachineNoise));
        }

        /// <summary>
        /// Applies only from level 3, and only when the VC was not raised in high noise.
        /// </summary>
        protected override bool AdjPositionConditionMet()
        {
            return ((this._adjustment.Position == 3)
                     &&
                (this.WasAverageVcIncreasedInThisSoundClass(EnvironmentType.MachineNoise) == false));
        }

        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraMachineNoiseToLevel4Recommendation))
            {
                // 330 is the highest fixed value among the machine-noise level recommendations,
                // and the memory factor is added to it.
                return 330 + base.GetMemoryFactor(recommendationObject, type);
            }

            return base.GetPriority(recommendationObject, type);
        }
    }
}
