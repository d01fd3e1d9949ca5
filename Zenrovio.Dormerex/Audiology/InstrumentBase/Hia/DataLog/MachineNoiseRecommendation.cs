using System;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Represents a recommendation for a Machine Noise gain reduction condition.
    /// </summary>
    public abstract class MachineNoiseRecommendation : EnvironmentDetectionMemoryRecommendation
    {
        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="audiologyInstrument">The instrument the recommendation belongs to.</param>
        /// <param name="memoryIndex">The memory index that will be affected by the recommendation.</param>
        /// <param name="dataLog">The instrument's current datalog.</param>
        public MachineNoiseRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex )
        {
            // The MachineNoise category is added only when the instrument definition supports that
            // feature.
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex) | RecommendationCategory.Memory | RecommendationCategory.WornInstruments;  // Worn Instruments

            if (audiologyInstrument != null && audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MachineNoise))
            {
                _Category |= RecommendationCategory.MachineNoise;
            }

            _adjustment = AudiologyInstrument.GetMemory(this.MemoryIndex).Adjustments["MachineNoiseGainReduction"];

            // Without the adjustment, the standard undo text for machine noise gain reduction is
            // used.
            _undoText = _adjustment != null ? _adjustment.UndoText : AudiologyTranslator.GetString(AudiologyStringKeys.UndoMachineNoiseGainReduction);
        }

        protected override bool EnvPercentageConditionMet()
        {
            // Met once any machine noise time has been logged for this memory.
            return _dataLogMemory.EnvironmentPercentage[EnvironmentType.MachineNoise] > 0;
        }
    }
}
