namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    // Class to store required data during MaxAI Rule
    internal class MaxAIRule : FittingRule
    {
        public MaxAIRule()
        {
            FittingFormula = FittingFormula.MaxAI;
        }

        // Perform Calculations
        internal override void CalculateFormula()
        {
            // The static type of this selects the MaxAIRule overload of GenerateTarget.
            _fittingRuleGenerator.GenerateTarget(this);
        }

        /// <summary>
        /// The clone carries no state from this instance beyond what the constructor sets.
        /// </summary>
        internal override FittingRule Clone()
        {
            return new MaxAIRule();
        }
    }
}
