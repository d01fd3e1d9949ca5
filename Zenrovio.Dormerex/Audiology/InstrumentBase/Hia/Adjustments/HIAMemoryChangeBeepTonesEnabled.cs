/*
 * Configures the memory-change beep enabled adjustment: its firmware parameter, the names of its
 * linked frequency and level adjustments, and its tooltip.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public sealed class HIAMemoryChangeBeepTonesEnabled : HIABeepTonesEnabledAdjustmentBase
    {
        public HIAMemoryChangeBeepTonesEnabled()
        {
            m_name = "MemoryChangeBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.MEMORYCHANGEBEEPTONESENABLED;
            m_frequencyAdjustmentName = "MemoryChangeBeepTonesFrequency";
            m_levelAdjustmentName = "MemoryChangeBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTMEMCHGINDICATORENABLE);
        }

        protected override void OnParentSet()
        {
            var myHIAInstrument = (HIAInstrument)m_parentInstrument;
            m_taper = myHIAInstrument.TaperLookup.GetAdjustmentTaper(m_name);
            // A definition at index 1 means the parameter exists per channel, so channels 0
            // through 3 are handled. Otherwise MaxChannelIndexToUse is left unchanged.
            if (myHIAInstrument.GetParamDefinition(Engineering.Firmware.Memory.MemoryTypeID.CURRENTMEMORY,
                                       ParamIdentifier.MEMORYCHANGEBEEPTONESENABLED, 1) != null)
                MaxChannelIndexToUse = 3;
        }
    }
}
