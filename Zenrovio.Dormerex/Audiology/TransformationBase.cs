namespace Zenrovio.Dormerex.Audiology
{
    using Definition;

    /// <summary>
    /// This class will take a class of corrections and do corrections for a particular product!
    /// </summary>
    public abstract class TransformationBase
    {
        public readonly IFrequencySetProvider FrequencySetProvider;

        public abstract Curve CreateHighResolutionCurveForCorrections();

        public abstract Curve CreateLowResolutionCurveForDisplay();

        public abstract Curve CreateCurveForInput();

        /// <summary>
        /// Returns null by default, so callers must handle products that supply no vent-in data.
        /// </summary>
        public virtual Curve GetVentInData(AudiologyMetadata filter)
        {
            return null;
        }

        /// <summary>
        /// Converts the given REAR curve to a REIG curve for further processing.
        /// </summary>
        /// <param name="rear">REAR of measure curve.</param>
        /// <param name="inputCurve">Associated input levels of the measure curve.</param>
        /// <param name="reug">REUG of the same runtype as the aided REAR.</param>
        /// <returns>A REIG curve.</returns>
        public Curve Convert_Real_Ear_Aided_Response_To_Real_Ear_Insertion_Gain(Curve rear, Curve inputCurve, Curve reug)
        {
            // REIG = REAR - REUG - input. All three curves need matching frequencies.
            // SubtractCurve may change rear in place.
            return rear.SubtractCurve(reug).SubtractCurve(inputCurve);
        }

        /// <summary>
        /// Converts the given REIG curve back to a REAR curve, primarily for display purposes.
        /// </summary>
        /// <param name="reig">A processed REIG curve.</param>
        /// <param name="inputLevels">Associated input levels of the measure curve.</param>
        /// <param name="reug">REUG of the same runtype as the aided REAR.</param>
        /// <returns>A REAR curve.</returns>
        public Curve Convert_Real_Ear_Insertion_Gain_To_Real_Ear_Aided_Response(Curve reig, Curve inputLevels, Curve reug)
        {
            // This is the exact inverse of the conversion above: REAR = REIG + REUG + input.
            // AddCurve may change reig in place.
            return reig.AddCurve(reug).AddCurve(inputLevels);
        }

        /// <summary>
        /// Real-ear insertion gain to the HA-2 coupler level: the open ear's REUG comes in, the
        /// RECD and microphone location effect go out, and the input is added.
        /// </summary>
        public Curve Convert_Real_Ear_Insertion_Gain_To_2cc_Coupler_SPL(Curve reig, Curve inputLevels, Curve recd, Curve reug, Curve mle)
        {
            return reig.CloneCurve().AddCurve(reug).SubtractCurve(recd).SubtractCurve(mle).AddCurve(inputLevels);
        }

        /// <summary>
        /// The inverse of Convert_Real_Ear_Insertion_Gain_To_2cc_Coupler_SPL.
        /// </summary>
        public Curve Convert_2cc_Coupler_SPL_To_Real_Ear_Insertion_Gain(Curve couplerSpl, Curve inputLevels, Curve recd, Curve reug, Curve mle)
        {
            return couplerSpl.CloneCurve().SubtractCurve(inputLevels).SubtractCurve(reug).AddCurve(recd).AddCurve(mle);
        }

        public abstract Curve ConvertLinearTargetInSinusoidToSpeech(Curve sinusoid);

        /// <summary>
        /// The provider may be null through the obsolete constructor of a derived class. Members
        /// that use it would then fail.
        /// </summary>
        public TransformationBase(IFrequencySetProvider frequencySetProvider)
        {
            FrequencySetProvider = frequencySetProvider;
        }

        public abstract int[] GetTargetDisplayFrequencies();

        /// <summary>
        /// Represents the different types of sinusoidal signals that can be produced when Testing
        /// </summary>
        public abstract Verification_Signal VerificationSignal { get; }

        public abstract double[] GetDSL5CompressionExpansionValues { get; }

        public abstract int[] GetDSL5CompressionExpansionFrequencies { get; }

        public abstract double[] GetDSLChannelCrossOverFrequencies { get; }

        /// <summary>
        /// Creates corrected curve with correction ordered as: RECD-HA
        /// </summary>
        /// <param name="config">REAR metadata</param>
        /// <returns></returns>
        public abstract Curve CorrectAudilogyCurveUsingRECD(AudiologyMetadata config);

        /// <summary>
        /// Creates corrected curve with correction ordered as: REUG
        /// </summary>
        /// <param name="config">REAR metadata</param>
        /// <returns></returns>
        public abstract Curve CorrectAudilogyCurveUsingREUG(AudiologyMetadata config);

        /// <summary>
        /// Creates corrected curve with correction ordered as: MLE
        /// </summary>
        /// <param name="config">REAR metadata</param>
        /// <returns></returns>
        public abstract Curve CorrectAudilogyCurveUsingMLE(AudiologyMetadata config);

        /// <summary>
        /// Given a linear target, this method will interpolate it up to higher frequencies for that device
        /// </summary>
        /// <param name="curve">curve to interpolate</param>
        /// <returns>interpolated gain curve</returns>
        public abstract Curve InterpolateLinearTarget(Curve curve);

        public abstract void InterpolateMissing(Curve curve);
    }
}
