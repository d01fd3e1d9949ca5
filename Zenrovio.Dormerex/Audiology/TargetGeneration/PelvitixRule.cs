/*
 * Selects the Pelvitix formula on construction and routes calculation to the matching
 * GenerateTarget overload.
 */
namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class PelvitixRule : FittingRule
    {
        public PelvitixRule()
        {
            FittingFormula = FittingFormula.Pelvitix;
        }

        internal override void CalculateFormula()
        {
            _fittingRuleGenerator.GenerateTarget(this);
        }

        internal override FittingRule Clone()
        {
            // Returns a new rule built by the default constructor.
            return new PelvitixRule();
        }
    }
}
