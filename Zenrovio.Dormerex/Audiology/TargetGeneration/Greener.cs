using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// NAL non-linear rule whose only change from its base is the extra correction step, which is
    /// delegated to the generator's Greener corrections.
    /// </summary>
    internal class Greener : NALNonLinearRule
    {
        public Greener()
        {
            FittingFormula = FittingFormula.Greener;
        }

        //Overrides the base class (NALNonLinearRule) method related to additional corrections
        public override void AdditionalCorrections(Curve realEarInsertionGain, int level)
        {
            //Applies additional Greener (NAL-NL1) corrections
            _fittingRuleGenerator.AdditionalGreenerCorrections(this, realEarInsertionGain, level);
        }
    }
}
