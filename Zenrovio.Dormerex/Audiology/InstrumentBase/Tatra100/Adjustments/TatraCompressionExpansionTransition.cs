namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// This adjustment sets the compression expansion transition time constants for Tatra.
    /// </summary>
    public class TatraCompressionExpansionTransition : HIACompressionExpansionTransition
    {
        /// <summary>
        /// Instaniates an instance of <see cref="TatraCompressionExpansionTransition"/>
        /// </summary>
        public TatraCompressionExpansionTransition()
            : base()
        {
            // Tatra Specific
            m_memoryType = MemoryTypeID.FP_BANK_GENERAL_PERSISTENT_LOAD_SHADOW;
        }

        /// <summary>
        /// Called when the parent memory is set.
        /// </summary>
        protected override void OnParentSet()
        {
            // Tatra Specific
            m_AttackTaper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper("TransToExpansionTC");
            // Two tapers are needed because each transition direction has its own time-constant
            // table; both are looked up only after the parent instrument exists.
            m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper("TransToCompressionTC");
        }
    }
}
