/*
 * Maps a switching-threshold position onto the directional speech-detection level in runtime
 * working memory. The current value is read from element 0 alone. Writing a position stores its
 * taper value in element 0 and that value minus 6 in element 1.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.Instrument.Impala.Adjustments
{
    public class ImpalaDynDirSwitchingThresholds : HIADynDirSwitchingThresholds
    {
        protected override double GetMainParameterValue()
        {
            return ParentHIAInstrument.GetParamValue(MemoryTypeID.EG_RUNTIME_WORKING, ParamIdentifier.MMI_DIRECTIONAL_SPEECH_DETECT_LVL, 0);
        }

        protected override void SetMainParameterValues(int newPosition)
        {
            ParentHIAInstrument.SetParamValue(
                    MemoryTypeID.EG_RUNTIME_WORKING,
                    ParamIdentifier.MMI_DIRECTIONAL_SPEECH_DETECT_LVL,
                    0,
                    Taper[newPosition],
                    false
                );
            
            ParentHIAInstrument.SetParamValue(
                    MemoryTypeID.EG_RUNTIME_WORKING,
                    ParamIdentifier.MMI_DIRECTIONAL_SPEECH_DETECT_LVL,
                    1,
                    Taper[newPosition] - 6d,
                    false
                );
        }
    }
}
