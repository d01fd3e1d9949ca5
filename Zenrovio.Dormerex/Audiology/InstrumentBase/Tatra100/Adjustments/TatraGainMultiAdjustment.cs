using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Tatra specific version of MultiAdjustmentBase
    /// </summary>
    public class TatraGainMultiAdjustment : MultiAdjustmentBase
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentMemory">Owning memory</param>
        /// <param name="adjustmentName">IAdjustment name</param>
        /// <param name="undoText">Text used for an undo when this is the last change made</param>
        /// <param name="toolTip">Tool tip text for this adjustment</param>
        public TatraGainMultiAdjustment(IMemory parentMemory, string adjustmentName, string undoText, string toolTip)
            : base(parentMemory)
        {
            // The base constructor takes only the memory, so name, undo text and tooltip are set
            // here.
            m_name = adjustmentName;
            m_undoText = undoText;
            m_baseToolTipText = toolTip;
        }
        #endregion
    }
}
