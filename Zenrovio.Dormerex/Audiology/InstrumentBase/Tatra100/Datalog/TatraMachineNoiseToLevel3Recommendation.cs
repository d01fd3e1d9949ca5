/*
 * Recommends moving machine-noise reduction in one memory from level 2 to level 3 when the log
 * shows moderate gain reduction in high noise. The constructor sets the display text and target
 * position 3. The overrides then supply the position check, the per-channel gain-reduction check
 * and the priority that the inherited recommendation logic uses.
 */
using System;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraMachineNoiseToLevel3Recommendation : MachineNoiseRecommendation
    {
        public TatraMachineNoiseToLevel3Recommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            this._displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraMachineNoiseToLevel3Recommendation), memoryIndex + 1);

            this._newPositionForTheApply = 3; 
        }

        /// <summary>
        /// Requires a reduction of -8 dB or lower, but above -11 dB, in at least one channel, plus
        /// a valid AGR count for high noise.
        /// </summary>
        protected override bool GainReductionConditionMet()
        {
            bool eightToElevenInOneChannel = false;
            int numOfChannels = this.AudiologyInstrument.GetMemory(this.MemoryIndex).Channels.Count;
            // Stops at the first matching channel. For example, -9 dB matches, -8 dB matches at
            // the edge, and -11 dB does not.
            for (int i = 0; i < numOfChannels && !eightToElevenInOneChannel; i++)
            {
                eightToElevenInOneChannel = (this._dataLogMemory.MachineNoiseGainReductionPerChannel[i] <= -8 && this._dataLogMemory.MachineNoiseGainReductionPerChannel[i] > -11);
            }

            // Both must hold: one channel in the band and a valid high-noise AGR count.
            return (eightToElevenInOneChannel
                && ((TatraDataLogMemoryV1)(this._dataLogMemory)).HasValidAGRCount(EnvironmentType.MachineNoise));
        }

        /// <summary>
        /// Applies only from level 2.
        /// </summary>
        protected override bool AdjPositionConditionMet()
        {
            return ((this._adjustment.Position == 2)
                     &&
                (this.WasAverageVcIncreasedInThisSoundClass(EnvironmentType.MachineNoise) == false)); 
        }

        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraMachineNoiseToLevel3Recommendation))
            {
                // The memory factor from the base class is added to the fixed 325.
                return 325 + base.GetMemoryFactor(recommendationObject, type);
            }

            return base.GetPriority(recommendationObject, type);
        }
    }
}
