/*
 * Recommendation that moves the machine noise adjustment of one memory from position 1 to position
 * 2. It applies when the adjustment is at 1 and the average volume control was not raised in
 * machine noise. It also needs at least one channel to have logged a machine noise gain reduction
 * between -3 and -6, together with a valid AGR count. GetPriority gives it 320 plus the memory
 * factor.
 */
using System;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraMachineNoiseToLevel2Recommendation : MachineNoiseRecommendation
    {
        public TatraMachineNoiseToLevel2Recommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            this._displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraMachineNoiseToLevel2Recommendation), memoryIndex + 1);

            this._newPositionForTheApply = 2;
        }

        protected override bool AdjPositionConditionMet()
        {
            return ((this._adjustment.Position == 1) 
                     &&
                (this.WasAverageVcIncreasedInThisSoundClass(EnvironmentType.MachineNoise) == false)); 
        }

        protected override bool GainReductionConditionMet()
        {
            bool threeToSixInOneChannel = false;
            int numOfChannels = this.AudiologyInstrument.GetMemory(this.MemoryIndex).Channels.Count;

            // Scans the channels until one has a reduction in (-6, -3]: -3 and -5.9 qualify, while
            // -6 and -2 do not. MachineNoiseGainReductionPerChannel needs an entry for every
            // channel of the memory.
            for (int i = 0; i < numOfChannels && !threeToSixInOneChannel; i++)				
            {
                double gainReductionValue = this._dataLogMemory.MachineNoiseGainReductionPerChannel[i];
                threeToSixInOneChannel = (gainReductionValue <= -3 && gainReductionValue > -6);
            }
            // The cast requires the data log memory to be a TatraDataLogMemoryV1 or a subtype.
            return (threeToSixInOneChannel
                && ((TatraDataLogMemoryV1)(this._dataLogMemory)).HasValidAGRCount(EnvironmentType.MachineNoise));
        }

        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraMachineNoiseToLevel2Recommendation))
            {
                // Only this exact type gets 320; other types fall through to the base priority.
                return 320 + base.GetMemoryFactor(recommendationObject, type);
            }

            return base.GetPriority(recommendationObject, type);
        }
    }
}
