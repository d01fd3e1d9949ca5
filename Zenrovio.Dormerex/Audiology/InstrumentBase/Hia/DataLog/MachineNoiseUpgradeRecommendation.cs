/*
 * Flags one memory for counseling when its data log shows much machine noise but the memory has no
 * machine-noise gain reduction adjustment. The constructor captures the data-log memory and the
 * adjustment lookup once, and each evaluation fetches the memory again to read its current
 * environment. Applying changes nothing, so the result is only advice shown through DisplayText.
 */
using System;
using System.Globalization;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class MachineNoiseUpgradeRecommendation : MemoryRecommendationBase
    {
        IAdjustment _machineNoiseAdj;
        IDataLogMemoryV1 _dataLogMemory;

        public MachineNoiseUpgradeRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex)
                | RecommendationCategory.Upgrade
                | RecommendationCategory.DataLog;

            _dataLogMemory = DataLog.GetDataLogMemory(MemoryType);
            // This is null when the memory has no machine-noise gain reduction, and the condition
            // requires that absence.
            _machineNoiseAdj = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypeKeys.MachineNoiseGainReduction];
            _Counseling = true;
        }

        public override void ReevaluateRecommendation()
        {
            IMemory memory = AudiologyInstrument.GetMemory(MemoryIndex);
            // Every part must hold: there is no adjustment, the environment is not noisy, coil or
            // lip reading, and the machine-noise share of the log is above
            // DOUBLE_MODERATE_THRESHOLD.
            ConditionMet = _machineNoiseAdj == null
                && memory.MemoryEnvironment != MemoryEnvironment.Noisy
                && memory.MemoryEnvironment != MemoryEnvironment.CoilNoise
                && !CommonAdjustmentFunctions.IsCoilMemoryEnvironment(memory.MemoryEnvironment)
                && memory. MemoryEnvironment != MemoryEnvironment.LipReading
                && _dataLogMemory.EnvironmentPercentage[EnvironmentType.MachineNoise] > DOUBLE_MODERATE_THRESHOLD;
        }

        public override void ApplyRecommendation()
        {
            //do nothing, provides counseling
        }

        public override string DisplayText
        {
            get
            {
                // Memory index 0 is shown as memory 1.
                return String.Format(
                    CultureInfo.CurrentCulture,
                    AudiologyTranslator.GetString(AudiologyStringKeys.MachineNoiseUpgradeRecommendation_DisplayText_Memory_0),
                    MemoryIndex + 1);
            }
        }
    }
}
