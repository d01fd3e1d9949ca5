using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    ///     Tweaks the settings for a memory. This is a counseling tip
    /// </summary>
    public abstract class EnvironmentDetectionMemoryRecommendation : MemoryRecommendationBase
    {
        /// <summary>
        /// Data log memory info
        /// </summary>
        protected IDataLogMemoryV1 _dataLogMemory;

        /// <summary>
        /// Adjustment associated withthis instance
        /// </summary>
        protected IAdjustment _adjustment;

        /// <summary>
        /// the new position for the apply
        /// </summary>
        protected int _newPositionForTheApply;

        /// <summary>
        /// checks to see if the correct position is correct
        /// </summary>
        /// <returns>whether or not conditions is met</returns>
        protected abstract bool AdjPositionConditionMet();

        /// <summary>
        ///     Constructor.
        /// </summary>
        public EnvironmentDetectionMemoryRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex) : base(audiologyInstrument, dataLog, memoryIndex)
        {
            // Read once at construction; may be null, which BasicConditionsMet treats as not met.
            _dataLogMemory = DataLog.GetDataLogMemory(MemoryType);
        }

        /// <summary>
        ///     Conditions to evaluate whether this recommendation should appear or not
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        public override void ReevaluateRecommendation()
        {
            // Short-circuits left to right, so the subclass hooks run only after the basic checks
            // pass.
            bool conditionMet = BasicConditionsMet() && EnvPercentageConditionMet() && MemEnvironmentConditionMet() && AdjPositionConditionMet() && GainReductionConditionMet();
            ConditionMet = conditionMet;
        }

        /// <summary>
        ///     The part of the adjustment which reevaluates the recommendation
        /// </summary>
        public override void ApplyRecommendation()
        {
            // Does nothing when no adjustment was assigned.
            if (_adjustment != null)
            {
                _adjustment.Position = _newPositionForTheApply;
            }
        }

        private bool BasicConditionsMet()
        {
            // Requires the target position to be inside the adjustment's taper, e.g. a taper of 3
            // entries allows positions 0 to 2.
            return DataLog.GetMemoryPercentageValue(MemoryType) > 0 && _dataLogMemory != null && _adjustment != null && _adjustment.Enabled && _adjustment.Taper.Count > _newPositionForTheApply && AudiologyInstrument.GetMemory(MemoryIndex).Enabled;
        }

        /// <summary>
        /// Checks environment conditions
        /// </summary>
        /// <returns>whether or not conditions are met</returns>
        protected virtual bool EnvPercentageConditionMet()
        {
            // Default hook that always passes; subclasses narrow it.
            return true;
        }

        /// <summary>
        /// Checksthe memory's environment condition
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        protected virtual bool MemEnvironmentConditionMet()
        {
            // Accidental and coil environments never get this tip.
            return AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment != MemoryEnvironment.Eccidental &&
                   !CommonAdjustmentFunctions.IsCoilMemoryEnvironment(AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment)&& 
                   AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment != MemoryEnvironment.Coil_Mimic;
        }

        /// <summary>
        /// checks to make sure there isn't already gain rduction applied
        /// </summary>
        /// <returns>whether or not conditions are met</returns>
        protected virtual bool GainReductionConditionMet()
        {
            // Default hook that always passes.
            return true;
        }

        /// <summary>
        /// Checks to see if average volume control was increased for a specified environment in the sound class
        /// </summary>
        /// <param name="envType">environment type being tested</param>
        /// <returns>whether or not conditions are met</returns>
        protected bool WasAverageVcIncreasedInThisSoundClass(EnvironmentType envType)
        {
            bool conditionMet = false;
            // Only version 2 data logs carry per-sound-class VC averages; older logs yield false.
            if (_dataLogMemory is IDataLogMemoryV2 dataLogV2 &&
                AudiologyInstrument != null)
            {
                IAdjustment gainAdjustment = AudiologyInstrument.VolumeControlManager.GainAdjustment;
                if (gainAdjustment != null)
                {
                    var gainPosition = gainAdjustment.Position;
                    // Adds the dynamic volume offset when that adjustment exists, else 0.
                    var DynamicVolume = (double?)((IPositionAdjustment)AudiologyInstrument.Adjustments["DynamicVolumeControl"])?.Position ?? 0;
                    // True when the logged average VC for the class is above the current gain plus
                    // dynamic offset, e.g. average 5 vs gain 2 plus offset 2.
                    conditionMet = AudiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Environment_Classifier_Based_Volume_Control) &&
                                   IsVolumeControlEnabled && _dataLogMemory.IsVolumeControlPositionValid &&
                                   dataLogV2.AverageVCPositionPerSoundClass[envType] > gainPosition + DynamicVolume;
                }
            }
            return conditionMet;
        }
    }
}
