/*
 * Defines the compression attack/release adjustment. The constructor names it, sets its tooltip
 * and undo text, and binds one attack parameter and one release parameter in global hearing-aid
 * audible memory. Once a parent instrument is attached, OnParentSet fetches the matching attack
 * and release tapers from that instrument's taper lookup.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIACompressionAttackRelease : HIAAttackReleaseBase
    {
        public HIACompressionAttackRelease()
        {
            m_name = "CompressionAttackRelease";

            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1295843);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1295822);
            m_undoTextType = UndoTextType.UndoTextType_Attack_Time;

            m_attackParameters = new ParamIdentifier[1];
            m_attackParameters[0] = ParamIdentifier.eParamID_163;
            m_releaseParameters = new ParamIdentifier[1];
            m_releaseParameters[0] = ParamIdentifier.eParamID_164;

            m_memoryType = MemoryTypeID.eMemoryTypeIdGlobalHearingAidAudible;
        }

        protected override void OnParentSet()
        {
            // Both casts require the parent to be an HIAInstrument; any other parent type throws
            // InvalidCastException.
            m_AttackTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("CompressionAttack");
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("CompressionRelease");
        }
    }
}
