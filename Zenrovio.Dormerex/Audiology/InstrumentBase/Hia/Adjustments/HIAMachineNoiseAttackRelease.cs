/*
 * Defines the machine noise attack/release adjustment, bound to one attack and one release
 * firmware parameter in the CP-modified memory. When the parent is set, it loads the attack taper
 * into its own field and the release taper as the main taper. For the MIC_CUSTOM product family
 * group, it also replaces the constructor's undo text with a custom one.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    public class HIAMachineNoiseAttackRelease : HIAAttackReleaseBase {
        public HIAMachineNoiseAttackRelease() {
            m_name = "MachineNoiseAttackRelease";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_TOOLTIP_MACHINE_NOISE_ATTACK_RELEASE);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_UNDO_ATTACK_RELEASE_CONSTANT_NOISE);
            // Sets how the undo text is labelled, using the adjustment name and side.
            m_undoTextType = UndoTextType.AdjustmentNameSideLabel;
            m_attackParameters = new[] {ParamIdentifier.Hia_CardiacMonitorAttackTime};
            m_releaseParameters = new[] {ParamIdentifier.Hia_CardiacMonitorReleaseTime};
            m_memoryType = MemoryTypeID.MemTypeCPModified;
        }

        protected override void OnParentSet() {
            m_AttackTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("MachineNoiseAttack");
            // The release taper goes in the main taper field, while the attack taper is kept
            // separately.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("MachineNoiseRelease");
            // The replacement happens only for this group. Every other group keeps the text set in
            // the constructor.
            if (((HIAInstrument) m_parentInstrument).Definition.AudiologyInstrumentConfig.ProductFamilyGroup ==
                ProductFamilyGroup.MIC_CUSTOM)
            {
                m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_UNDO_MACHINE_NOISE_ATTACK_RELEASE_STETHOSCOPE_CUSTOM);

            }
        }
    }
}
