using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Non-linear competitor rule; target generation is fully delegated to the shared generator.
    /// </summary>
    internal class PhonakNonLinearRule : NonLinearCompetitorFittingRule
    {
        public PhonakNonLinearRule()
        {
            FittingFormula = FittingFormula.Phonak;
        }

        /// <summary>
        /// Make another copy of the fitting rule
        /// </summary>
        /// <returns></returns>
        internal override FittingRule Clone()
        {
            return new PhonakNonLinearRule();
        }

        /// <summary>
        /// Performs the calculations specific to the fitting rule.
        /// </summary>
        internal override void CalculateFormula()
        {
            _fittingRuleGenerator.GenerateTarget(this);
        }
    }
}
