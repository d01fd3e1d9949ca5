/*
 * Drives the other-speech attack and release parameters in WHYREADONLYDATA2 from one slider. The
 * constructor fixes the names, texts and parameter ids, and OnParentSet must run before the tapers
 * are used. Tooltip and undo text switch to binaural-coordination strings when the parent's
 * definition supports that feature. A position change arriving through either override is copied
 * to NoiseOnlyAttackRelease when that adjustment exists, and only then passed to the base class.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Other-speech attack/release. The attack and release tapers are indexed together by one
    /// slider position.
    /// </summary>
    public class HIAOtherSpeechAttackReleaseAdjustment : HIAAttackReleaseBase
    {
        public HIAOtherSpeechAttackReleaseAdjustment()
        {
            m_name = "OtherSpeechAttackRelease";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTOTHERSPEECHATTACKRELEASE);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.TTOTHERSPEECHATTACKRELEASE);
            m_undoTextType = UndoTextType.UNDOCHANGE;
            m_attackParameters = new ParamIdentifier[] { ParamIdentifier.MAXWHYREADONLY1 };
            m_releaseParameters = new ParamIdentifier[] { ParamIdentifier.MAXWHYREADONLY2 };
            m_memoryType = MemoryTypeID.WHYREADONLYDATA2;
        }

        /// <summary>
        /// With binaural coordination support a different tooltip is returned and the constructor
        /// text is ignored.
        /// </summary>
        public override string ToolTipTextBase
        {
            get
            {                
                // This is checked on each read, so the text follows the parent's definition. The
                // getter needs the parent to be an HIAInstrument, because the result of the
                // as-cast is dereferenced.
                if((ParentInstrument as HIAInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.AUDAPTEASEBINAURALCOORDINATION))
                {
                    return AudiologyTranslator.GetString(AudiologyStringKeys.TTNEEDSBINAURALCOORDINATIONWHENSPEECHIN);
                }
                return base.ToolTipTextBase;        
            }
        }
        public override string UndoText
        {
            get
            {
                // Uses the same feature test as the tooltip, so the undo label and the tooltip
                // switch together.
                if((ParentInstrument as HIAInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.AUDAPTEASEBINAURALCOORDINATION))
                {
                    return AudiologyTranslator.GetString(AudiologyStringKeys.ATCHNGNEEDSBINAURALCOORDINATIONWHENSPEECHIN);
                }
                return base.UndoText;
            }
        }


        protected override void OnParentSet()
        {
            // Attack values are looked up under OtherSpeechAttack and release values, in the main
            // taper, under OtherSpeechRelease. NoiseOnlyAttackRelease loads the same two, so
            // positions mean the same on both sliders.
            m_AttackTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("OtherSpeechAttack");
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("OtherSpeechRelease");
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The partner adjustment is optional. NoiseOnly sets this adjustment's Position back,
            // and that loop is assumed to stop when the position is unchanged.
            if (ParentInstrument.Adjustments.ContainsKey("NoiseOnlyAttackRelease"))
                m_parentInstrument.Adjustments["NoiseOnlyAttackRelease"].Position = e.NewPosition;
            base.OnSetPositionExternally(e);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The internal path mirrors the external one, so programmatic moves also keep the
            // partner in step. Instruments without the noise-only adjustment skip the copy.
            if (ParentInstrument.Adjustments.ContainsKey("NoiseOnlyAttackRelease"))
                m_parentInstrument.Adjustments["NoiseOnlyAttackRelease"].Position = e.NewPosition;
            base.OnSetPositionInternally(e);
        }
    }
}
