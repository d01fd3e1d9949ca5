namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// A curve calculation whose curves all lie on one frequency set, so its values can be
    /// refreshed in place from a newer curve on that set.
    /// </summary>
    public class FixedFrequencySetCurveCalculation : CurveCalculation
    {
        public FixedFrequencySetCurveCalculation(Curve curve, string staticDescription, string dynamicMetadata)
            : base(curve, staticDescription, dynamicMetadata)
        {
        }

        public FixedFrequencySetCurveCalculation(Curve curve, string staticDescription)
            : base(curve, staticDescription, string.Empty)
        {
        }

        /// <summary>
        /// The response calculation of an input level (CurveCalculation.CreateResponseCalculation)
        /// on a fixed frequency set, so a cached model response can be refreshed in place.
        /// </summary>
        public static new CurveCalculation CreateResponseCalculation(int inputLevel, InputStimulus inputStimulus)
        {
            CurveCalculation calculation = CurveCalculation.CreateResponseCalculation(inputLevel, inputStimulus);
            return new FixedFrequencySetCurveCalculation(calculation.GetResult(), calculation.StaticDescription, calculation.DynamicMetadata);
        }

        /// <summary>
        /// Copies into the result the values the curve holds at the result's frequencies. With
        /// output frequencies set, GetResult hands out a new curve on them, so the refreshed curve
        /// is kept as the result.
        /// </summary>
        public override void CopyValuesFrom(Curve curve)
        {
            Curve result = base.GetResult();
            result.CopyValuesFrom(curve);
            SetResult(new CurveCalculation(result, StaticDescription, DynamicMetadata));
        }
    }
}
