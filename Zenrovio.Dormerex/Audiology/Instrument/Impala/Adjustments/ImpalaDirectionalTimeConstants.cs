/*
 * Maps a transition-step position onto the adaptive time-constant parameter in runtime working
 * memory: the current value is read from element 0, and a new position writes the same taper value
 * to both elements 0 and 1.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.Instrument.Impala.Adjustments
{
    public class ImpalaDirectionalTimeConstants : HIADynDirTransitionStep
    {
        /// <summary>
        /// Only element 0 is read, so it stands for both elements that SetMainParameterValues keeps
        /// equal.
        /// </summary>
        protected override double GetMainParameterValue()
        {
            return ParentHIAInstrument.GetParamValue(MemoryTypeID.EG_RUNTIME_WORKING, ParamIdentifier.MMI_ADAPT_TC_DOWN, 0);
        }
        protected override void SetMainParameterValues(int newPosition)
        {
            ParentHIAInstrument.SetParamValue(
                MemoryTypeID.EG_RUNTIME_WORKING, 
                ParamIdentifier.MMI_ADAPT_TC_DOWN, 
                0, Taper[newPosition],false);
            ParentHIAInstrument.SetParamValue(
                MemoryTypeID.EG_RUNTIME_WORKING,
                ParamIdentifier.MMI_ADAPT_TC_DOWN, 
                1, Taper[newPosition],false);
        }
    }
}
