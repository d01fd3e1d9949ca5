using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Handles the parameter setting for wind noise attack/release adjustments.
    /// </summary>
    public class HIAWindNoiseAttackReleaseAdjustment : HIAAttackReleaseBase
    {
        /// <summary>
        /// Constructor for the HIAWindNoiseAttackRelease object.
        /// </summary>
        public HIAWindNoiseAttackReleaseAdjustment() : base()
        {
            this.m_name = "WindNoiseAttackRelease";
            this.m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIAWindNoiseAttackReleaseAdjustment_ToolTipStringKey);
            this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIAWindNoiseAttackReleaseAdjustment_UndoStringKey);
            this.m_undoTextType = UndoTextType.AttackRelease;

            m_attackParameters = new ParamIdentifier[2];
            // The attack and release parameters are set as pairs, by raw id. Index 0 of the
            // release array is the one read on sync.
            m_attackParameters[0] = (ParamIdentifier)677;
            m_attackParameters[1] = (ParamIdentifier)675;

            m_releaseParameters = new ParamIdentifier[2];
            m_releaseParameters[0] = (ParamIdentifier)678;
            m_releaseParameters[1] = (ParamIdentifier)676;

            // This adjustment is used for HiRes and Impact, where the attack and release are in the memory block.
            m_memoryType = MemoryTypeID.PrimaryParameters1;
        }

        /// <summary>
        /// Method called when the parent of this adjustment is set.
        /// </summary>
        protected override void OnParentSet()
        {
            // Get attack/release tapers from parent.
            this.m_AttackTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("WindNoiseAttack");
            // The release taper is the main taper. Position and sync go by release values, while
            // the attack values come from the parallel attack taper.
            this.m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("WindNoiseRelease");

        }
    }
}
