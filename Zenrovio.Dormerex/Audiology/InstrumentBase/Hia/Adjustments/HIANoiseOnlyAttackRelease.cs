/*
 * Binds the noise-only attack/release slider to the other-speech one. The constructor sets the
 * names and undo text, and uses the same attack and release parameter ids in WHYREADONLYDATA2.
 * OnParentSet loads the tapers once a parent instrument exists. Each position override copies the
 * new position to the partner before the base handling runs.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Shares the other-speech attack/release tapers and parameters, and mirrors every move to
    /// OtherSpeechAttackRelease.
    /// </summary>
    public class HIANoiseOnlyAttackRelease : HIAAttackReleaseBase
    {
        public HIANoiseOnlyAttackRelease()
        {
            m_name = "NoiseOnlyAttackRelease";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTNOISEONLYATTACKRELEASE);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.ATCHNGNOISEONLYATTACKRELEASE);
            m_undoTextType = UndoTextType.UNDOCHANGE;
            m_attackParameters = new ParamIdentifier[] { ParamIdentifier.MAXWHYREADONLY1 };
            m_releaseParameters = new ParamIdentifier[] { ParamIdentifier.MAXWHYREADONLY2 };
            m_memoryType = MemoryTypeID.WHYREADONLYDATA2;
        }

        protected override void OnParentSet()
        {
            // The tapers come from the OtherSpeech lookup names, not m_name, so a given position
            // maps to the same attack and release values on both sliders.
            m_AttackTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("OtherSpeechAttack");
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("OtherSpeechRelease");
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The partner is indexed by key with no presence check, so it must be registered on
            // the parent instrument.
            m_parentInstrument.Adjustments["OtherSpeechAttackRelease"].Position = e.NewPosition;
            base.OnSetPositionExternally(e);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            m_parentInstrument.Adjustments["OtherSpeechAttackRelease"].Position = e.NewPosition;
            base.OnSetPositionInternally(e);            
        }
    }
}
