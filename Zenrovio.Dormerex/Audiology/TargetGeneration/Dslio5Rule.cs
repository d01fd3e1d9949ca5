/*
 * Configures the DSL v5 wrapper from the target inputs and reads its UCL and threshold curves back
 * into TargetData. CalculateFormula itself only checks that inputs exist and passes this rule to
 * the generator. SetDSLInputData sends the hearing aid style, the RECD and REUG transform
 * procedures and curves, the verification settings, client age and type, thresholds, channel
 * crossover frequencies and optional compression thresholds. SetUCLsAndThresholdsFromDSL stores
 * the wrapper's UCL in the max-level target slot and its threshold SPL in TargetData. Stock RECD
 * curves are cached per style for the life of the instance, and several TargetInputs properties
 * are written as a side effect.
 */
using DSLIOWrapper;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Definition;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class Dslio5Rule : NonLinearFittingRule
    {
        public Dslio5Rule()
        {
            this.FittingFormula = FittingFormula.DSLIO5;
            // The cache belongs to this instance; Clone builds a new rule, so a clone starts with
            // an empty cache.
            RECDCache = new Dictionary<Style, Curve>();
        }
        /// <summary>
        /// for dslio, if you hit a -1000 or less, then it is a special value, and should be replaced with -32767
        /// </summary>
        /// <param name="dslCurve">the curve to check</param>
        public static void CheckForInvalidDSL5Levels(Curve dslCurve)
        {
            // Only values equal to the curve's minimum are replaced, and only when that minimum is
            // below -999. For example, a minimum of -1000 becomes invalid, while a minimum of -999
            // is kept.
            double min = dslCurve.GetMinValue();
            if (min < -999)
            {
                dslCurve.Replace(min, Constants.INVALID_DATAPOINT);
            }
        }
        private Dictionary<Style, Curve> RECDCache { get; set; }
        internal Curve RawCompressionRatios { get; set; }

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

            // Generation is delegated to the generator, which receives this rule; the two null
            // checks above are this method's only guards.
            _fittingRuleGenerator.GenerateTarget(this);
        }

        internal override FittingRule Clone()
        {
            return new Dslio5Rule();
        }

        internal void SetUCLsAndThresholdsFromDSL(DSLIOWrapper.DslioMain dslioWrapper, Coupler coupler)
        {
            Curve uclData;

            // Only the 2cc coupler reads the UCL referenced to the coupler; every other coupler
            // gets the wrapper's default UCL.
            if (coupler == Coupler.TwoCCMill)
            {
                uclData = Curve.ConvertFromSortedList(dslioWrapper.GetUCLInCoupler());
            }
            else
            {
                uclData = Curve.ConvertFromSortedList(dslioWrapper.GetUCL());
            }

            // Threshold SPL is requested for TargetInputs.Coupler, cast to the wrapper's integer
            // code.
            Curve thresholds = Curve.ConvertFromSortedList(dslioWrapper.ReportThresholdSPL((int)TargetInputs.Coupler));

            //if the min value is -1000 or less, replace it with -32767 DSL 5 documentation.
            CheckForInvalidDSL5Levels(thresholds);
            CheckForInvalidDSL5Levels(uclData);

            // The curves are padded to the default frequencies with invalid points so that the
            // log-frequency interpolation below can fill every frequency the wrapper did not
            // report.
            foreach (var freq in Constants.DEFAULT_FREQUENCIES)
            {
                if (!uclData.ContainsKey(freq))
                {
                    uclData.Add(freq, Constants.INVALID_DATAPOINT);
                }
                if (!thresholds.ContainsKey(freq))
                {
                    thresholds.Add(freq, Constants.INVALID_DATAPOINT);
                }
            }
            uclData.InterpolateMissingUsingLog10();
            thresholds.InterpolateMissingUsingLog10();

            // The UCL becomes the target at the max-level index, so it sits alongside the
            // level-specific targets in TargetData.
            TargetData.SetTargetCurve(Constants.MAX_LEVEL_INDEX, uclData);
            TargetData.ThresholdSPL = thresholds;
        }
        internal void SetDSLInputData(DSLIOWrapper.DslioMain dslioWrapper, TransformationBase transformations)
        {
            dslioWrapper.SetHearinAidStyle(Corrections.GetDSLHearingAidStyle(TargetInputs.Style));
            ShellCode currentDeviceType = TargetInputs.Style.StyleToShellCode();

            // The verification signal is copied into TargetInputs here and later sent to the
            // wrapper from there.
            TargetInputs.VerificationSignal = transformations.VerificationSignal;

            // The occluded add-REUG and subtract-REUG RECD procedures are both reduced to plain
            // Occluded for the wrapper.
            if (TargetInputs.AcousticTransformProcedureForRECD == Acoustic_Transform_Procedures.OccludedAddREUG || TargetInputs.AcousticTransformProcedureForRECD == Acoustic_Transform_Procedures.OccludedSubtractREUG)
            {
                dslioWrapper.SetAcousticTransformProceduresForRECD((int)Acoustic_Transform_Procedures.Occluded);
            }
            else if ((currentDeviceType == ShellCode.A || currentDeviceType == ShellCode.D) && (!TargetInputs.UsingCustomRecdData && !TargetInputs.UsingCustomReugData
                &&
                TargetInputs.TransducerTypeDSLIO_v5 != Transducer_Type.InsertRECDTypicalREUG &&
                TargetInputs.TransducerTypeDSLIO_v5 != Transducer_Type.InsertRECDEstimatedREUG))
            {
                dslioWrapper.SetAcousticTransformProceduresForRECD((int)Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG);
            }
            else
            {
                // In every other case the requested procedure is used, with Undefined mapped to
                // Occluded.
                SetAcousticTransformProcedureForRECD(dslioWrapper);
            }

            // The RECD procedure chosen above can be set again below: the custom-RECD path and the
            // O_1Series open-ear path for shells A and D override it, and the branch for other
            // firmware always does.
            if (TargetInputs.UsingCustomRecdData && TargetInputs.CustomRecdNonInterpolatedCurve != null)
            {
                ConfigureDSLForCustomRECDData(dslioWrapper);
                SetCustomRECDIntoDSL(dslioWrapper);
            }
            else if (TargetInputs.UsingMeasuredRECDData)
            {
                // A measured RECD is passed through as it is, with no style or transducer
                // correction.
                dslioWrapper.SetCustomRECDCurve(TargetInputs.MeasuredRECDCurve);
            }
            else
            {
                // The first call for a style builds and caches its RECD; later calls for the same
                // style reuse it, even if other inputs have changed.
                if (!RECDCache.ContainsKey(TargetInputs.Style))
                {
                    // O_1Series firmware uses the rule's standard RECD curve, while other firmware
                    // uses an insert RECD at the nine listed frequencies.
                    if (TargetInputs.Firmware == Firmware.O_1Series)
                    {
                        RECDCache.Add(TargetInputs.Style, GetRECDCurve());
                    }
                    else
                    {
                        var freqs = new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000};
                        Curve recd = new CurveData().GetRECDInsertCurve(GetAudiologyMetadata(), freqs);
                        RECDCache.Add(TargetInputs.Style, recd);
                    }

                }
                
                TargetInputs.CustomRecdCurve = RECDCache[TargetInputs.Style];
                if (TargetInputs.Firmware != Firmware.O_1Series)
                {
                    // For firmware other than O_1Series, the procedure follows the transducer. An
                    // estimated REUG gives open-ear calibration with REUG added for shells D and
                    // A, and with REUG subtracted for other shells. A typical REUG, or any other
                    // transducer, gives Occluded.
                    Acoustic_Transform_Procedures recdProceedure = Acoustic_Transform_Procedures.Occluded;
                    if (TargetInputs.TransducerTypeDSLIO_v5 == Transducer_Type.InsertRECDEstimatedREUG || TargetInputs.TransducerTypeDSLIO_v5 == Transducer_Type.MouldedRECDEstimatedREUG)
                    {
                        if ((TargetInputs.Style.StyleToShellCode() == ShellCode.D || TargetInputs.Style.StyleToShellCode() == ShellCode.A))
                        {
                            recdProceedure = Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG;
                        }
                        else
                        {
                            recdProceedure = Acoustic_Transform_Procedures.OpenEarCalibrationSubtractREUG;
                        }
                    }
                    else if (TargetInputs.TransducerTypeDSLIO_v5 == Transducer_Type.InsertRECDTypicalREUG || TargetInputs.TransducerTypeDSLIO_v5 == Transducer_Type.MouldedRECDSypicalREUG)
                    {

                        if ((TargetInputs.Style.StyleToShellCode() == ShellCode.D || TargetInputs.Style.StyleToShellCode() == ShellCode.A))
                        {
                            recdProceedure = Acoustic_Transform_Procedures.Occluded;
                        }
                        else
                        {
                            recdProceedure = Acoustic_Transform_Procedures.Occluded;
                        }
                    }

                    dslioWrapper.SetAcousticTransformProceduresForRECD((int)recdProceedure);
                    dslioWrapper.SetCustomRECDCurve(TargetInputs.CustomRecdNonInterpolatedCurve);
                }
                else if (TargetInputs.OpenEar)
                {
                    if (TargetInputs.Style.StyleToShellCode() == ShellCode.D || TargetInputs.Style.StyleToShellCode() == ShellCode.A)
                    {
                        dslioWrapper.SetAcousticTransformProceduresForRECD((int)Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG);
                    }
                    dslioWrapper.SetCustomRECDCurve(TargetInputs.CustomRecdNonInterpolatedCurve);
                }
                else
                {
                    // An occluded O_1Series fitting sends an empty RECD curve.
                    dslioWrapper.SetCustomRECDCurve(new Curve());
                }
            }

            if (TargetInputs.AcousticTransformProcedureForREUG == Acoustic_Transform_Procedures.NoREUGCorrection)
            {
                //if we want to ignore reug, then set the proceedure that subtracts reug
                dslioWrapper.SetAcousticTransformProceduresForREUG((int)Acoustic_Transform_Procedures.SubtractREUG);
            }
            else
            {
                dslioWrapper.SetAcousticTransformProceduresForREUG((int)TargetInputs.AcousticTransformProcedureForREUG);
            }

            // A custom REUG sends its non-interpolated curve. With no stored REUG, one is
            // computed, a clone is kept in TargetInputs, and it is sent only for O_1Series. Once a
            // REUG is stored, the last branch sends an empty curve, so a repeat call with the same
            // inputs sends an empty REUG.
            if (TargetInputs.UsingCustomReugData)
            {
                dslioWrapper.SetCustomREUGCurve(TargetInputs.CustomReugNonInterpolatedCurve);
            }
            else if (TargetInputs.CustomReugCurve == null)
            {
                Curve reug = transformations.CorrectAudilogyCurveUsingREUG(GetAudiologyMetadata());
                TargetInputs.CustomReugCurve = reug.CloneCurve();
                if (TargetInputs.Firmware == Firmware.O_1Series)
                {
                    dslioWrapper.SetCustomREUGCurve(TargetInputs.CustomReugCurve);
                }
            }
            else
            {
                dslioWrapper.SetCustomREUGCurve(new Curve());
            }

            dslioWrapper.SetVerificationFormat((int)TargetInputs.VerificationFormat);
            dslioWrapper.SetTransducer((int)TargetInputs.TransducerTypeDSLIO_v5);
            dslioWrapper.SetVerificationSignal((int)TargetInputs.VerificationSignal);
            dslioWrapper.SetVentingSize((int)TargetInputs.VentingSize);

            // The age is computed against the current clock. An Undefined client type is derived
            // from the age, and the age sent is at least 1 month, so a newborn's 0 is sent as 1.
            int dslAgeInMonths = Corrections.GetDSLIOAge(DateTime.Now, TargetInputs.BirthDate);
            Client_Type clientType = TargetInputs.ClientType == Client_Type.Undefined ? DSLClientType(dslAgeInMonths) : TargetInputs.ClientType;
            dslioWrapper.SetClientType((int)clientType);
            dslioWrapper.SetAgeInMonths(Math.Max(dslAgeInMonths,1));
            // Fittings are always sent as monaural.
            dslioWrapper.SetBinaural(false);
            dslioWrapper.SetCircuitType((int)TargetInputs.CircuitType);
            dslioWrapper.SetnHL(TargetInputs.Use_nHL);
            // Only the valid audiogram points are sent, so invalid frequencies never reach the
            // wrapper.
            dslioWrapper.SetThresholdCurve(TargetInputs.Audiogram.ValidDataPointCurve());

            // A custom nHL-to-eHL conversion is sent only when nHL is in use, the transducer is an
            // insert-RECD type, and the curve has at least two valid points; a clone is passed.
            if (TargetInputs.CustomnHLToeHLConversionNonInterpolatedCurve != null && TargetInputs.Use_nHL)
            {
                if (TargetInputs.TransducerTypeDSLIO_v5 == Transducer_Type.InsertRECDTypicalREUG ||
                        TargetInputs.TransducerTypeDSLIO_v5 == Transducer_Type.InsertRECDEstimatedREUG)
                {
                    if (TargetInputs.CustomnHLToeHLConversionNonInterpolatedCurve.CountOfValid >= 2)
                    {
                        dslioWrapper.SetnHLToeHLConversionCurve(TargetInputs.CustomnHLToeHLConversionNonInterpolatedCurve.Clone() as Curve);
                    }
                }
            }
            // UCL and bone-conduction thresholds are sent only for transducers other than the two
            // insert-RECD types.
            if (TargetInputs.TransducerTypeDSLIO_v5 != Transducer_Type.InsertRECDTypicalREUG &&
                TargetInputs.TransducerTypeDSLIO_v5 != Transducer_Type.InsertRECDEstimatedREUG)
            {
                dslioWrapper.SetUclCurve(TargetInputs.UCLThreadHolds.CloneCurve());
                dslioWrapper.SetBoneConductionCurve(TargetInputs.BoneThreshHolds.CloneCurve());
            }

            // The channel count is one more than the number of crossover frequencies; for example,
            // three crossovers give four channels.
            dslioWrapper.SetChannelSize(transformations.GetDSLChannelCrossOverFrequencies.Length + 1);
            dslioWrapper.AddCutOffFrequencies(transformations.GetDSLChannelCrossOverFrequencies);

            // A missing key leaves the roll-off flag as it was. "true" in any letter case sets the
            // flag, and any other value clears it.
            string useZenrovioAdjustmentForFreq = ConfigurationManagerProxy.GetConfigurationValue("UseZenrovioHighAndLowFreqRollOff");
            if (useZenrovioAdjustmentForFreq != null)
            {
                if (useZenrovioAdjustmentForFreq.ToLower(CultureInfo.InvariantCulture) == "true")
                {
                    TargetInputs.UseZenrovioRollHighAndLowFrequencyRollOff = true;
                }
                else
                {
                    TargetInputs.UseZenrovioRollHighAndLowFrequencyRollOff = false;
                }
            }

            string useDefaultDSLCompressionThresholds = ConfigurationManagerProxy.GetConfigurationValue("UseDSL5DefaultThresholdsForTargets");
            // Zenrovio compression thresholds are applied unless the configuration says "true" for
            // the DSL defaults.
            if (useDefaultDSLCompressionThresholds == null || useDefaultDSLCompressionThresholds.ToLower(CultureInfo.InvariantCulture) != "true")
            {
                // Even when the configuration allows it, the compression curve is built from the
                // transformation's frequency and value arrays only if TargetInputs asks for these
                // thresholds.
                if (TargetInputs.UseZenrovioCompressionThresholds)
                {
                    Curve compressionCurve = new Curve(transformations.GetDSL5CompressionExpansionFrequencies, transformations.GetDSL5CompressionExpansionValues);
                    dslioWrapper.SetCompressionThresholds(compressionCurve);
                }
            }
        }

        /// <summary>
        /// Converts the custom non-interpolated RECD to the form the wrapper expects for the chosen
        /// transducer and RECD procedure. It adds or subtracts the HA1-to-HA2 correction and the
        /// insert-to-mold constant, both taken at the custom curve's own frequencies. The switch
        /// reads TargetInputs.AcousticTransformProcedureForRECD, not the procedure
        /// ConfigureDSLForCustomRECDData sent to the wrapper.
        /// </summary>
        private void SetCustomRECDIntoDSL(DslioMain dslioWrapper)
        {
            AudiologyMetadata metadata = GetAudiologyMetadata();
            int[] frequencies = TargetInputs.CustomRecdNonInterpolatedCurve.Keys.ToArray();
            CurveData cd = new CurveData();
            Curve recdIn2ccCorrection = cd.GetHA1ToHA2Correction(metadata, frequencies);
            Curve insertToMoldConstant = cd.GetInsertToMoldConstantCurve(metadata, frequencies);
            // The custom curve is cloned, and each correction result is reassigned, so the stored
            // custom RECD in TargetInputs stays unchanged.
            Curve inputCurve = TargetInputs.CustomRecdNonInterpolatedCurve.CloneCurve();

            // Example for shell A with InsertRECDTypicalREUG and Occluded: the HA1-to-HA2
            // correction is added. Typical and estimated RECD transducers pass the curve through,
            // and any unlisted transducer or procedure throws ArgumentException.
            if (TargetInputs.Style.StyleToShellCode() == ShellCode.A)
            {
                switch (TargetInputs.TransducerTypeDSLIO_v5)
                {
                    case Transducer_Type.TypicalRECDTypicalREUG:
                    case Transducer_Type.TypicalRECDSypicalREUG:
                    case Transducer_Type.TypicalRECDEstimatedREUG:
                    case Transducer_Type.EstimatedRECDSypicalREUG:
                    case Transducer_Type.EstimatedRECDEstimatedREUG:
                        break;
                    case Transducer_Type.MouldedRECDSypicalREUG:
                    case Transducer_Type.InsertRECDTypicalREUG:
                        switch (TargetInputs.AcousticTransformProcedureForRECD)
                        {
                            case Acoustic_Transform_Procedures.OpenEar:
                                break;
                            case Acoustic_Transform_Procedures.Occluded:
                                inputCurve = inputCurve.AddCurve(recdIn2ccCorrection);
                                break;
                            case Acoustic_Transform_Procedures.OpenEarCalibrationSubtractREUG:
                                inputCurve = inputCurve.AddCurve(recdIn2ccCorrection);
                                inputCurve = inputCurve.SubtractCurve(insertToMoldConstant);
                                break;
                            case Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG:
                                inputCurve = inputCurve.SubtractCurve(insertToMoldConstant);
                                break;
                            default:
                                throw new ArgumentException("Unhandled DSLv5 RECD type for custom RECD " + TargetInputs.AcousticTransformProcedureForRECD);
                        }
                        break;
                    case Transducer_Type.MouldedRECDEstimatedREUG:
                    case Transducer_Type.InsertRECDEstimatedREUG:
                        switch (TargetInputs.AcousticTransformProcedureForRECD)
                        {
                            case Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG:
                                break;
                            case Acoustic_Transform_Procedures.Occluded:
                                inputCurve = inputCurve.AddCurve(insertToMoldConstant);
                                inputCurve = inputCurve.AddCurve(recdIn2ccCorrection);
                                break;
                            case Acoustic_Transform_Procedures.OpenEar:
                                inputCurve = inputCurve.AddCurve(insertToMoldConstant);
                                break;
                            case Acoustic_Transform_Procedures.OpenEarCalibrationSubtractREUG:
                                inputCurve = inputCurve.AddCurve(recdIn2ccCorrection);
                                break;
                            default:
                                throw new ArgumentException("Unhandled DSLv5 RECD type for custom RECD " + TargetInputs.AcousticTransformProcedureForRECD);
                        }
                        break;
                    default:
                        throw new ArgumentException("Unhandled DSLv5 transducer type for custom RECD " + TargetInputs.TransducerTypeDSLIO_v5);
                }
            }
            else
            {
                // Example for other shells with InsertRECDEstimatedREUG and OpenEar: the
                // HA1-to-HA2 correction is subtracted and the insert-to-mold constant is added.
                switch (TargetInputs.TransducerTypeDSLIO_v5)
                {
                    case Transducer_Type.MouldedRECDSypicalREUG:
                    case Transducer_Type.InsertRECDTypicalREUG:
                        switch (TargetInputs.AcousticTransformProcedureForRECD)
                        {
                            case Acoustic_Transform_Procedures.Occluded:
                                break;
                            case Acoustic_Transform_Procedures.OpenEar:
                                inputCurve = inputCurve.SubtractCurve(recdIn2ccCorrection);
                                break;
                            case Acoustic_Transform_Procedures.OpenEarCalibrationSubtractREUG:
                                inputCurve = inputCurve.SubtractCurve(insertToMoldConstant);
                                break;
                            case Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG:
                                inputCurve = inputCurve.SubtractCurve(recdIn2ccCorrection);
                                inputCurve = inputCurve.SubtractCurve(insertToMoldConstant);
                                break;
                            default:
                                throw new ArgumentException("Unhandled DSLv5 RECD type for custom RECD " + TargetInputs.AcousticTransformProcedureForRECD);
                        }
                        break;
                    case Transducer_Type.MouldedRECDEstimatedREUG:
                    case Transducer_Type.InsertRECDEstimatedREUG:
                        switch (TargetInputs.AcousticTransformProcedureForRECD)
                        {
                            case Acoustic_Transform_Procedures.OpenEarCalibrationSubtractREUG:
                                break;
                            case Acoustic_Transform_Procedures.Occluded:
                                inputCurve = inputCurve.AddCurve(insertToMoldConstant);
                                break;
                            case Acoustic_Transform_Procedures.OpenEar:
                                inputCurve = inputCurve.SubtractCurve(recdIn2ccCorrection);
                                inputCurve = inputCurve.AddCurve(insertToMoldConstant);
                                break;
                            case Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG:
                                inputCurve = inputCurve.SubtractCurve(recdIn2ccCorrection);
                                break;
                            default:
                                throw new ArgumentException("Unhandled DSLv5 RECD type for custom RECD " + TargetInputs.AcousticTransformProcedureForRECD);
                        }
                        break;
                    case Transducer_Type.TypicalRECDTypicalREUG:
                    case Transducer_Type.TypicalRECDSypicalREUG:
                    case Transducer_Type.TypicalRECDEstimatedREUG:
                    case Transducer_Type.EstimatedRECDSypicalREUG:
                    case Transducer_Type.EstimatedRECDEstimatedREUG:
                        break;
                    default:
                        throw new ArgumentException("Unhandled DSLv5 transducer type for custom RECD " + TargetInputs.TransducerTypeDSLIO_v5);
                }
            }

            dslioWrapper.SetCustomRECDCurve(inputCurve);
        }
        /// <summary>
        /// Picks the RECD procedure for custom RECD data from the transducer type. Estimated-REUG
        /// transducers give open-ear calibration with REUG added on shell A and subtracted
        /// otherwise. Typical-REUG transducers give OpenEar on shell A and Occluded otherwise.
        /// Typical and estimated RECD transducers keep the requested procedure, and unknown
        /// transducers throw.
        /// </summary>
        private void ConfigureDSLForCustomRECDData(DslioMain dslioWrapper)
        {
            Acoustic_Transform_Procedures procedureForRECD = TargetInputs.AcousticTransformProcedureForRECD;
            switch (TargetInputs.TransducerTypeDSLIO_v5)
            {
                case Transducer_Type.MouldedRECDEstimatedREUG:
                case Transducer_Type.InsertRECDEstimatedREUG:
                    if (TargetInputs.Style.StyleToShellCode() == ShellCode.A)
                    {
                        procedureForRECD = Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG;
                    }
                    else
                    {
                        procedureForRECD = Acoustic_Transform_Procedures.OpenEarCalibrationSubtractREUG;
                    }
                    break;
                case Transducer_Type.MouldedRECDSypicalREUG:
                case Transducer_Type.InsertRECDTypicalREUG:
                    if (TargetInputs.Style.StyleToShellCode() == ShellCode.A)
                    {
                        procedureForRECD = Acoustic_Transform_Procedures.OpenEar;
                    }
                    else
                    {
                        procedureForRECD = Acoustic_Transform_Procedures.Occluded;
                    }
                    break;
                case Transducer_Type.TypicalRECDTypicalREUG:
                case Transducer_Type.TypicalRECDSypicalREUG:
                case Transducer_Type.TypicalRECDEstimatedREUG:
                case Transducer_Type.EstimatedRECDSypicalREUG:
                case Transducer_Type.EstimatedRECDEstimatedREUG:
                    break;
                default:
                    throw new ArgumentException("Unhandled DSLv5 Custom RECD type " + TargetInputs.TransducerTypeDSLIO_v5);
            }

            dslioWrapper.SetAcousticTransformProceduresForRECD((int)procedureForRECD);
        }


		/// <summary>
		/// Returns the DSL client type for the given age
		/// </summary>
		/// <param name="dslAgeInMonths">the client age in months</param>
		/// <returns>the client type</returns>
		internal static Client_Type DSLClientType(int dslAgeInMonths)
        {
            // Integer division makes the boundary whole years: 239 months gives 19, which is
            // Pediatric, and 240 months gives 20, which is Adult.
            if (dslAgeInMonths/12 >= 20) //From DSL Implemenation Guidelines V2 3.1
            {
                return Client_Type.Adult;
            }
            return Client_Type.Pediatric;
        }
        internal void SetAcousticTransformProcedureForRECD(DslioMain dslioWrapper)
        {
            // Undefined falls back to Occluded; any other procedure is passed through as its
            // integer code.
            if (TargetInputs.AcousticTransformProcedureForRECD == Acoustic_Transform_Procedures.Undefined)
            {
                dslioWrapper.SetAcousticTransformProceduresForRECD((int)Acoustic_Transform_Procedures.Occluded);
            }
            else
            {
                dslioWrapper.SetAcousticTransformProceduresForRECD((int)TargetInputs.AcousticTransformProcedureForRECD);
            }
        }
    }
}
