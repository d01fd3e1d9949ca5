/*
 * Decides, for one instrument memory, whether the machine-noise gain-reduction adjustment should
 * move from position 1 (moderate) to position 2, and applies that move. It follows the same checks
 * as the Max recommendation, but the position test is fixed here, so subclasses supply only two
 * hooks and cannot see the adjustment.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Represents a recommendation for a Machine Noise Moderate gain reduction condition.
    /// </summary>
    public abstract class MachineNoiseToModerateRecommendation : MemoryRecommendationBase
    {
        /// <summary>
        /// Private, so subclasses reach only the datalog memory, not the adjustment.
        /// </summary>
        private IAdjustment _machineNoiseAdj;
        protected IDataLogMemoryV1 _dataLogMemory;

        /// <summary>
        /// In the ConditionMet chain, CollectedGainReductionDataIsValid runs second and
        /// GainReductionConditionMet runs last, each only when every term before it is true.
        /// </summary>
        protected abstract bool GainReductionConditionMet();
        protected abstract bool CollectedGainReductionDataIsValid();

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="audiologyInstrument">The instrument the recommendation belongs to.</param>
        /// <param name="memoryIndex">The memory index that will be affected by the recommendation.</param>
        /// <param name="dataLog">The instrument's current datalog.</param>
        public MachineNoiseToModerateRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex) | RecommendationCategory.Memory | RecommendationCategory.WornInstruments;  // Worn Instruments
            _dataLogMemory = DataLog.GetDataLogMemory(MemoryType);
            _machineNoiseAdj = AudiologyInstrument.Memories[MemoryIndex].Adjustments["MachineNoiseGainReduction"]; 
        }

        public override void ReevaluateRecommendation()
        {
            // Leaving early keeps the Enabled and Position reads below from dereferencing a
            // missing adjustment.
            if (_machineNoiseAdj == null)
            {
                ConditionMet = false;
                return;
            }

            // Only a memory at position 1 qualifies, so once ApplyRecommendation sets 2 the next
            // reevaluation yields false; a memory with under one hour logged also fails, since its
            // percentage reads 0.
            ConditionMet =
                DataLog.GetMemoryPercentageValue(MemoryType) > 0 &&
                CollectedGainReductionDataIsValid() &&
                _machineNoiseAdj != null &&
                _machineNoiseAdj.Enabled &&
                AudiologyInstrument.Memories[MemoryIndex].Enabled &&
                AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.Unavailable &&
                AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.Telecoil &&
                AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.TelecoilFlipbeam &&
                AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.FrequencyTransposition &&
                _machineNoiseAdj.Position == 1 && // Moderate
                GainReductionConditionMet();
            
        }

        public override void ApplyRecommendation()
        {
            if (_machineNoiseAdj != null)
            {
                // The position is set without consulting the taper length, unlike the Max
                // recommendation, which uses Count - 1.
                _machineNoiseAdj.Position = 2;  // Max
            }
        }
    }
}
