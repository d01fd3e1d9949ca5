/*
 * Sets up the ear-to-ear machine noise flag as a memory-specific adjustment, so the base class
 * writes its taper value into each memory and holds Telephone1 memories at position 0's value.
 */
using System;
using System.Text;
using Zenrovio.Dormerex.Audiology;
using FirmwareEnums = Zenrovio.Dormerex.Engineering.FirmwareEnums;
using Adjustments = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Params = Zenrovio.Dormerex.Engineering.Firmware;
using Memory = Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    public class OpalE2EMachineNoiseEnabledAdjustment : OpalE2EInstrumentBaseAdjustment
    {
        public OpalE2EMachineNoiseEnabledAdjustment()
        {
            m_name = "E2EMachineNoiseEnabled";
            m_undoTextType = UndoTextType.Success;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.E2EMachineNoiseEnabled);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustingThe) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.E2EMachineNoise);
            // MemorySpecific makes a sync read the first non-telephone memory. A change to
            // position 1 writes m_taper[1] to the other memories and m_taper[0] to telephone ones.
            ParameterType = ParameterType.MemorySpecific;
            ParamIdentifier = Params.ParamIdentifier.E2EMachineNoiseEnabled;
        }
    }
}
