/*
 * Adjusts the base visitor's eSTAT offset by calling AddCurve(3) on it and returns that same curve
 * object; the constructor only forwards the frequency set provider.
 */
namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class TatraTopazOneAndTwoTargetVisitor : TatraTargetVisitor
    {
        public TatraTopazOneAndTwoTargetVisitor(IFrequencySetProvider frequencySetProvider) : base(frequencySetProvider)
        {
        }

        protected override Curve eSTATOffset(FittingRule fittingRule, int currentInputLevel, Curve insertionGain)
        {
            Curve curve = base.eSTATOffset(fittingRule, currentInputLevel, insertionGain);

            curve.AddCurve(3);

            return curve;
        }
    }
}
