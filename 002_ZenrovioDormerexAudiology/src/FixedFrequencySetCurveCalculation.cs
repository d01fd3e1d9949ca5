namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// A curve calculation whose result keeps the frequency set it started with.
    /// </summary>
    public class FixedFrequencySetCurveCalculation : CurveCalculation
    {
        public FixedFrequencySetCurveCalculation(Curve curve, string staticDescription, string dynamicMetadata)
            : base(curve, staticDescription, dynamicMetadata)
        {
        }

        /// <summary>
        /// Takes the curve's values at the frequencies of the result; the frequency set stays.
        /// </summary>
        public override void CopyValuesFrom(Curve curve)
        {
            GetResult().CopyValuesFrom(curve);
        }
    }
}
