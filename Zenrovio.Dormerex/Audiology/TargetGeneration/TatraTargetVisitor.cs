using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Nl1Wrapper;
using Zenrovio.Dormerex.Audiology.NL2Wrapper;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// The target generator of the Tatra (Topaz) firmware products. Every rule's targets are stored
    /// as real-ear insertion gains on the default frequencies, one curve per input level: NAL-NL1
    /// and its e-STAT and Greener variants from the NAL-NL1 engine, NAL-NL2 and SHA from the NAL-NL2
    /// engine, DSL v5 from the DSL engine (and the partner product's rule from the DSL engine on
    /// the bone conduction thresholds), the music rule from NAL-NL1 with the music offsets, and the
    /// linear rules from their own formulas. Competitor rules are left to the competitive fit
    /// generator.
    /// </summary>
    internal class TatraTargetVisitor : IFittingRuleGeneration
    {
        private const int NAL_NODATA = 999;
        private const int NAL_NUMBER_OF_FREQUENCIES = 9;
        private const int NAL_THIRD_OCTAVE_FREQ_COUNT = 19;
        private const int NAL_MAX_REASONABLE_TARGET = 200;

        /// <summary>
        /// The NAL engines split the 19 third octaves into at most 18 channels; an aid with more
        /// channels is prescribed for 18.
        /// </summary>
        private const int NAL_MAX_CHANNELS = NAL_THIRD_OCTAVE_FREQ_COUNT - 1;

        /// <summary>
        /// The NL2 engine decides adult or child from the birth date.
        /// </summary>
        private const int NL2_ADULT_CHILD_FROM_AGE = 2;

        private readonly TatraTransformations _tatraTransformations;
        private readonly IFrequencySetProvider _frequencySetProvider;

        /// <summary>
        /// The rule whose target is being generated, for the additional corrections the rule calls
        /// back with.
        /// </summary>
        private FittingRule _currentRule;

        public TatraTargetVisitor(IFrequencySetProvider frequencySetProvider)
        {
            _frequencySetProvider = frequencySetProvider;
            _tatraTransformations = new TatraTransformations(frequencySetProvider);
        }

        public TransformationBase Transformations
        {
            get { return _tatraTransformations; }
        }

        public bool EnforceUpperLimitsForNAL_R
        {
            get { return true; }
        }

        #region NAL

        /// <summary>
        /// NAL-NL1 and the rules built on it: the NAL-NL1 insertion gain per input level, then the
        /// rule's additional corrections (e-STAT offsets, the Greener average with NAL-R) and its
        /// style corrections.
        /// </summary>
        public virtual void GenerateTarget(NALNonLinearRule nalNonLinear)
        {
            _currentRule = nalNonLinear;
            PrepareNonLinear(nalNonLinear);

            int index = 0;
            foreach (int level in nalNonLinear.TargetInputs.InputLevels)
            {
                Curve insertionGain = NalNonLinear1InsertionGain(nalNonLinear.TargetInputs, level);
                nalNonLinear.AdditionalCorrections(insertionGain, level);
                nalNonLinear.ApplyStyleCorrections(insertionGain, nalNonLinear.TargetInputs.Style);
                nalNonLinear.TargetData.SetTargetCurve(index, insertionGain);
                index++;
            }
        }

        /// <summary>
        /// NAL-NL2 and SHA: the NAL-NL2 insertion gain per input level.
        /// </summary>
        public virtual void GenerateTarget(NALNonLinear2Rule nalNonLinear2)
        {
            _currentRule = nalNonLinear2;
            PrepareNonLinear(nalNonLinear2);

            TargetInputs inputs = nalNonLinear2.TargetInputs;
            NalNonLinear2.SetAdultChild(NL2_ADULT_CHILD_FROM_AGE, Corrections.GetNALBirthDate(inputs.BirthDate));
            NalNonLinear2.SetGender((int)inputs.Gender);

            double[] air = ToNalThresholds(inputs.Audiogram).Select(value => (double)value).ToArray();
            double[] bone = ToNalThresholds(BoneOrAir(inputs)).Select(value => (double)value).ToArray();
            double[] otherAir = ToNalThresholds(inputs.OtherSideAudiogram ?? inputs.Audiogram).Select(value => (double)value).ToArray();
            int channels = Math.Min(NAL_MAX_CHANNELS, Math.Max(1, inputs.Channels));

            var crossOvers = new double[NAL_THIRD_OCTAVE_FREQ_COUNT];
            var frequencyInChannel = new int[NAL_THIRD_OCTAVE_FREQ_COUNT];
            NalNonLinear2.CrossOverFrequencies_NL2(crossOvers, channels, air, bone, frequencyInChannel);
            NalNonLinear2.setBWC(channels, crossOvers);

            int index = 0;
            foreach (int level in inputs.InputLevels)
            {
                var gain = new double[NAL_THIRD_OCTAVE_FREQ_COUNT];
                NalNonLinear2.RealEarInsertionGain_NL2(gain, air, bone, level, (int)inputs.Limiting, channels,
                    (int)inputs.Directionality, (int)inputs.MicLocation, otherAir, NumberOfAids(inputs));
                Curve insertionGain = NalGainOnDefaultFrequencies(gain, level);
                nalNonLinear2.ApplyStyleCorrections(insertionGain, inputs.Style);
                nalNonLinear2.TargetData.SetTargetCurve(index, insertionGain);
                index++;
            }
        }

        /// <summary>
        /// The e-STAT (Zenrovio NAL-NL1) correction: the e-STAT offsets for the input level.
        /// </summary>
        public virtual void AdditionalNalNonLinearZenrovioCorrections(Curve realEarInsertionGain, int level, TargetInputs targetInputs)
        {
            Curve offset = eSTATOffset(_currentRule, level, realEarInsertionGain);
            realEarInsertionGain.AddCurve(offset);
        }

        /// <summary>
        /// The Greener correction: each point becomes the mean of the NAL-NL1 and NAL-R insertion
        /// gains, and the air-bone gap is applied as for NAL-R.
        /// </summary>
        public virtual void AdditionalGreenerCorrections(Greener greenerRule, Curve realEarInsertionGain, int level)
        {
            var nalR = new Curve(realEarInsertionGain.Keys.ToArray());
            Nal2Rule.CalculateNALRREIG(InterpolatedAudiogram(greenerRule.TargetInputs), nalR);
            nalR.InterpolateMissingUsingLog10();
            foreach (int frequency in realEarInsertionGain.Keys.ToArray())
            {
                if (realEarInsertionGain[frequency] != Constants.UNUSED_DATA && nalR[frequency] != Constants.UNUSED_DATA)
                {
                    realEarInsertionGain[frequency] = (realEarInsertionGain[frequency] + nalR[frequency]) / 2;
                }
            }
            greenerRule.ApplyAirBoneGap(realEarInsertionGain, FittingFormula.Nal);
        }

        /// <summary>
        /// The e-STAT offsets (dB) for an input level on the insertion gain's frequencies: the
        /// binaural table when a binaural correction is used, else the monaural one.
        /// </summary>
        protected virtual Curve eSTATOffset(FittingRule fittingRule, int currentInputLevel, Curve insertionGain)
        {
            AudiologyMetadata metadata = fittingRule.GetAudiologyMetadata();
            int[] keys = insertionGain.Keys.ToArray();
            var curveData = new CurveData();
            return fittingRule.TargetInputs.UsingBinCorretion
                ? curveData.Get_eSTATOffset_B(metadata, currentInputLevel, keys)
                : curveData.Get_eSTATOffset_M(metadata, currentInputLevel, keys);
        }

        /// <summary>
        /// The music rule: the NAL-NL1 insertion gain with the music offsets for the input level
        /// (binaural or monaural).
        /// </summary>
        public virtual void GenerateTarget(MusicZenrovioRule music)
        {
            _currentRule = music;
            PrepareNonLinear(music);

            AudiologyMetadata metadata = music.GetAudiologyMetadata();
            var curveData = new CurveData();
            int index = 0;
            foreach (int level in music.TargetInputs.InputLevels)
            {
                Curve insertionGain = NalNonLinear1InsertionGain(music.TargetInputs, level);
                int[] keys = insertionGain.Keys.ToArray();
                Curve offset = music.TargetInputs.UsingBinCorretion
                    ? curveData.Get_MusicTargetOffset_B(metadata, level, keys)
                    : curveData.Get_MusicTargetOffset_M(metadata, level, keys);
                insertionGain.AddCurve(offset);
                music.ApplyStyleCorrections(insertionGain, music.TargetInputs.Style);
                music.TargetData.SetTargetCurve(index, insertionGain);
                index++;
            }
        }

        #endregion

        #region DSL

        /// <summary>
        /// DSL v5: the DSL engine's real-ear aided response per input level turned into insertion
        /// gain with the rule's REUG, with the engine's ear-to-coupler transform kept per level and
        /// its channel compression ratios, UCLs and thresholds stored.
        /// </summary>
        public virtual void GenerateTarget(Dslio5Rule dsl5Rule)
        {
            _currentRule = dsl5Rule;
            TargetInputs inputs = dsl5Rule.TargetInputs;
            inputs.NativeInputStimulus = InputStimulus.Speech;
            inputs.NativeTargetMode = TargetMode.Gain;

            DSLIOWrapper.DslioMain dsl = inputs.DSLv5Wrapper;
            dsl5Rule.TargetData.Tereo = new Dictionary<int, Curve>();
            dsl5Rule.SetDSLInputData(dsl, Transformations);

            if (inputs.Audiogram.CountOfValid >= 2)
            {
                StoreDslTargets(dsl5Rule, dsl, dsl5Rule.GetREUGCurve());
                dsl5Rule.RawCompressionRatios = Curve.ConvertFromSortedList(dsl.GetRawCompressionThresholds());
                dsl5Rule.TargetData.CompressionRatios = dsl5Rule.RawCompressionRatios.CloneCurve();
            }
            dsl5Rule.SetUCLsAndThresholdsFromDSL(dsl, inputs.Coupler);
            SetNonLinearFlags(dsl5Rule);
        }

        /// <summary>
        /// The partner product's rule (a bone conduction device): the DSL engine fits the range
        /// above the bone conduction thresholds, which the device drives directly, so no ear canal
        /// transform (RECD) applies.
        /// </summary>
        public virtual void GenerateTarget(PelvitixRule pelvitix)
        {
            _currentRule = pelvitix;
            TargetInputs inputs = pelvitix.TargetInputs;
            inputs.NativeInputStimulus = InputStimulus.Speech;
            inputs.NativeTargetMode = TargetMode.Gain;

            Curve bone = BoneOrAir(inputs).ValidDataPointCurve();
            var dsl = new DSLIOWrapper.DslioMain();
            int ageInMonths = Corrections.GetDSLIOAge(DateTime.Now, inputs.BirthDate);
            dsl.SetHearinAidStyle(Corrections.GetDSLHearingAidStyle(inputs.Style));
            dsl.SetClientType((int)Dslio5Rule.DSLClientType(ageInMonths));
            dsl.SetAgeInMonths(Math.Max(ageInMonths, 1));
            dsl.SetBinaural(false);
            dsl.SetCircuitType((int)Circuit_Type.WDRC);
            dsl.SetThresholdCurve(bone);
            dsl.SetCustomRECDCurve(new Curve(DSLIOWrapper.DslioData.Frequencies, DSLIOWrapper.DslioData.Frequencies.Select(f => 0.0).ToArray()));
            dsl.SetChannelSize(_tatraTransformations.GetDSLChannelCrossOverFrequencies.Length + 1);
            dsl.AddCutOffFrequencies(_tatraTransformations.GetDSLChannelCrossOverFrequencies);

            pelvitix.TargetData.Tereo = new Dictionary<int, Curve>();
            if (bone.CountOfValid >= 2)
            {
                Curve reug = Curve.ConvertFromSortedList(dsl.GetReugCurve(ageInMonths, Corrections.GetDSLHearingAidStyle(inputs.Style), (int)Acoustic_Transform_Procedures.HA2_TIP));
                StoreDslTargets(pelvitix, dsl, reug);
                pelvitix.TargetData.CompressionRatios = Curve.ConvertFromSortedList(dsl.GetRawCompressionThresholds());
            }
            SetNonLinearFlags(pelvitix);
        }

        private void StoreDslTargets(FittingRule rule, DSLIOWrapper.DslioMain dsl, Curve reug)
        {
            int index = 0;
            foreach (int level in rule.TargetInputs.InputLevels)
            {
                Curve rear = Curve.ConvertFromSortedList(dsl.CalculateTarget(level));
                rule.TargetData.Tereo[level] = OnDefaultFrequencies(Curve.ConvertFromSortedList(dsl.GetTereoCorrectionsCurve()));

                Curve reugOnTarget = Curve.SpectralConvert(reug, rear.Keys.ToArray());
                Curve inputs = new Curve(rear.Keys.ToArray());
                inputs.SetAllTo(level);
                Curve insertionGain = OnDefaultFrequencies(Transformations.Convert_Real_Ear_Aided_Response_To_Real_Ear_Insertion_Gain(rear, inputs, reugOnTarget));
                insertionGain.ConstantInput = level;
                insertionGain.Inputs.SetAllTo(level);
                rule.ApplyStyleCorrections(insertionGain, rule.TargetInputs.Style);
                rule.TargetData.SetTargetCurve(index, insertionGain);
                index++;
            }
        }

        #endregion

        #region Competitor rules

        public virtual void GenerateTarget(PhonakNonLinearRule phonak)
        {
            throw new AudiologyException("The Tatra target generator does not generate the competitive " + phonak.FittingFormula + " targets");
        }

        public virtual void GenerateTarget(IntellifitRule rule)
        {
            throw new AudiologyException("The Tatra target generator has no formula for the " + rule.FittingFormula + " targets");
        }

        public virtual void GenerateTarget(MaxAIRule rule)
        {
            throw new AudiologyException("The Tatra target generator has no formula for the " + rule.FittingFormula + " targets");
        }

        #endregion

        #region Linear

        /// <summary>
        /// A linear rule: its gain from the interpolated audiogram, the same curve at every input
        /// level (input 50 dB).
        /// </summary>
        public virtual void GenerateTarget(LinearFittingRule rule)
        {
            _currentRule = rule;
            Curve audiogram = InterpolatedAudiogram(rule.TargetInputs);

            var linearTarget = new Curve(Constants.DEFAULT_FREQUENCIES);
            rule.CalculateLinearTarget(audiogram, linearTarget);
            linearTarget.ConstantInput = 50;
            linearTarget.Inputs.SetAllTo(50);

            Curve target = Transformations.InterpolateLinearTarget(linearTarget);
            Transformations.InterpolateMissing(target);
            AdditionalLinearFormulaCorrections(target, rule);

            rule.TargetData.SetTargetCurve(Constants.SOFT_LEVEL_INDEX, target.CloneCurve());
            rule.TargetData.SetTargetCurve(Constants.AVERAGE_LEVEL_INDEX, target.CloneCurve());
            rule.TargetData.SetTargetCurve(Constants.LOUD_LEVEL_INDEX, target.CloneCurve());
            rule.TargetData.CanInterpolate = false;
            rule.TargetData.IsLinear = true;
        }

        /// <summary>
        /// A linear target keeps its formula's gain on Tatra products.
        /// </summary>
        public virtual void AdditionalLinearFormulaCorrections(Curve realEarInsertionGain, LinearFittingRule linearFittingRule)
        {
        }

        #endregion

        #region Display

        /// <summary>
        /// The targets at each input level in the requested form (gain or output, coupler or real
        /// ear) on the display frequencies, with the air-bone gap and binaural correction applied
        /// for display.
        /// </summary>
        public virtual Curve[] GetDisplayCurves(TargetInputs targetInputs, TargetData targetData, FittingRule rule)
        {
            int[] displayFrequencies = Transformations.GetTargetDisplayFrequencies();
            var displayCurves = new Curve[targetData.TargetCurves.Length];
            int curveIndex = 0;
            foreach (int level in targetInputs.InputLevels)
            {
                Curve curve = DisplayTarget(level, rule);
                curve.InterpolateMissingUsingLog10();

                displayCurves[curveIndex] = new Curve(displayFrequencies);
                foreach (int frequency in displayFrequencies)
                {
                    if (curve.ContainsKey(frequency))
                    {
                        displayCurves[curveIndex][frequency] = curve[frequency];
                    }
                }
                Transformations.InterpolateMissing(displayCurves[curveIndex]);
                rule.ApplyAirBoneGap(displayCurves[curveIndex], rule.FittingFormula);
                rule.ApplyBinCorrection(displayCurves[curveIndex]);
                curveIndex++;
            }
            return displayCurves;
        }

        /// <summary>
        /// The maximum target on the display frequencies.
        /// </summary>
        public Curve AdjustMaxTargetCurve(Curve maxTargetCurve)
        {
            int[] frequencies = Transformations.GetTargetDisplayFrequencies();
            var curve = new Curve(frequencies);
            foreach (int frequency in frequencies)
            {
                curve[frequency] = maxTargetCurve[frequency];
            }
            return curve;
        }

        /// <summary>
        /// One input level's target in the requested form: the insertion gain (interpolated
        /// between the stored levels for a compression target) as ear canal output, converted to
        /// the coupler for any coupler but the real ear (and the insertion gain's Coupling),
        /// limited by the maximum target, and back to gain in gain mode (insertion gain in the
        /// ear).
        /// </summary>
        private Curve DisplayTarget(int inputLevel, FittingRule rule)
        {
            TargetData targetData = rule.TargetData;
            TargetInputs inputs = rule.TargetInputs;
            Curve curve = targetData.IsLinear
                ? targetData.GetTargetCurve(TargetData.InputLevelToTargetCurveIndex(inputLevel)).CloneCurve()
                : InterpolatedTarget(targetData, inputLevel);
            curve.Inputs.SetAllTo(inputLevel);
            curve.ConstantInput = inputLevel;

            Curve reug = Curve.SpectralConvert(rule.GetREUGCurve(), curve.Keys.ToArray());
            curve = curve.AddCurve(reug).AddCurve(inputLevel);

            bool inTheEar = inputs.Coupler == Coupler.RealEar || inputs.Coupler == Coupler.Coupling;
            if (!inTheEar)
            {
                // Ear canal to coupler: the DSL rules carry their own transform per level.
                Curve transform;
                if (targetData.Tereo != null && targetData.Tereo.TryGetValue(inputLevel, out transform))
                {
                    curve.SubtractCurve(Curve.SpectralConvert(transform, curve.Keys.ToArray()));
                }
                else
                {
                    curve.SubtractCurve(Curve.SpectralConvert(rule.GetRECDCurve(), curve.Keys.ToArray()))
                         .SubtractCurve(Curve.SpectralConvert(rule.GetMLECurve(), curve.Keys.ToArray()));
                }
                curve.InteroplateMissing();
            }

            rule.ApplyLimitToTargetCurve(curve, targetData.GetTargetCurve(Constants.MAX_LEVEL_INDEX));

            if (inputs.Mode == TargetMode.Gain)
            {
                curve.SubtractCurve(inputLevel);
                if (inTheEar)
                {
                    curve.SubtractCurve(reug);
                }
            }
            if (inputs.CouplerTargetType == CouplerTargetType.Custom || inputs.CouplerTargetType == CouplerTargetType.UseReserveGain)
            {
                curve.AddCurve(inputs.ReserveGain);
            }
            return curve;
        }

        /// <summary>
        /// The insertion gain at an input level from the stored soft, average and loud curves: on
        /// the line through the two levels around it (soft-average up to the average level,
        /// average-loud above), extended past the ends; a target that cannot be interpolated only
        /// answers at its own levels.
        /// </summary>
        private static Curve InterpolatedTarget(TargetData targetData, int inputLevel)
        {
            Curve soft = targetData.GetTargetCurve(Constants.SOFT_LEVEL_INDEX);
            Curve average = targetData.GetTargetCurve(Constants.AVERAGE_LEVEL_INDEX);
            Curve loud = targetData.GetTargetCurve(Constants.LOUD_LEVEL_INDEX);
            var output = new Curve(Constants.DEFAULT_FREQUENCIES);
            foreach (int frequency in Constants.DEFAULT_FREQUENCIES)
            {
                if (!soft.ContainsKey(frequency) || !average.ContainsKey(frequency) || !loud.ContainsKey(frequency))
                {
                    continue;
                }
                double softLevel = soft.Inputs.ContainsKey(frequency) ? soft.Inputs[frequency] : soft.ConstantInput;
                double averageLevel = average.Inputs.ContainsKey(frequency) ? average.Inputs[frequency] : average.ConstantInput;
                double loudLevel = loud.Inputs.ContainsKey(frequency) ? loud.Inputs[frequency] : loud.ConstantInput;
                if (!targetData.CanInterpolate)
                {
                    if (Corrections.SmartRound(softLevel) == inputLevel) output[frequency] = soft[frequency];
                    else if (Corrections.SmartRound(averageLevel) == inputLevel) output[frequency] = average[frequency];
                    else if (Corrections.SmartRound(loudLevel) == inputLevel) output[frequency] = loud[frequency];
                    continue;
                }
                output[frequency] = inputLevel > averageLevel && loud[frequency] != Constants.UNUSED_DATA
                    ? Line(averageLevel, average[frequency], loudLevel, loud[frequency], inputLevel)
                    : Line(softLevel, soft[frequency], averageLevel, average[frequency], inputLevel);
            }
            return output;
        }

        private static double Line(double input1, double output1, double input2, double output2, double input)
        {
            if (input1 == Constants.UNUSED_DATA || output1 == Constants.UNUSED_DATA || input2 == Constants.UNUSED_DATA
                || output2 == Constants.UNUSED_DATA || input1 == input2)
            {
                return Constants.UNUSED_DATA;
            }
            return output1 + (output2 - output1) * (input - input1) / (input2 - input1);
        }

        #endregion

        #region Helpers

        private static void PrepareNonLinear(FittingRule rule)
        {
            rule.TargetInputs.NativeInputStimulus = InputStimulus.Speech;
            rule.TargetInputs.NativeTargetMode = TargetMode.Gain;
            SetNonLinearFlags(rule);
        }

        private static void SetNonLinearFlags(FittingRule rule)
        {
            rule.TargetData.CanInterpolate = true;
            rule.TargetData.IsInputLevelSpecific = true;
            rule.TargetData.EnforceUpperLimits = false;
            rule.TargetData.IsLinear = false;
        }

        /// <summary>
        /// The NAL-NL1 insertion gain for an input level on the default frequencies, with the
        /// bandwidth corrections of the inputs' channels and wideband compression threshold.
        /// </summary>
        private static Curve NalNonLinear1InsertionGain(TargetInputs inputs, int level)
        {
            NalNonLinear.InitializeNL1();
            int[] air = ToNalThresholds(inputs.Audiogram);
            int[] bone = ToNalThresholds(BoneOrAir(inputs));
            int[] otherAir = ToNalThresholds(inputs.OtherSideAudiogram ?? inputs.Audiogram);
            int channels = Math.Min(NAL_MAX_CHANNELS, Math.Max(1, inputs.Channels));

            var frequencyInChannel = new int[NAL_THIRD_OCTAVE_FREQ_COUNT];
            double[] crossOvers = NalNonLinear.GetCrossOverFrequencies(channels, air, bone, frequencyInChannel);
            NalNonLinear.SetBandWidthCorrections(channels, crossOvers, inputs.WideBandCompressionThreshold);

            var gain = new double[NAL_THIRD_OCTAVE_FREQ_COUNT];
            NalNonLinear.RealEarInsertionGain(gain, air, bone, level, (int)inputs.Limiting, channels,
                (int)inputs.Directionality, (int)inputs.MicLocation, otherAir, NumberOfAids(inputs));
            return NalGainOnDefaultFrequencies(gain, level);
        }

        /// <summary>
        /// A NAL gain on the 19 third octaves (999 where it has none, negative gains at 0) on the
        /// default frequencies, with the input level recorded.
        /// </summary>
        private static Curve NalGainOnDefaultFrequencies(double[] gain, int level)
        {
            var thirdOctaves = new Curve(Constants.NALThirdOctaveFrequencies);
            for (int band = 0; band < NAL_THIRD_OCTAVE_FREQ_COUNT; band++)
            {
                thirdOctaves[Constants.NALThirdOctaveFrequencies[band]] = gain[band] >= NAL_NODATA || gain[band] > NAL_MAX_REASONABLE_TARGET
                    ? Constants.UNUSED_DATA
                    : Math.Max(0, gain[band]);
            }
            Curve insertionGain = OnDefaultFrequencies(thirdOctaves);
            insertionGain.ConstantInput = level;
            insertionGain.Inputs.SetAllTo(level);
            return insertionGain;
        }

        private static Curve OnDefaultFrequencies(Curve curve)
        {
            if (curve.CountOfValid == 0)
            {
                return new Curve(Constants.DEFAULT_FREQUENCIES);
            }
            var result = new Curve(Constants.DEFAULT_FREQUENCIES);
            result.TransferValuesIn(Constants.DEFAULT_FREQUENCIES,
                SpectralConverter.ConvertFrequencySet(curve.Keys.ToArray(), curve.Values.ToArray(), Constants.DEFAULT_FREQUENCIES,
                    ExtensionMethod.LogLinear, ExtensionMethod.LogLinear));
            return result;
        }

        /// <summary>
        /// A curve on the nine NAL audiogram frequencies in whole dB (999 everywhere when it has no value).
        /// </summary>
        private static int[] ToNalThresholds(Curve curve)
        {
            var nal = new Curve(Constants.NALFrequencies);
            nal.CopyNalThirdOctaveByIndex(curve.CloneCurve());
            if (nal.CountOfValid > 0)
            {
                // The engines take a threshold at every NAL frequency; gaps between and beyond the
                // measured ones are filled in log frequency.
                nal.InterpolateMissingUsingLog10();
            }
            var thresholds = new int[NAL_NUMBER_OF_FREQUENCIES];
            for (int i = 0; i < NAL_NUMBER_OF_FREQUENCIES; i++)
            {
                double value = nal[Constants.NALFrequencies[i]];
                thresholds[i] = value == Constants.UNUSED_DATA ? NAL_NODATA : (int)Corrections.SmartRound(value);
            }
            return thresholds;
        }

        /// <summary>
        /// The bone conduction thresholds, with the air conduction threshold where bone was not
        /// measured (no air-bone gap there).
        /// </summary>
        private static Curve BoneOrAir(TargetInputs inputs)
        {
            Curve bone = inputs.BoneThreshHolds.CloneCurve();
            foreach (int frequency in inputs.Audiogram.Keys)
            {
                double boneValue;
                if ((!bone.TryGetValue(frequency, out boneValue) || boneValue == Constants.UNUSED_DATA)
                    && inputs.Audiogram[frequency] != Constants.UNUSED_DATA)
                {
                    bone[frequency] = inputs.Audiogram[frequency];
                }
            }
            return bone;
        }

        private Curve InterpolatedAudiogram(TargetInputs inputs)
        {
            Curve audiogram = inputs.Audiogram.CloneCurve();
            Transformations.InterpolateMissing(audiogram);
            return audiogram;
        }

        private static int NumberOfAids(TargetInputs inputs)
        {
            return inputs.BinauralType == Binaural_Type.Binaural || inputs.BinauralType == Binaural_Type.BinauralCorrection ? 2 : 1;
        }

        #endregion
    }
}
