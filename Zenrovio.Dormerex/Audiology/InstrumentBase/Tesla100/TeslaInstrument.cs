namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tesla100
{
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using Zenrovio.Dormerex.Engineering.Instrument;

    /// <summary>
    /// Tesla instrument: a Tatra instrument on the Tesla platform. The Tesla firmware holds each
    /// fitting memory's first compression knee (gain at the kneepoint, its compression ratio and
    /// the threshold) in the memory's preset block, where the app keeps and compares its memories.
    /// </summary>
    public class TeslaInstrument : TatraInstrument
    {
        protected internal TeslaInstrument(AudiologyInstrumentDefinition definition) : base(definition)
        {
        }

        public override MemoryTypeID GetMemoryType(MemoryTypeID memoryTypeID, ParamIdentifier paramID)
        {
            if (paramID == ParamIdentifier.HardwareGainAtKneepoint || paramID == ParamIdentifier.HardwareGainCompressionRatio)
            {
                return PresetMemory(memoryTypeID);
            }
            return base.GetMemoryType(memoryTypeID, paramID);
        }

        public override MemoryTypeID GetMemoryType(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID)
        {
            if (acousticParamID == ParamIdentifierAcoustic.CompressionThreshold60)
            {
                return PresetMemory(memoryTypeID);
            }
            return base.GetMemoryType(memoryTypeID, acousticParamID);
        }

        private MemoryTypeID PresetMemory(MemoryTypeID memoryTypeID)
        {
            switch (memoryTypeID)
            {
                case MemoryTypeID.MemoryIHSDAC:
                    return MemoryTypeID.Preset1_Default;
                case MemoryTypeID.MemoryIIHSDAC:
                    return MemoryTypeID.Preset2_Default;
                case MemoryTypeID.MemoryIIIHSDAC:
                    return MemoryTypeID.Preset3_Default;
                case MemoryTypeID.MemoryIVHSDAC:
                    return MemoryTypeID.Preset4_Default;
                case MemoryTypeID.MemorySpecialHSDAC:
                    return MemoryTypeID.PresetZZ_Default;
                default:
                    return GetMemoryType(memoryTypeID);
            }
        }
    }
}
