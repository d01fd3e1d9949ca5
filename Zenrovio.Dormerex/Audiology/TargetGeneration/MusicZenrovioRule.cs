namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    // Class to store required data during Music Zenrovio Rule
    internal class MusicZenrovioRule : NonLinearFittingRule  
    {
        public MusicZenrovioRule()
        {
            FittingFormula = FittingFormula.MusicZenrovio;
        }

        /// <summary>
        /// Returns a fresh instance with only the formula set in its constructor. No other state of
        /// this rule is carried over.
        /// </summary>
        internal override FittingRule Clone()
        {
            return new MusicZenrovioRule();
        }

        // Perform Calculations
        internal override void CalculateFormula()
        {
            // The call resolves at compile time to the GenerateTarget overload for
            // MusicZenrovioRule, because this is statically typed as that class.
            _fittingRuleGenerator.GenerateTarget(this);
        }
    }
}
