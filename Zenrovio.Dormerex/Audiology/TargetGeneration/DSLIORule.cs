/*
 * Produces nonlinear targets that depend on input level by feeding a capped copy of the audiogram,
 * and an RECD where one applies, into the DSL i/o API. It reads the API's output at each input
 * level in TargetInputs and converts it to insertion gain through the REUG. TargetInputs and
 * TargetData must be set before CalculateFormula runs, and TargetInputs is changed along the way:
 * its desired target type, native stimulus and native mode are all set. Each input level stores
 * its curve at the next target index, starting from 0.
 */
using DSLIOWrapper;
using Zenrovio.Dormerex.Audiology.Definition;


namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class DSLIORule : NonLinearFittingRule
    {
        public DSLIORule()
        {
            this.FittingFormula = FittingFormula.DSLIO;
        }

        internal override void CalculateFormula()
        {
            if (TargetInputs == null)
            {
                throw new AudiologyException("Target inputs should not be null");
            }
            if (TargetData == null)
            {
                throw new AudiologyException("Target data should not be null");
            }

            //cap audiogram at a max of 110
            DslioAPI dsl = new DslioAPI();
            // The audiogram is cloned so the cap does not change the caller's audiogram. Example:
            // a 120 dB threshold is sent as 110 dB, while invalid points are skipped and passed on
            // unchanged.
            Curve usedThresholds = TargetInputs.Audiogram.CloneCurve();
            foreach (int freq in usedThresholds)
            {
                if (usedThresholds[freq] != Constants.INVALID_DATAPOINT)
                {
                    if (usedThresholds[freq] > 110)
                    {
                        usedThresholds[freq] = 110;
                    }
                }
            }
            dsl.CopyAudiologyThresholdsToDSLIORecordSet(usedThresholds);

            // A measured RECD is sent with the API's hearing-aid transform type set. The plain
            // transform type is also set, but only when no transformation was requested.
            if (TargetInputs.UsingMeasuredRECDData)
            {
                dsl.HearingAidTransformType = 1;
                if(TargetInputs.TransformType == TransformationType.NoTransform)
                {
                    dsl.TransformType = 1;
                }
                dsl.CopyRECDToDSLIORecordSet(TargetInputs.MeasuredRECDCurve);
            }

            //for these shell types, use the regular RECD if no recd was given
            ShellCode currentDeviceType = TargetInputs.Style.StyleToShellCode();
            // Shell codes C and D with no measured RECD get a stock occluded RECD, taken for the
            // TDemo style at the 100 Hz frequency set, and the same transform settings as a
            // measured one.
            if (currentDeviceType == ShellCode.C || currentDeviceType == ShellCode.D)
            {
                if (!TargetInputs.UsingMeasuredRECDData)
                {
                    AudiologyMetadata metadata = GetAudiologyMetadata();
                    metadata.OpenEar = false; //use occluded for this case.
                    metadata.Style = Style.TDemo;
                    Curve recd = new CurveData().GetRECDCurve(metadata, Corrections.OneHundredHertzFrequencies.Value);
                    dsl.HearingAidTransformType = 1;
                    if (TargetInputs.TransformType == TransformationType.NoTransform)
                    {
                        dsl.TransformType = 1;
                    }
                    dsl.CopyRECDToDSLIORecordSet(recd);
                }
            }

            int index = 0;

            dsl.SetTargetInputs(TargetInputs);
            // Target curves are generated only when more than two thresholds are valid. Otherwise
            // TargetData gets no new curves, but the flags below are still set.
            if (usedThresholds.CountOfValid > 2)
            {
                Curve lastOutputCurve = null;

                foreach (int inputLevel in TargetInputs.InputLevels)
                {
                    // The input level is narrowed to short for the API and applied as a constant
                    // input.
                    dsl.ConstantInputLevel = (short)inputLevel;

                    dsl.UseConstantInputLevel = true;

                    Curve outputUpperFrequency = new Curve(Constants.DEFAULT_FREQUENCIES);
                    Curve outputLowerFrequency = new Curve(Constants.DEFAULT_FREQUENCIES);
                    // Both bands are fetched, but only the upper-frequency output feeds the
                    // target.
                    dsl.GetOutput(ref outputUpperFrequency, ref outputLowerFrequency);

                    outputUpperFrequency.ConstantInput = inputLevel;
                    outputUpperFrequency.Inputs.SetAllTo(inputLevel);

                    // The desired type is set to real-ear aided response before the metadata is
                    // read, so the REUG lookup uses that type. The setting stays on TargetInputs
                    // after the loop ends.
                    TargetInputs.DesiredTargetType = TargetType.RealEarAidedReponse;
                    AudiologyMetadata metadata = TargetInputs.GetAudiologyMetadata(FittingFormula.DSLIO);
                    Curve reug = new CurveData().GetREUGCurve(metadata, Corrections.OneHundredHertzFrequencies.Value);
                    // Subtracts the REUG from the aided response, using the per-frequency input
                    // levels, to get insertion gain; the inputs are then reset to the constant
                    // level on the new curve.
                    lastOutputCurve = _fittingRuleGenerator.Transformations.Convert_Real_Ear_Aided_Response_To_Real_Ear_Insertion_Gain(outputUpperFrequency, outputUpperFrequency.Inputs, reug);
                    lastOutputCurve.Inputs.SetAllTo(inputLevel);
                    lastOutputCurve.ConstantInput = inputLevel;

                    // Fills in frequencies the API left out, so the style corrections and the
                    // stored target cover the whole curve.
                    lastOutputCurve.InteroplateMissing();

                    ApplyStyleCorrections(lastOutputCurve, TargetInputs.Style);

                    // The index counts input levels in the order of TargetInputs.InputLevels, so
                    // target slot n matches the nth input level.
                    TargetData.SetTargetCurve(index, lastOutputCurve);
                    index++;
                }
            }

            // These flags mark the data as nonlinear and specific to input level, allow
            // interpolation between levels, and turn off upper limits; they are set even when no
            // curves were produced.
            TargetData.CanInterpolate = true;
            TargetData.EnforceUpperLimits = false;
            TargetData.IsInputLevelSpecific = true;
            TargetData.IsLinear = false;

            TargetInputs.NativeInputStimulus = InputStimulus.Speech;
            TargetInputs.NativeTargetMode = TargetMode.Gain;
        }

        internal override FittingRule Clone()
        {
            return new DSLIORule();
        }
    }
}
