using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Base class for all fitting rules. 
    /// Contains shared functionality among fitting rules. Such as handling corrections and dynamically calculating the hearing instruments target curve.
    /// </summary>
    internal abstract class FittingRule
    {
        #region Member variables
        /// <summary>
        /// The fitting rule used to generate the hearing instruments target curve.
        /// </summary>
        private FittingFormula m_fittingRule = FittingFormula.NAL2;

        /// <summary>
        /// The handle to the target data of the hearing instrument.
        /// </summary>
        private TargetData m_targetData;

        /// <summary>
        /// Once this property has been set it will provide the necessary inputs to calculate the target.
        ///  This will include things such as the AC Audiogram.
        /// </summary>
        private TargetInputs m_targetInputs;

        /// <summary>
        /// Each fitting rule should be passed a reference
        /// to the strategy that this FittingRule should use to generate targets.
        /// </summary>
        protected IFittingRuleGeneration _fittingRuleGenerator;

        /// <summary>
        /// This method should be implemented by all Concrete Fitting Rules.
        /// It is here that they will use the Fitting Rule generator built into the Fitting DLL and generate
        /// the prescription/target.
        /// </summary>
        internal abstract void CalculateFormula();

        /// <summary>
        /// Clones a fitting rule.
        /// </summary>
        /// <returns></returns>
        internal abstract FittingRule Clone();
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the fitting rule used to generate the hearing instruments target.
        /// </summary>
        internal FittingFormula FittingFormula
        {
            get { return m_fittingRule; }
            set { m_fittingRule = value; }
        }

        /// <summary>
        /// Gets or sets the target data.
        /// </summary>
        /// <value>The target data.</value>
        internal TargetData TargetData
        {
            get { return m_targetData; }
            set { m_targetData = value; }
        }

        /// <summary>
        /// Gets or sets the diagnostic inputs.
        /// </summary>
        /// <value>The diagnostic inputs.</value>
        internal TargetInputs TargetInputs
        {
            get { return m_targetInputs; }
            set { m_targetInputs = value; }
        }
        #endregion

        /// <summary>
        /// Gets the audiologyPrescription metadata.
        /// </summary>
        /// <returns></returns>
        public AudiologyMetadata GetAudiologyMetadata()
        {
            return TargetInputs.GetAudiologyMetadata(FittingFormula);
        }

        /// <summary>
        /// Calculates the maximum target.
        /// </summary>
        public static void CalculateSeewaldMaxTarget(Curve audiogram, Curve maxTargetCurve)
        {
            // Preconditions: both curves must be non-null and the target curve must hold at least
            // one point; otherwise an argument exception is thrown.
            if (audiogram == null)
            {
                throw new ArgumentNullException("audiogram", "No audiogram");
            }
            if (maxTargetCurve == null)
            {
                throw new ArgumentNullException("maxTargetCurve", "no target curve");
            }
            if (maxTargetCurve.Count <= 0)
            {
                throw new ArgumentException("target curve empty", "maxTargetCurve");
            }

            // Only frequencies present in both the audiogram and the target curve are written, and
            // only when the table has a matching key; all other points keep their earlier value.
            foreach (int frequency in Constants.SEEWALD_FREQUENCIES)
            {
                if (audiogram.ContainsKey(frequency))
                {
                    string key;
                    // Thresholds above 120 dB share the 120 row, so for example 130 dB at 1000 Hz
                    // gives the key "1000_120". Values at or below 120 give keys such as
                    // "1000_65", which hit the table only when the threshold converts to that
                    // exact string.
                    if (audiogram[frequency] > 120.0)
                    {
                        key = frequency + "_120";
                    }
                    else
                    {
                        key = frequency + "_" + audiogram[frequency];
                    }
                    if (Corrections.ExtendedSeewald.Table.ContainsKey(key) && maxTargetCurve.ContainsKey(frequency))
                    {
                        maxTargetCurve[frequency] = Convert.ToDouble((Corrections.ExtendedSeewald.Table[key]));
                    }
                }
            }
        }

        /// <summary>
        /// This method converts a compression ratio curve.
        /// </summary>
        /// <param name="curveToConvertFromSpeech">The curve to convert from speech.</param>
        /// <param name="compressionRatios">The compression ratios.</param>
        /// <param name="inputLevel">The input level.</param>
        /// <param name="tatraCorrections">The tatra corrections.</param>
        internal virtual void ConvertCompressionSpeechCurveToSinusoid(
            SortedList<int, double> curveToConvertFromSpeech, IDictionary<int, double> compressionRatios,
            int inputLevel, TatraCorrections tatraCorrections)
        {
            //LTASS in 1/3 octaves
            Curve speech = tatraCorrections.GetSpeechLTASSInThirdOctaves(inputLevel);
            // The long-term speech spectrum is resampled onto the compression-ratio frequencies so
            // that every key used below exists in it.
            speech = Curve.SpectralConvert(speech, compressionRatios.Keys.ToArray());

            foreach (var key in compressionRatios.Keys)
            {
                // Shifts the value by the compression-scaled difference between the pure-tone
                // level and the speech level. For example, input 65, speech 55 and ratio 2 add 5
                // dB. The curve being converted must contain every compression-ratio key.
                curveToConvertFromSpeech[key] = curveToConvertFromSpeech[key] +
                                                ((inputLevel - speech[key]) / compressionRatios[key]);
            }
        }

        /// <summary>
        /// Gets the applied input signal.
        /// </summary>
        /// <param name="inputLevel">The input level.</param>
        /// <param name="tatraCorrections">The tatra corrections.</param>
        internal virtual Curve GetAppliedInputSignal(int inputLevel, TatraCorrections tatraCorrections)
        {
            if (TargetInputs == null)
            {
                throw new AudiologyException("Target inputs should not be null, make sure you have instanced the target properly");
            }
            if (TargetInputs.InputStimulus == InputStimulus.Speech)
            {
                return tatraCorrections.GetSpeechLTASSInThirdOctaves(inputLevel);
            }
            else
            {
                // Pure-tone input is flat: every default frequency gets the same input level.
                var curve = new Curve(Constants.DEFAULT_FREQUENCIES);
                curve.SetAllTo(inputLevel);
                return curve;
            }
        }

        /// <summary>
        /// Applies the style corrections.
        /// </summary>
        /// <param name="curveToCorrect">The curve to correct.</param>
        /// <param name="style">The style.</param>
        internal virtual void ApplyStyleCorrections(Curve curveToCorrect, Style style)
        {
        }

        /// <summary>
        /// Applies the roll off.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="fittingFormula">The fitting formula.</param>
        internal void ApplyRollOff(Curve curve, FittingFormula fittingFormula)
        {
            var c = new CurveData();
            // Requires the audiogram to contain 4000 Hz, because the roll-off is driven by the
            // threshold at that frequency.
            c.ApplyHighFrequencyRollOff(fittingFormula, Convert.ToDouble(TargetInputs.Audiogram[4000]), curve);
        }

        /// <summary>
        /// Applies the rof off in insertion gain.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="fittingFormula">The fitting formula.</param>
        internal void ApplyRoffOffInInsertionGain(Curve curve, FittingFormula fittingFormula)
        {
            var c = new CurveData();
            c.ApplyHighFrequencyRollOffUsingInsertionGain(fittingFormula, curve, TargetInputs.ApplySteepHighFrequencyRollOff);
        }

        /// <summary>
        /// Applies the rollOff correction used by REIG.
        /// </summary>
        /// <param name="curve">The curve to have the rollOff applied.</param>
        /// <param name="tatraTransformations">The tatra transformation instance with one or greater target inputs.</param>
        internal void AppyREIGCorrection(Curve curve, TatraTransformations tatraTransformations)
        {
            int[] frequencyKeys = curve.Keys.ToArray();

            // The broadband input at the curve's constant input level is resampled onto this
            // curve's own frequencies, so the per-key sums below line up.
            var maxPowerOutput = Curve.SpectralConvert(tatraTransformations.GetBroadbandInput3rdOctave(
            (int)curve.ConstantInput, FittingFormula), frequencyKeys);

            var rollOff = Curve.SpectralConvert(GetREUGCurve(), frequencyKeys);

            foreach (var key in frequencyKeys)
            {
                // Acts as a floor. Each point is raised to at least input plus REUG, and is never
                // lowered.
                curve[key] = Math.Max(curve[key], maxPowerOutput[key] + rollOff[key]);
            }
        }

        /// <summary>
        /// Applies the bin correction to the curve.
        /// </summary>
        /// <param name="curve">The curve.</param>
        internal void ApplyBinCorrection(Curve curve)
        {
            if (m_targetData.HasBinauralCorrection)
            {
                // Has an effect only after CalculateTarget has set HasBinauralCorrection.
                curve.SubtractCurve(m_targetInputs.BinauralCorrection);
            }
        }

        /// <summary>
        /// Applies the air bone gap to a curve.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="fittingFormula"> </param>
        internal void ApplyAirBoneGap(Curve curve, FittingFormula fittingFormula)
        {
            // A null curve, the Ototronix family, and the formulas listed below all leave the
            // curve unchanged.
            if (curve is null || m_targetInputs.ProductFamily.IsOtotronixProductFamily())
                return;

            switch (fittingFormula)
            {
                case FittingFormula.DSL_V5: case FittingFormula.NAL_NL2: case FittingFormula.Sonic: return;                  
            }
            
            // Bone data must exist and must be valid at 500, 1000, 2000 and 4000 Hz; otherwise no
            // gap is applied.
            if (m_targetInputs.BoneThreshHolds == null)
                return;

            if (m_targetInputs.BoneThreshHolds.CountOfValid == 0)
                return;

            if (!ValidBoneThresholdDataAtRequiredFrequencies(m_targetInputs.BoneThreshHolds))
                return;

            var interoplatedAudiogram = m_targetInputs.Audiogram.CloneCurve();
            if(interoplatedAudiogram == null)
                return;

            // The gap is air minus bone, worked on a clone so that the patient audiogram is not
            // changed. Both curves must contain 250 and 500 Hz for the next check.
            var airBoneDiff = interoplatedAudiogram.SubtractCurve(m_targetInputs.BoneThreshHolds);

            // The 250 Hz gap is raised to at least the 500 Hz gap, so a small low-frequency
            // reading does not narrow the range.
            if (airBoneDiff[500] > airBoneDiff[250])
            {
                airBoneDiff[250] = airBoneDiff[500];
            }

            var startIndexHighest = airBoneDiff.Count - 1;
            var endIndexHighest = startIndexHighest;

            //find the highest frequency with a diff of at least 15db
            while (endIndexHighest > 0 && airBoneDiff.GetByIndex(endIndexHighest) < 15)
            {
                endIndexHighest--;
            }

            var startIndexLowest = 0;
            //find the lowest frequency with a diff of at least 15db
            while (startIndexLowest < startIndexHighest && airBoneDiff.GetByIndex(startIndexLowest) < 15)
            {
                startIndexLowest++;
            }

            var highestFrequency = airBoneDiff.GetKey(endIndexHighest);
            var lowestFrequency = airBoneDiff.GetKey(startIndexLowest);

            // When several points span the range, the points between the lowest and highest 15 dB
            // gap are filled in by interpolation.
            if (startIndexLowest < endIndexHighest)
            {
                for (var i = startIndexLowest; i <= endIndexHighest; i++)
                {
                    airBoneDiff.InterpolateAt(airBoneDiff.GetKey(i));
                }
            }

            // When the gap covers a single frequency the curve does not have, that gap value is
            // moved to the nearest curve frequency, so the range still hits a point on the curve.
            if (startIndexLowest == endIndexHighest && !curve.Keys.Contains(lowestFrequency))
            {
                var closetFrequency = curve.GetClosestFrequency(lowestFrequency);
                if (airBoneDiff.ContainsKey(closetFrequency))
                {
                    airBoneDiff[closetFrequency] = airBoneDiff[lowestFrequency];
                }
                else
                {
                    airBoneDiff.Add(closetFrequency, airBoneDiff[lowestFrequency]);    
                }
                highestFrequency = closetFrequency;
                lowestFrequency = closetFrequency;
            }
            var interoplationKeys = curve.Keys.ToArray().Where(key => key >= lowestFrequency && key <= highestFrequency).ToArray();

            var airBoneCurve = new Curve(interoplationKeys);

            foreach (var frequency in interoplationKeys.Where(key => airBoneDiff.ContainsKey(key)))
            {
                airBoneCurve[frequency] = airBoneDiff[frequency];
            }

            // Nothing is applied when no curve key inside the range carries a gap value.
            if (airBoneCurve.CountOfValid == 0)
                return;

            airBoneCurve.InterpolateMissingUsingLog10();

            var adjKeys =
                curve.Keys.ToArray().Where(k => k >= airBoneCurve.Keys.First() && k <= airBoneCurve.Keys.Last()).ToArray();

            // Only a percentage of the gap is added. For example, a 30 dB gap at 50 percent adds
            // 15 dB. Points below 15 dB and unset points (-32767) are skipped.
            var airBonePercentage = m_targetInputs.AirBoneGapPercent/100.0;
            foreach (var frequency in adjKeys.Where(key => airBoneCurve[key] >= 15).Where(key => curve[key] != Constants.INVALID_FREQUENCY_DOUBLE))
            {
                curve[frequency] +=  airBoneCurve[frequency] * airBonePercentage;
            }
        }

        private bool ValidBoneThresholdDataAtRequiredFrequencies(Curve boneThresholds)
        {
            // Bone thresholds must be present and set at all four of these frequencies.
            var required =  new[] {500, 1000, 2000, 4000};

            foreach (var freqkey in required)
            {
                if (!boneThresholds.ContainsKey(freqkey))
                {
                    return false;
                }
                if (boneThresholds[freqkey] == Constants.INVALID_FREQUENCY_DOUBLE)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the limit to target curve.
        /// </summary>
        /// <param name="curveToModifyWithLimit">The curve to modify with limit.</param>
        /// <param name="maxTargetCurve">The max targe curve.</param>
        internal virtual void ApplyLimitToTargetCurve(Curve curveToModifyWithLimit, Curve maxTargetCurve)
        {
            // Limits apply only for pure-tone stimulus with upper limits enforced, and never for
            // NALR_NFM_16.
            if (FittingFormula != FittingFormula.NALR_NFM_16 && TargetInputs.InputStimulus == InputStimulus.Pure &&
                TargetData.EnforceUpperLimits)
            {
                // When the target has more points than the limit curve, the limit is first copied
                // onto a wider key set (measured RECD, then custom RECD, then its own keys) so
                // every target point has a bound.
                if (curveToModifyWithLimit.Count > maxTargetCurve.Count)
                {
                    //we need to interpolate to extend the bounds our ybcl curve might not have the bounds that we are expecting
                    Curve interpolateTarget = null;
                    if (TargetInputs.UsingMeasuredRECDData)
                    {
                        interpolateTarget = new Curve(TargetInputs.MeasuredRECDCurve.TransferKeysOut());
                    }
                    else if(TargetInputs.CustomRecdCurve != null)
                    {
                        interpolateTarget = new Curve(TargetInputs.CustomRecdCurve.TransferKeysOut());
                    }
                    else
                    {
                        interpolateTarget = new Curve(maxTargetCurve.TransferKeysOut());
                    }
                    interpolateTarget.Copy(maxTargetCurve, InterpolationType.UseLog10Interpolation);
                    curveToModifyWithLimit.LimitBy(interpolateTarget);
                }
                else
                {
                    curveToModifyWithLimit.LimitBy(maxTargetCurve);
                }
            }
        }

        /// <summary>
        /// Calculates the target.
        /// </summary>
        /// <param name="targetInput">The target input.</param>
        /// <param name="targetData">The target data.</param>
        /// <param name="fittingRuleGenerator">The fittingRule generator.</param>
        internal virtual void CalculateTarget(TargetInputs targetInput, TargetData targetData,
                                                     IFittingRuleGeneration fittingRuleGenerator)
        {
            if (fittingRuleGenerator == null)
            {
                throw new ArgumentNullException("fittingRuleGenerator");
            }

            // These must be set before CalculateMaxTarget and CalculateFormula, because both read
            // them.
            TargetData = targetData;
            TargetInputs = targetInput;
            _fittingRuleGenerator = fittingRuleGenerator;

            // The max target is built before the formula runs, so later limiting can use it.
            CalculateMaxTarget();

            CalculateFormula();

            // The Pelvitix prescription never sets the binaural flag.
            if (FittingFormula == FittingFormula.PelvitixPrescription)
            {
                return;
            }

            ApplyBinauralCorrection();
        }

        /// <summary>
        /// Gets the MLE curve.
        /// </summary>
        /// <returns></returns>
        internal virtual Curve GetMLECurve()
        {
            return _fittingRuleGenerator.Transformations.CorrectAudilogyCurveUsingMLE(GetAudiologyMetadata());
        }

        /// <summary>
        /// Gets the RECD curve.
        /// </summary>
        /// <returns></returns>
        internal virtual Curve GetRECDCurve()
        {
            return _fittingRuleGenerator.Transformations.CorrectAudilogyCurveUsingRECD(GetAudiologyMetadata());
        }

        /// <summary>
        /// Gets the REUG curve.
        /// </summary>
        internal virtual Curve GetREUGCurve()
        {
            if (FittingFormula == FittingFormula.DSL_V5)
            {
                // The returned value is discarded. A custom REUG curve is used only when the
                // procedure is CustomRecd.
                Corrections.GetReugType(TargetInputs.AcousticTransformProcedureForREUG);
                if (TargetInputs.CustomReugCurve != null &&
                      TargetInputs.AcousticTransformProcedureForREUG == Acoustic_Transform_Procedures.CustomRecd)
                {
                    return TargetInputs.CustomReugCurve;
                }
                return _fittingRuleGenerator.Transformations.CorrectAudilogyCurveUsingREUG(GetAudiologyMetadata());
            }
            return this._fittingRuleGenerator.Transformations.CorrectAudilogyCurveUsingREUG(GetAudiologyMetadata());
        }
        
        private void CalculateMaxTarget()
        {
            // Works on a clone of the stored max-level curve, then stores the result back at the
            // end.
            var maxTargetCurve = m_targetData.GetTargetCurve(Constants.MAX_LEVEL_INDEX).CloneCurve();

            if (maxTargetCurve == null)
                throw new AudiologyException("Max target curve must not be null");

            maxTargetCurve.ConstantInput = 90;
            // Every point starts unset (-32767) at 90 dB SPL input. Sources below overwrite only
            // the points they have.
            maxTargetCurve.SetAllTo(Constants.INVALID_FREQUENCY_DOUBLE);

            // At least two measured UCL points are needed to use them; they are then converted to
            // SPL using RETSPL, and also RECD when an IEC 711 coupler is used.
            if (m_targetInputs.MeasuredUCL != null && m_targetInputs.MeasuredUCL.CountOfValid >= 2)
            {
                var markedConvertedUCLs = m_targetInputs.MeasuredUCL.CloneCurve();
                if (markedConvertedUCLs != null)
                {
                    _fittingRuleGenerator.Transformations.InterpolateMissing(markedConvertedUCLs);   
                    markedConvertedUCLs.AddCurve(Corrections.RetsplData.Value);
                    if (m_targetInputs.Coupler == Coupler.HA_IEC711)
                    {
                        markedConvertedUCLs.AddCurve(GetRECDCurve());
                    }
                    markedConvertedUCLs.ConstantInput = 90; //Max target curve is in SPL
                    maxTargetCurve = markedConvertedUCLs;    
                }
            }
            else if (TargetInputs.ProductFamily.ToFirmware() == Firmware.Seewald && m_fittingRule != FittingFormula.DSL_V5)
            {
                var audiogram = TargetInputs.Audiogram.CloneCurve();
                _fittingRuleGenerator.Transformations.InterpolateMissing(audiogram);
                CalculateSeewaldMaxTarget(audiogram, maxTargetCurve);

                if (TargetInputs.Coupler == Coupler.Real_Ear)
                    maxTargetCurve.SubtractCurve(GetRECDCurve());
            }
            else //us the model predicted earCanalOutput for max target
            {
                // Any measured UCL points (fewer than two here) are replaced by unset values, so
                // the model prediction is used instead.
                if (m_targetInputs.MeasuredUCL != null && m_targetInputs.MeasuredUCL.CountOfValid > 0)
                {
                    var uclThresholds = new Curve( m_targetInputs.MeasuredUCL.Keys.ToArray() );
                    uclThresholds.SetAllTo(Constants.INVALID_FREQUENCY_DOUBLE);
                    m_targetInputs.UCLThreadHolds = uclThresholds;
                }
                var fittingRuleUCL = Target.GetUCLThresholdsInternal(this.TargetInputs.Coupler, this.TargetInputs,
                                                                     this.FittingFormula,
                                                                     this._fittingRuleGenerator.Transformations);

                foreach (var frequencyKey in maxTargetCurve.Keys.ToArray())
                {
                    if (fittingRuleUCL.ContainsKey(frequencyKey))
                    {
                        maxTargetCurve[frequencyKey] = fittingRuleUCL[frequencyKey];
                    }
                }
            }
            
            _fittingRuleGenerator.Transformations.InterpolateMissing(maxTargetCurve);

            var uclOffset = GetUCLOffset(m_fittingRule);

            // Adds headroom only for wideband OCL: 0 dB for NAL2 and the DSL rules, 12 dB for
            // NALR_NFM_16, and 6 dB for all others.
            maxTargetCurve.AddCurve(uclOffset); //add some headroom

            m_targetData.SetTargetCurve(Constants.MAX_LEVEL_INDEX, maxTargetCurve);
        }

        private double GetUCLOffset(FittingFormula fittingFormula)
        {
            if (!TargetInputs.IsWidebandOCL)
                return 0.0;

            switch (fittingFormula)
            {
                case FittingFormula.NAL2:
                case FittingFormula.DSL_I_O:
                case FittingFormula.DSL_V5:
                    return 0.0;
                case FittingFormula.NALR_NFM_16:
                    return 12.0;
                default:
                    return 6.0;
            }
        }

        /// <summary>
        /// Applies the binaural correction.
        /// </summary>
        private void ApplyBinauralCorrection()
        {
            // Only sets the flag; the subtraction happens in ApplyBinCorrection.
            if (m_targetInputs.UsingBinCorretion)
            {
                m_targetData.HasBinauralCorrection = true;
            }
        }
    }
}
