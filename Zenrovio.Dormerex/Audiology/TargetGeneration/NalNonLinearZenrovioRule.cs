using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// NAL non-linear rule whose extra step applies the generator's Zenrovio corrections, which take
    /// the full target inputs.
    /// </summary>
    internal class NalNonLinearZenrovioRule : NALNonLinearRule
    {
        public NalNonLinearZenrovioRule()
        {
            FittingFormula = FittingFormula.NalNonLinearZenrovio;
        }

        //Overrides the base class (NALNonLinearRule) method related to additional corrections
        public override void AdditionalCorrections(Curve realEarInsertionGain, int level)
        {
            //Applies additional NAL-NL1 Zenrovio corrections
            _fittingRuleGenerator.AdditionalNalNonLinearZenrovioCorrections(realEarInsertionGain, level, TargetInputs);
        }
    }
}
