namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    // Class to store required data during SHA Rule
    internal class SHARule : NALNonLinear2Rule
    {
        public SHARule()
        {
            FittingFormula = FittingFormula.SHA;
        }

        // Perform Calculations
        internal override void CalculateFormula()
        {
            _fittingRuleGenerator.GenerateTarget(this);
        }

        internal override FittingRule Clone()
        {
            return new SHARule();
        }
    }
}
