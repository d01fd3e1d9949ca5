namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;
    using Zenrovio.Framework;

    /// <summary>
    /// The transformations of the Roxo (Hydra) firmware products: eight compression channels, the
    /// NAL-style target frequencies up to 16 kHz, corrections from the curve data on the default
    /// frequencies and the Roxo target frequencies, and linear interpolation of gaps.
    /// </summary>
    public class RoxoTransformations : TransformationBase
    {
        /// <summary>
        /// The frequencies the Roxo targets are built on (the NAL-NL1 points with their half-octave
        /// midpoints up to 16 kHz).
        /// </summary>
        private static readonly int[] RoxoTargetFrequencies = { 125, 187, 250, 375, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000, 12000, 16000 };

        private static readonly int[] TargetDisplayFrequencies = { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

        /// <summary>
        /// The eight channels: the DSL compression thresholds (input band level, dB SPL) at the
        /// channel centres, and the seven crossovers between the channels.
        /// </summary>
        private static readonly int[] CompressionExpansionFrequencies = { 200, 500, 1250, 2250, 3250, 4250, 5250, 6750 };
        private static readonly double[] CompressionExpansionValues = { 49.13, 49.49, 48.41, 36.5, 31.51, 28.83, 26.93, 26.54 };
        private static readonly double[] ChannelCrossOverFrequencies = { 250, 750, 1750, 2750, 3750, 4750, 5750 };

        /// <summary>
        /// The overall level (dB SPL) the long-term average speech spectrum is given at.
        /// </summary>
        private const int SpeechReferenceLevel = 70;

        public RoxoTransformations(IFrequencySetProvider frequencySetProvider)
            : base(frequencySetProvider)
        {
        }

        /// <summary>
        /// The default curve frequencies and the Roxo target frequencies, the frequencies the
        /// corrections are given on.
        /// </summary>
        private static int[] CorrectionFrequencies
        {
            get { return Constants.DEFAULT_FREQUENCIES.Union(RoxoTargetFrequencies).OrderBy(f => f).ToArray(); }
        }

        public override Curve CreateHighResolutionCurveForCorrections()
        {
            return new Curve(CorrectionFrequencies);
        }

        public override Curve CreateLowResolutionCurveForDisplay()
        {
            return new Curve(TargetDisplayFrequencies);
        }

        public override Curve CreateCurveForInput()
        {
            return new Curve(Constants.DEFAULT_FREQUENCIES);
        }

        public override int[] GetTargetDisplayFrequencies()
        {
            return TargetDisplayFrequencies;
        }

        public override Verification_Signal VerificationSignal
        {
            get { return Verification_Signal.CARROT_BRSA; }
        }

        public override double[] GetDSL5CompressionExpansionValues
        {
            get { return CompressionExpansionValues; }
        }

        public override int[] GetDSL5CompressionExpansionFrequencies
        {
            get { return CompressionExpansionFrequencies; }
        }

        public override double[] GetDSLChannelCrossOverFrequencies
        {
            get { return ChannelCrossOverFrequencies; }
        }

        public override Curve CorrectAudilogyCurveUsingRECD(AudiologyMetadata config)
        {
            return new CurveData().GetRECDCurve(config, CorrectionFrequencies);
        }

        public override Curve CorrectAudilogyCurveUsingREUG(AudiologyMetadata config)
        {
            return new CurveData().GetREUGCurve(config, CorrectionFrequencies);
        }

        public override Curve CorrectAudilogyCurveUsingMLE(AudiologyMetadata config)
        {
            return new CurveData().GetConsolidatedMLECurve(config, CorrectionFrequencies);
        }

        /// <summary>
        /// A Roxo linear target already reaches the top of the default frequencies.
        /// </summary>
        public override Curve InterpolateLinearTarget(Curve curve)
        {
            return curve;
        }

        public override void InterpolateMissing(Curve curve)
        {
            curve.InteroplateMissing();
        }

        /// <summary>
        /// A linear sinusoid target turned into a speech target: each point is lowered by how far
        /// the speech in the instrument's channel there lies below the overall level. Points
        /// without a value (-32767) stay as they are; the curve is changed in place.
        /// </summary>
        public override Curve ConvertLinearTargetInSinusoidToSpeech(Curve sinusoid)
        {
            Curve offsets = GetSpeechOffsetsForAugmentedChannels();
            foreach (int frequency in sinusoid.Keys.ToArray())
            {
                if (sinusoid[frequency] != Constants.UNUSED_DATA)
                {
                    sinusoid[frequency] -= InterpolatedAt(offsets, frequency);
                }
            }
            return sinusoid;
        }

        /// <summary>
        /// How far (dB) the speech in each of the instrument's channels lies below the overall
        /// speech level, at the target display frequencies. A Roxo channel spans an octave, so its
        /// speech level is the power sum of the three third-octave bands around the frequency.
        /// </summary>
        public Curve GetSpeechOffsetsForAugmentedChannels()
        {
            Curve speech = TatraCorrections.AverageSpeechForDSL5;
            int[] speechFrequencies = speech.Keys.ToArray();
            double[] speechLevels = speech.Values.ToArray();
            double thirdOctave = Math.Pow(2, 1.0 / 3);

            var offsets = new Curve(TargetDisplayFrequencies);
            foreach (int frequency in TargetDisplayFrequencies)
            {
                int[] bands = { (int)Math.Round(frequency / thirdOctave), frequency, (int)Math.Round(frequency * thirdOctave) };
                double[] bandLevels = SpectralConverter.ConvertFrequencySet(speechFrequencies, speechLevels, bands,
                    ExtensionMethod.NearestNeighbor, ExtensionMethod.NearestNeighbor);
                double channelLevel = CurveCalculation.LinearToDB(bandLevels.Sum(level => CurveCalculation.DBtoLinear(level, 10)), 10);
                offsets[frequency] = SpeechReferenceLevel - channelLevel;
            }
            return offsets;
        }

        /// <summary>
        /// A compression target for a sinusoid at the curve's constant input level turned into the
        /// target for speech of that overall level. Each frequency's speech band lies below the
        /// overall level by its channel offset, and the target's input/output function (the gains
        /// of the soft, average and loud target curves at their input levels, extended past the
        /// ends) gives the band its own gain; the point moves by the band's level drop and the
        /// gain change, and stays under the maximum target. The gain change is the same in the
        /// coupler and the real ear, so the RECD, MLE and REUG the target was converted with do not
        /// enter; the measured or custom RECD flags only tell where those came from.
        /// </summary>
        public Curve ConvertCompressionTargetInSinusoidToSpeech(Curve curve, int[] inputLevels, bool usingMeasuredRecd, bool usingCustomRecd,
            Curve[] targetCurves, TargetMode mode, Coupler coupler, Curve recd, Curve mle, Curve reug, Curve maxTarget)
        {
            Curve offsets = GetSpeechOffsetsForAugmentedChannels();
            double level = curve.ConstantInput;
            var speech = new Curve(curve.Keys.ToArray());
            speech.ConstantInput = curve.ConstantInput;

            foreach (int frequency in curve.Keys.ToArray())
            {
                double value = curve[frequency];
                if (value == Constants.UNUSED_DATA)
                {
                    continue;
                }

                double offset = InterpolatedAt(offsets, frequency);
                double speechBandLevel = level - offset;
                double gainChange = GainAt(targetCurves, inputLevels, frequency, speechBandLevel) - GainAt(targetCurves, inputLevels, frequency, level);
                double result = value - offset + gainChange;

                double limit;
                if (maxTarget != null && maxTarget.TryGetValue(frequency, out limit) && limit != Constants.UNUSED_DATA)
                {
                    result = Math.Min(result, mode == TargetMode.Output ? limit : limit - speechBandLevel);
                }
                speech[frequency] = result;
            }
            return speech;
        }

        /// <summary>
        /// The gain the soft, average and loud target curves give at one frequency for an input
        /// level, along the straight lines between their input levels and beyond the ends.
        /// </summary>
        private static double GainAt(Curve[] targetCurves, int[] inputLevels, int frequency, double inputLevel)
        {
            var points = new List<KeyValuePair<double, double>>();
            for (int i = 0; i < inputLevels.Length && i < targetCurves.Length; i++)
            {
                double gain;
                if (targetCurves[i] != null && targetCurves[i].TryGetValue(frequency, out gain) && gain != Constants.UNUSED_DATA)
                {
                    points.Add(new KeyValuePair<double, double>(inputLevels[i], gain));
                }
            }
            points = points.OrderBy(point => point.Key).ToList();
            if (points.Count == 0)
            {
                return 0;
            }
            if (points.Count == 1)
            {
                return points[0].Value;
            }

            int segment = 0;
            while (segment < points.Count - 2 && inputLevel > points[segment + 1].Key)
            {
                segment++;
            }
            var low = points[segment];
            var high = points[segment + 1];
            if (high.Key == low.Key)
            {
                return low.Value;
            }
            return low.Value + (high.Value - low.Value) * (inputLevel - low.Key) / (high.Key - low.Key);
        }

        private static double InterpolatedAt(Curve curve, int frequency)
        {
            double value;
            if (curve.TryGetValue(frequency, out value))
            {
                return value;
            }
            return SpectralConverter.ConvertFrequencySet(curve.Keys.ToArray(), curve.Values.ToArray(), new[] { frequency },
                ExtensionMethod.NearestNeighbor, ExtensionMethod.NearestNeighbor)[0];
        }
    }
}
