using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Second-generation NAL non-linear rule; it differs from its base only in the formula tag, and
    /// the generator branches on that tag.
    /// </summary>
    internal class NALNonLinear2Rule : NALNonLinearRule
    {
        public NALNonLinear2Rule()
        {
            FittingFormula = FittingFormula.Nal2;
        }
        
        //Calculates the target based on the fitting formula
        internal override void CalculateFormula()
        {
            //Generates target
            _fittingRuleGenerator.GenerateTarget(this);
        }

        /// <summary>
        /// Create duplicate copy of the same rule. 
        /// </summary>
        /// <returns></returns>
        internal override FittingRule Clone()
        {
            return new NALNonLinear2Rule();
        }
    }
}
