using System;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Pairs a display name with its formula. If the constructor is not used, the formula defaults
    /// to NALNL1_Zenrovio and the name to empty.
    /// </summary>
    public class FittingRuleItem
    {
        #region Member variables
        private FittingFormula m_fittingRuleID = FittingFormula.NALNL1_Zenrovio;
        private string m_ruleName = String.Empty;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingRuleItem"/> class.
        /// </summary>
        /// <param name="ruleName">The rule name.</param>
        /// <param name="fittingRule">FittingRule.Rule.</param>
        internal FittingRuleItem(string ruleName, FittingFormula fittingRule)
        {
            m_ruleName = ruleName;
            m_fittingRuleID = fittingRule;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Fitting rule name.
        /// </summary>
        /// <value>The rule name.</value>
        public string FittingRuleName
        {
            get { return m_ruleName; }
            set { m_ruleName = value; }
        }

        /// <summary>
        /// Gets or sets the fitting rule id.
        /// </summary>
        /// <value>The fitting rule id.</value>
        public FittingFormula FittingRuleID
        {
            get { return m_fittingRuleID; }
            set { m_fittingRuleID = value; }
        }
        #endregion

    }
}
