/*
 * Decides, for one instrument memory, whether the machine-noise gain-reduction adjustment should
 * be raised to its last taper position, and applies that change. The constructor caches the
 * memory's datalog entry and the adjustment found under the key "MachineNoiseGainReduction".
 * ReevaluateRecommendation combines datalog usage, adjustment state, memory state and three checks
 * supplied by subclasses into ConditionMet. ApplyRecommendation writes the new position.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Represents a recommendation for a Machine Noise Max gain reduction condition.
    /// </summary>
    public abstract class MachineNoiseToMaxRecommendation : MemoryRecommendationBase
    {
        /// <summary>
        /// Shared with subclasses; ReevaluateRecommendation and ApplyRecommendation both check it
        /// for null before using it.
        /// </summary>
        protected IAdjustment _machineNoiseAdj;
        protected IDataLogMemoryV1 _dataLogMemory;

        /// <summary>
        /// Subclass hooks that run only after every earlier term in the ConditionMet chain is true,
        /// because &amp;&amp; short-circuits.
        /// </summary>
        protected abstract bool GainReductionConditionMet();
        protected abstract bool CollectedGainReductionDataIsValid();
        protected abstract bool AdjustmentPositionConditionMet();
       

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="audiologyInstrument">The instrument the recommendation belongs to.</param>
        /// <param name="memoryIndex">The memory index that will be affected by the recommendation.</param>
        /// <param name="dataLog">The instrument's current datalog.</param>
        public MachineNoiseToMaxRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex) | RecommendationCategory.Memory | RecommendationCategory.WornInstruments;  // Worn Instruments
            // Cached for subclasses; this class does not read it.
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

            
            // GetMemoryPercentageValue reports 0 when under one hour is logged and rounds to whole
            // percent, so a memory used 0.4% of the time (0.004 → 0) never qualifies; unavailable,
            // telecoil and transposition memories are also excluded.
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
                AdjustmentPositionConditionMet() &&
                GainReductionConditionMet();

        }

        public override void ApplyRecommendation()
        {
            // The Count guard keeps the position from becoming -1; a taper of 3 steps gives
            // position 2.
            if (_machineNoiseAdj != null && _machineNoiseAdj.Taper.Count > 0)
            {

                _machineNoiseAdj.Position = _machineNoiseAdj.Taper.Count - 1;
            }
        }


    }
}
