/*
 * Defines an ear-to-ear switch whose only code is a constructor that sets its name, tooltip, undo
 * text and parameter. Syncing, the pairing check and writing values to each memory all come from
 * OpalE2EInstrumentBaseAdjustment.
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
    /// <summary>
    /// Per-memory ear-to-ear switch. Turning it on sets the parameter in non-telephone memories;
    /// Telephone1 memories are kept at the off value.
    /// </summary>
    public class OpalE2EWindNoiseManagementEnabledAdjustment : OpalE2EInstrumentBaseAdjustment
    {
        public OpalE2EWindNoiseManagementEnabledAdjustment()
        {
            // The base's OnParentSet uses this name as the key to look up the switch's taper.
            m_name = "E2EWindNoiseManagementEnabled";
            m_undoTextType = UndoTextType.Success;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.E2EWindNoiseManagementEnabled);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustingThe) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.E2EWindNoise);
            // With MemorySpecific, a sync reads the first memory outside Telephone1, and a change
            // writes to every memory instead of the single FactoryThenUserMemory value.
            ParameterType = ParameterType.MemorySpecific;
            ParamIdentifier = Params.ParamIdentifier.E2EWindNoiseManagementEnabled;
        }
    }
}
