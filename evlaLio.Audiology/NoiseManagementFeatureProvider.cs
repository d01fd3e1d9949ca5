using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using System.Linq;

namespace evlaLio.Audiology
{
    /// <summary>
    ///     Provides access to the noise management adjustments of the instrument's memories.
    /// </summary>
    public class NoiseManagementFeatureProvider : INoiseManagementFeatureProvider
    {
        /// <summary>
        /// Each call looks up the memory and adjustment again; nothing is cached between calls.
        /// </summary>
        private IAudiologyInstrument _instrument;

        public NoiseManagementFeatureProvider(IAudiologyInstrument audInst)
        {
            _instrument = audInst;
        }

        /// <summary>
        ///     Sets the noise management adjustment at the selected type to the given position for the memory at the memory index.
        /// </summary>
        /// <param name="type">Type of noise management.</param>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <param name="position">Position to change to.</param>
        public void SetNoiseManagementAdjustment(NoiseManagementType type, int memoryIndex, int position)
        {
            var hia = (HIAInstrument)_instrument;
            IMemoryAdjustment noiseManagement = null;
            // An unknown memory index makes this call do nothing.
            IMemory selectedMemory = hia.GetAllMemories().FirstOrDefault(m => m.MemoryIndex == memoryIndex);
            if (selectedMemory != null)
            {
                switch (type)
                {
                    // Each noise management type is stored under its own adjustment name. The same
                    // mapping appears in the getters below and must stay in step.
                    case NoiseManagementType.SpeechAndNoise:
                        noiseManagement = selectedMemory.Adjustments["SingleMicNoiseReduction"];
                        break;
                    case NoiseManagementType.WindNoise:
                        noiseManagement = selectedMemory.Adjustments["WindNoiseGainReduction"];
                        break;
                    case NoiseManagementType.MachineNoise:
                        noiseManagement = selectedMemory.Adjustments["MachineNoiseGainReduction"];
                        break;
                    case NoiseManagementType.Directionality:
                        noiseManagement = selectedMemory.Adjustments["Directionality"];
                        break;
                }
                if (noiseManagement != null)
                {
                    noiseManagement.Position = position;
                }
            }
        }

        /// <summary>
        ///     Gets the noise management position of the given noise management type for the selected memory index.
        /// </summary>
        /// <param name="type">Type of noise management.</param>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <returns>Selected memory position for noise management.</returns>
        public int GetNoiseManagementAdjustment(NoiseManagementType type, int memoryIndex)
        {
            var hia = (HIAInstrument)_instrument;
            IMemoryAdjustment noiseManagement = null;
            IMemory selectedMemory = hia.GetAllMemories().FirstOrDefault(m => m.MemoryIndex == memoryIndex);
            if (selectedMemory != null)
            {
                switch (type)
                {
                    case NoiseManagementType.SpeechAndNoise:
                        noiseManagement = selectedMemory.Adjustments["SingleMicNoiseReduction"];
                        break;
                    case NoiseManagementType.WindNoise:
                        noiseManagement = selectedMemory.Adjustments["WindNoiseGainReduction"];
                        break;
                    case NoiseManagementType.MachineNoise:
                        noiseManagement = selectedMemory.Adjustments["MachineNoiseGainReduction"];
                        break;
                    case NoiseManagementType.Directionality:
                        noiseManagement = selectedMemory.Adjustments["Directionality"];
                        break;
                }
                // 0 is returned both for a missing memory and for a missing adjustment, so callers
                // cannot tell these apart from a real position 0.
                if (noiseManagement == null)
                {
                    return 0;
                }
                return noiseManagement.Position;
            }

            return 0;
        }

        /// <summary>
        ///     Gets the maximum position that the noise management adjustment is able to set to.
        /// </summary>
        /// <param name="type">Type of noise management.</param>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <returns>Maximum position value of the noise management.</returns>
        public int GetNoiseManagementAdjustmentMaxPosition(NoiseManagementType type, int memoryIndex)
        {
            var hia = (HIAInstrument)_instrument;
            IMemoryAdjustment noiseManagement = null;
            IMemory selectedMemory = hia.GetAllMemories().FirstOrDefault(m => m.MemoryIndex == memoryIndex);
            if (selectedMemory != null)
            {
                switch (type)
                {
                    case NoiseManagementType.SpeechAndNoise:
                        noiseManagement = selectedMemory.Adjustments["SingleMicNoiseReduction"];
                        break;
                    case NoiseManagementType.WindNoise:
                        noiseManagement = selectedMemory.Adjustments["WindNoiseGainReduction"];
                        break;
                    case NoiseManagementType.MachineNoise:
                        noiseManagement = selectedMemory.Adjustments["MachineNoiseGainReduction"];
                        break;
                    case NoiseManagementType.Directionality:
                        noiseManagement = selectedMemory.Adjustments["Directionality"];
                        break;
                }
                if (noiseManagement == null)
                {
                    // An unsupported type or memory reports a maximum of 0.
                    return 0;
                }
                return noiseManagement.MaxPosition;
            }
            return 0;
        }
    }
}
