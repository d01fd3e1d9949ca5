using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    ///     Tweaks the settings for a memory. This is a counseling tip
    /// </summary>
    public abstract class IncreaseBandGainRecommendation : MemoryRecommendationBase
    {
        /// <summary>
        /// adjustment associated with volume control
        /// </summary>
        protected IAdjustment _volumeControlAdjustment;

        /// <summary>
        /// Memory data in the datalog
        /// </summary>
        protected IDataLogMemoryV1 _dataLogMemory;

        /// <summary>
        /// Checks to see if volume control is applicable
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        protected abstract bool VolumeControlConditionMet();

        /// <summary>
        /// checks to see if gain can be incremeneted
        /// </summary>
        /// <returns>whether or not the conditions are met</returns>
        protected abstract bool CanIncrementGain();


        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="audiologyInstrument">audiologyInstrument associated with this instance</param>
        /// <param name="dataLog">associated data log</param>
        /// <param name="memoryIndex">memoryIndex associated with this instance</param>
        public IncreaseBandGainRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            // Category is tied to this memory's index plus environment and optimization groups.
            _Category = 
                RecommendationBase.RecommendationCategoryForMemoryIndex(memoryIndex) | 
                RecommendationCategory.EnvironmentAdjustments | 
                RecommendationCategory.SettingsOptimization;
            _dataLogMemory = DataLog.GetDataLogMemory(MemoryType);
            // Read once here; later changes to the volume control gain adjustment are not seen.
            _volumeControlAdjustment = AudiologyInstrument.VolumeControlManager.GainAdjustment;
        }

        /// <summary>
        ///     Conditions to evaluate whether this recommendation should appear or not
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        public override void ReevaluateRecommendation()
        {
            // Hidden once an increase has already been applied for this memory, and for memories
            // with no logged use.
            ConditionMet = DataLog.GetMemoryPercentageValue(MemoryType) > 0 &&
                           AudiologyInstrument.GetMemory(MemoryIndex).Enabled &&
                           VolumeControlConditionMet() && CanIncrementGain() &&
                           !_dataLogMemory.IncreaseGainRecommendationHasBeenApplied;
        }
    }
}
