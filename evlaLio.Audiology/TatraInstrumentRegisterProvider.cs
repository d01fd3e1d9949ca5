/*
 * Implements the register provider for instruments whose platform number is below TeslaFirmware,
 * doing its work through HIAInstrument parameter reads and writes. The streaming flag is written
 * to six DSP register memories and six preset memories, but its state is read back from the
 * register memories alone. Channel count, register memory type and the register parameter map come
 * from TatraRegisterParameterConstants. Footprints are built by comparing a preset with its
 * parent.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tesla100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace evlaLio.Audiology
{
    public class TatraInstrumentRegisterProvider : IInstrumentRegisterProvider
    {
        /// <summary>
        /// Presets store the streaming flag under this identifier, while the register memories here
        /// use ParamIdentifier.StreamEarbudMode.
        /// </summary>
        private const ParamIdentifier PresetStreamEarbudMode = (ParamIdentifier)9244;

        public int MaxChannels { get { return TatraRegisterParameterConstants.MaxChannels; } }

        public MemoryTypeID RegisterMemoryType { get { return TatraRegisterParameterConstants.RegisterMemoryType; } }

        public IEnumerable<RegisterMemoryParameterMap> RegisterParameters { get { return TatraRegisterParameterConstants.ParameterList; } }

        public void EnableStreamParameters(IAudiologyInstrument audInst, double enable)
        {
            // The same value is written to all twelve memories. AutoStreamEnabledState reports On
            // only when the register copies equal exactly 1, so any other enable value reads back
            // as Off.
            HIAInstrument inst = (HIAInstrument)audInst;
            // tatra register memory setting, left over from HIA 
            inst.SetParamValue(MemoryTypeID.DSPRegister_Mono, ParamIdentifier.StreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.DSPRegister_Arch1, ParamIdentifier.StreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.DSPRegister_Arch2, ParamIdentifier.StreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.DSPRegister_Arch3, ParamIdentifier.StreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.DSPRegister_Arch4, ParamIdentifier.StreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.DSPRegister_Arch5, ParamIdentifier.StreamEarbudMode, enable);
            // tatra preset memory setting
            inst.SetParamValue(MemoryTypeID.Preset1_Default, PresetStreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.Preset2_Default, PresetStreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.Preset3_Default, PresetStreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.Preset4_Default, PresetStreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.PresetZZ_Default, PresetStreamEarbudMode, enable);
            inst.SetParamValue(MemoryTypeID.Preset5_Default, PresetStreamEarbudMode, enable);
        }

        public AutoStreamState AutoStreamEnabledState(IAudiologyInstrument audInst)
        {
            HIAInstrument inst = (HIAInstrument)audInst;
            double[] vals = new double[]
            {
                inst.GetParamValue(MemoryTypeID.DSPRegister_Mono, ParamIdentifier.StreamEarbudMode),
                inst.GetParamValue(MemoryTypeID.DSPRegister_Arch1, ParamIdentifier.StreamEarbudMode),
                inst.GetParamValue(MemoryTypeID.DSPRegister_Arch2, ParamIdentifier.StreamEarbudMode),
                inst.GetParamValue(MemoryTypeID.DSPRegister_Arch3, ParamIdentifier.StreamEarbudMode),
                inst.GetParamValue(MemoryTypeID.DSPRegister_Arch4, ParamIdentifier.StreamEarbudMode),
                inst.GetParamValue(MemoryTypeID.DSPRegister_Arch5, ParamIdentifier.StreamEarbudMode)
            };
            // Each register copy is compared with the first one, so values of {1,1,1,1,0,1} give
            // Inconsistent. When all six agree, a shared value of 1 gives On and any other shared
            // value, such as 0 or 0.5, gives Off. The preset copies are not consulted.
            double orig = vals[0];
            for (int i = 1; i < 6; ++i)
            {
                if (vals[i] != orig)
                {
                    return AutoStreamState.Inconsistent;
                }
            }
            if (orig != 1)
            {
                return AutoStreamState.Off;
            }
            return AutoStreamState.On;
        }

        public double PowerOnGainPercentage(IAudiologyInstrument audInst, int maxGattVolume)
        {
            // 9037: powerOnLevelDb
            // 551 - domain parameter
            // division is on 0..1 scale
            var powerOnLevelDbRel = (((HIAInstrument)audInst).GetParamValue(MemoryTypeID.DomainParameters, ParamIdentifier.PercentMaxOutput) - 10) * 13 / maxGattVolume;
            // Clamps the result to the range 0 to 1. With a maxGattVolume of 260, a
            // PercentMaxOutput of 30 gives (30 - 10) * 13 / 260 = 1. A value of 50 gives 2, which
            // is clamped to 1. Any value below 10 makes the result negative, which becomes 0.
            powerOnLevelDbRel = powerOnLevelDbRel > 1 ? 1 : (powerOnLevelDbRel < 0 ? 0 : powerOnLevelDbRel);
            return powerOnLevelDbRel;
        }

        public void EnableANCSNotifications(IAudiologyInstrument audInst, bool enable)
        {
            // NOP
        }

        public bool IsANCSNotificationsEnabled(IAudiologyInstrument audInst)
        {
            // NOP
            return false;
        }

        public void LoadCalculatedParametersInRegisterMemoryForAutoStream(IAudiologyInstrument audInst)
        {
            // NOP
        }

        public string GetMemoryFootprintFromParameterComparison(IAudiologyInstrument audInst, int presetMemoryIndex, int parentMemoryIndex)
        {
            // Both indexes go through FirmwareMemoryParameterProvider.GetMemoryType, so 4 means
            // PresetZZ_Default and any index outside 0 to 5 becomes NotDefined.
            return MemoryFootprint.SerializeBasedOnChangedParameters(audInst, FirmwareMemoryParameterProvider.GetMemoryType(presetMemoryIndex), FirmwareMemoryParameterProvider.GetMemoryType(parentMemoryIndex), MaxChannels);
        }
    }
}
