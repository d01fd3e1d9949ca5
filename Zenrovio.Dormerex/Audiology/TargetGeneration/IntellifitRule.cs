/*
 * Rule object for the Intellifit formula: construction tags the formula, target calculation is
 * handed entirely to the shared generator, and Clone returns a fresh instance.
 */
namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class IntellifitRule : FittingRule
    {
        public IntellifitRule()
        {
            FittingFormula = FittingFormula.Intellifit;
        }

        internal override void CalculateFormula()
        {
            _fittingRuleGenerator.GenerateTarget(this);
        }

        internal override FittingRule Clone()
        {
            return new IntellifitRule();
        }
    }
}
