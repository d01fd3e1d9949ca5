// Stand-in for the DSL[i/o] library's DSL v5 engine (DSLIOWrapper.DslioMain), third-party code that
// is not among the parts; the SDK's DSL v5 rule, Corrections, CurveData and Model call it.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology;

namespace DSLIOWrapper
{
    /// <summary>
    /// The DSL v5 engine: the wearer (age, client type, thresholds, UCLs, bone conduction), the
    /// acoustics (style, RECD and REUG procedures and custom curves, venting) and the instrument
    /// (channels, compression thresholds) are set first; CalculateTarget then gives the real-ear
    /// aided response target for speech at an overall input level, and the Get/Report methods give
    /// the transforms and the thresholds and UCLs in ear canal or coupler SPL. All curves are keyed
    /// by frequency (Hz); results are on the third octaves from 200 Hz to 8 kHz with the
    /// audiometric frequencies, and a level that cannot be worked out is -1000.
    /// </summary>
    public class DslioMain
    {
        /// <summary>
        /// The hearing aid styles SetHearinAidStyle, GetRecdCurve and GetFFtoMicCurve take.
        /// </summary>
        public const int StyleBte = DslioData.StyleBte;
        public const int StyleIte = DslioData.StyleIte;
        public const int StyleItc = DslioData.StyleItc;
        public const int StyleCic = DslioData.StyleCic;

        /// <summary>
        /// The overall speech level a linear circuit's gain is prescribed for (conversational
        /// speech).
        /// </summary>
        private const int LinearPrescriptionLevel = 65;

        /// <summary>
        /// The overall level of the soft speech the default compression thresholds sit at, so soft
        /// speech is still in the compression range.
        /// </summary>
        private const int DefaultCompressionThresholdLevel = 50;

        private int _style = StyleBte;
        private int _recdProcedure = (int)Acoustic_Transform_Procedures.AVERAGE;
        private int _reugProcedure = (int)Acoustic_Transform_Procedures.AVERAGE;
        private SortedList<int, double> _customRecd = new SortedList<int, double>();
        private SortedList<int, double> _customReug = new SortedList<int, double>();
        private int _verificationFormat;
        private int _transducer;
        private int _verificationSignal;
        private int _ventingSize;
        private int _clientType = (int)Client_Type.Pediatric;
        private int _ageInMonths = 1;
        private bool _binaural;
        private int _circuitType = 1;
        private bool _nHL;
        private SortedList<int, double> _thresholds = new SortedList<int, double>();
        private SortedList<int, double> _nHLToeHL;
        private SortedList<int, double> _ucl = new SortedList<int, double>();
        private SortedList<int, double> _boneConduction = new SortedList<int, double>();
        private int _channelSize = 1;
        private readonly List<double> _cutOffFrequencies = new List<double>();
        private SortedList<int, double> _compressionThresholds;

        #region Settings

        public void SetHearinAidStyle(int style)
        {
            _style = style;
        }

        public void SetAcousticTransformProceduresForRECD(int procedure)
        {
            _recdProcedure = procedure;
        }

        public void SetAcousticTransformProceduresForREUG(int procedure)
        {
            _reugProcedure = procedure;
        }

        /// <summary>
        /// The wearer's RECD (dB); an empty curve goes back to the predicted one.
        /// </summary>
        public void SetCustomRECDCurve(SortedList<int, double> recd)
        {
            _customRecd = Copy(recd);
        }

        /// <summary>
        /// The wearer's REUG (dB); an empty curve goes back to the typical one.
        /// </summary>
        public void SetCustomREUGCurve(SortedList<int, double> reug)
        {
            _customReug = Copy(reug);
        }

        public void SetVerificationFormat(int verificationFormat)
        {
            _verificationFormat = verificationFormat;
        }

        public void SetTransducer(int transducer)
        {
            _transducer = transducer;
        }

        public void SetVerificationSignal(int verificationSignal)
        {
            _verificationSignal = verificationSignal;
        }

        public void SetVentingSize(int ventingSize)
        {
            _ventingSize = ventingSize;
        }

        public void SetClientType(int clientType)
        {
            _clientType = clientType;
        }

        public void SetAgeInMonths(int ageInMonths)
        {
            _ageInMonths = ageInMonths;
        }

        public void SetBinaural(bool binaural)
        {
            _binaural = binaural;
        }

        /// <summary>
        /// 0 is a linear circuit, any other a wide dynamic range compressor.
        /// </summary>
        public void SetCircuitType(int circuitType)
        {
            _circuitType = circuitType;
        }

        /// <summary>
        /// True when the thresholds are ABR thresholds in dB nHL, which are corrected to dB eHL.
        /// </summary>
        public void SetnHL(bool nHL)
        {
            _nHL = nHL;
        }

        /// <summary>
        /// The air conduction thresholds (dB HL) at the measured frequencies.
        /// </summary>
        public void SetThresholdCurve(SortedList<int, double> thresholds)
        {
            _thresholds = Copy(thresholds);
        }

        /// <summary>
        /// The wearer's own nHL to eHL correction, used in place of the typical one.
        /// </summary>
        public void SetnHLToeHLConversionCurve(SortedList<int, double> conversion)
        {
            _nHLToeHL = Copy(conversion);
        }

        /// <summary>
        /// Measured uncomfortable levels (dB HL); frequencies without a valid one get the
        /// predicted UCL.
        /// </summary>
        public void SetUclCurve(SortedList<int, double> ucl)
        {
            _ucl = Copy(ucl);
        }

        /// <summary>
        /// Bone conduction thresholds (dB HL); a gap to the air thresholds adds gain.
        /// </summary>
        public void SetBoneConductionCurve(SortedList<int, double> boneConduction)
        {
            _boneConduction = Copy(boneConduction);
        }

        /// <summary>
        /// The number of channels; the cut-off frequencies added before are dropped.
        /// </summary>
        public void SetChannelSize(int channelSize)
        {
            _channelSize = Math.Max(1, channelSize);
            _cutOffFrequencies.Clear();
        }

        public void AddCutOffFrequencies(double[] cutOffFrequencies)
        {
            _cutOffFrequencies.AddRange(cutOffFrequencies);
            _cutOffFrequencies.Sort();
        }

        /// <summary>
        /// The compression threshold of each channel as an input band level (dB SPL), keyed by
        /// frequency; without it they sit at the band levels of soft speech.
        /// </summary>
        public void SetCompressionThresholds(SortedList<int, double> compressionThresholds)
        {
            _compressionThresholds = Copy(compressionThresholds);
        }

        #endregion

        #region Targets

        /// <summary>
        /// The real-ear aided response target (dB SPL in the ear canal) for speech at the given
        /// overall input level. Each frequency's value is the output of the speech band there,
        /// raised by the difference between the overall level and the band level, so that the
        /// target less the REUG less the overall level is the band's insertion gain.
        /// </summary>
        public SortedList<int, double> CalculateTarget(int inputLevel)
        {
            int[] frequencies = OutputFrequencies();
            Ear ear = BuildEar(_style, frequencies);
            double[] speech = DslioData.OnGrid(DslioData.Frequencies, DslioData.SpeechBandLevels(inputLevel), frequencies);
            double[] linearSpeech = DslioData.OnGrid(DslioData.Frequencies, DslioData.SpeechBandLevels(LinearPrescriptionLevel), frequencies);
            double[] compressionThresholds = CompressionThresholdsOn(frequencies);

            var target = new SortedList<int, double>(frequencies.Length);
            for (int i = 0; i < frequencies.Length; i++)
            {
                if (ear.Threshold[i] <= DslioData.NoData)
                {
                    target[frequencies[i]] = DslioData.NoData;
                    continue;
                }

                // The gain is prescribed at the input the circuit sets its gain for: a linear
                // circuit at conversational speech, a compressor at the band level but never below
                // its compression threshold (below it the gain stays the same).
                double prescribedInput = _circuitType == 0 ? linearSpeech[i] : Math.Max(speech[i], compressionThresholds[i]);
                double gain = Gain(ear, i, prescribedInput);

                double earInput = speech[i] + ear.Reug[i];
                double output = Math.Min(earInput + gain, ear.Ucl[i]);
                target[frequencies[i]] = output + (inputLevel - speech[i]);
            }
            return target;
        }

        /// <summary>
        /// The compression ratio of each channel, keyed by the channel's centre frequency: the
        /// mean of the ratios of the rule's input/output lines at the working frequencies in the
        /// channel.
        /// </summary>
        public SortedList<int, double> GetRawCompressionThresholds()
        {
            int[] frequencies = DslioData.Frequencies;
            Ear ear = BuildEar(_style, frequencies);
            double[] edges = ChannelEdges();
            var ratios = new SortedList<int, double>();
            for (int channel = 0; channel < edges.Length - 1; channel++)
            {
                var inChannel = Enumerable.Range(0, frequencies.Length)
                    .Where(i => frequencies[i] >= edges[channel] && frequencies[i] < edges[channel + 1] && ear.Threshold[i] > DslioData.NoData)
                    .ToArray();
                if (inChannel.Length == 0)
                {
                    continue;
                }
                double ratio = inChannel.Average(i => DslioData.CompressionRatio(ear.NormalThreshold[i], ear.NormalUcl[i], ear.Threshold[i], ear.Ucl[i]));
                ratios[ChannelCentre(edges, channel)] = ratio;
            }
            return ratios;
        }

        /// <summary>
        /// The transform (dB) from a target in the ear canal to the same target at the
        /// instrument's reference: the RECD in use plus the microphone location effect of the
        /// style.
        /// </summary>
        public SortedList<int, double> GetTereoCorrectionsCurve()
        {
            int[] frequencies = OutputFrequencies();
            double[] recd = Recd(_style, frequencies);
            double[] microphone = DslioData.OnGrid(DslioData.Frequencies, DslioData.MicrophoneLocationEffect(_style), frequencies);
            return DslioData.ToSortedList(frequencies, recd.Select((value, i) => value + microphone[i]).ToArray());
        }

        #endregion

        #region Thresholds and UCLs

        /// <summary>
        /// The uncomfortable levels in ear canal SPL.
        /// </summary>
        public SortedList<int, double> GetUCL()
        {
            Ear ear = BuildEar(_style, DslioData.Frequencies);
            return DslioData.ToSortedList(DslioData.Frequencies, ear.Ucl);
        }

        /// <summary>
        /// The uncomfortable levels in HA-2 coupler SPL (the ear canal level less the RECD).
        /// </summary>
        public SortedList<int, double> GetUCLInCoupler()
        {
            Ear ear = BuildEar(_style, DslioData.Frequencies);
            return DslioData.ToSortedList(DslioData.Frequencies,
                ear.Ucl.Select((value, i) => value <= DslioData.NoData ? DslioData.NoData : value - ear.Recd[i]).ToArray());
        }

        /// <summary>
        /// The thresholds in SPL for the given coupler (a Coupler value): HA-2 coupler SPL for the
        /// 2cc couplers, ear canal SPL for any other.
        /// </summary>
        public SortedList<int, double> ReportThresholdSPL(int coupler)
        {
            return ReportThresholdSPL(_thresholds, coupler, _style);
        }

        /// <summary>
        /// The given thresholds (dB HL) in SPL for the given coupler and style, with the other
        /// settings as they are.
        /// </summary>
        public SortedList<int, double> ReportThresholdSPL(SortedList<int, double> thresholds, int coupler, int style)
        {
            SortedList<int, double> kept = _thresholds;
            try
            {
                _thresholds = Copy(thresholds);
                Ear ear = BuildEar(style, DslioData.Frequencies);
                bool inCoupler = IsTwoCCCoupler(coupler);
                return DslioData.ToSortedList(DslioData.Frequencies,
                    ear.Threshold.Select((value, i) => value <= DslioData.NoData ? DslioData.NoData : (inCoupler ? value - ear.Recd[i] : value)).ToArray());
            }
            finally
            {
                _thresholds = kept;
            }
        }

        #endregion

        #region Transforms

        /// <summary>
        /// The custom RECD set, or an empty curve.
        /// </summary>
        public SortedList<int, double> GetCustomRecdCurve()
        {
            return Copy(_customRecd);
        }

        /// <summary>
        /// The predicted RECD of an ear of the given age and style measured by the given procedure
        /// (HA-1 or HA-2 coupler, foam tip or earmould; any other procedure is the HA-2 foam tip).
        /// </summary>
        public SortedList<int, double> GetRecdCurve(int ageInMonths, int style, int procedure)
        {
            return DslioData.ToSortedList(DslioData.Frequencies, PredictedRecd(ageInMonths, procedure));
        }

        /// <summary>
        /// The typical REUG of an ear of the given age; the style and procedure do not change an
        /// open ear.
        /// </summary>
        public SortedList<int, double> GetReugCurve(int ageInMonths, int style, int procedure)
        {
            return DslioData.ToSortedList(DslioData.Frequencies, DslioData.PredictedReug(ageInMonths));
        }

        /// <summary>
        /// The microphone location effect (free field to microphone) of a style.
        /// </summary>
        public SortedList<int, double> GetFFtoMicCurve(int style)
        {
            return DslioData.ToSortedList(DslioData.Frequencies, DslioData.MicrophoneLocationEffect(style));
        }

        /// <summary>
        /// The predicted uncomfortable level (dB HL) of an ear with the given threshold.
        /// </summary>
        public static double PredictedUclInHL(double thresholdInHL)
        {
            return DslioData.PredictedUclInHL(thresholdInHL);
        }

        #endregion

        #region Calculation

        /// <summary>
        /// One ear's levels on a set of frequencies, all in ear canal SPL but the transforms.
        /// </summary>
        private class Ear
        {
            public double[] Threshold;
            public double[] Ucl;
            public double[] NormalThreshold;
            public double[] NormalUcl;
            public double[] Recd;
            public double[] Reug;
            public double[] AirBoneGap;
        }

        private Ear BuildEar(int style, int[] frequencies)
        {
            double[] retspl = DslioData.OnGrid(DslioData.Frequencies, DslioData.Retspl(), frequencies);
            double[] recd = Recd(style, frequencies);
            double[] reug = Reug(frequencies);
            double[] thresholds = ThresholdsInEHL(frequencies);
            double[] measuredUcl = ValidOn(_ucl, frequencies);
            double[] bone = ValidOn(_boneConduction, frequencies);

            var ear = new Ear
            {
                Threshold = new double[frequencies.Length],
                Ucl = new double[frequencies.Length],
                NormalThreshold = new double[frequencies.Length],
                NormalUcl = new double[frequencies.Length],
                Recd = recd,
                Reug = reug,
                AirBoneGap = new double[frequencies.Length]
            };
            for (int i = 0; i < frequencies.Length; i++)
            {
                double toEarCanal = retspl[i] + recd[i];
                ear.NormalThreshold[i] = toEarCanal;
                ear.NormalUcl[i] = DslioData.PredictedUclInHL(0) + toEarCanal;
                if (thresholds[i] <= DslioData.NoData)
                {
                    ear.Threshold[i] = DslioData.NoData;
                    ear.Ucl[i] = DslioData.NoData;
                    continue;
                }
                ear.Threshold[i] = thresholds[i] + toEarCanal;
                double uclInHL = measuredUcl[i] > DslioData.NoData ? measuredUcl[i] : DslioData.PredictedUclInHL(thresholds[i]);
                ear.Ucl[i] = uclInHL + toEarCanal;
                if (bone[i] > DslioData.NoData)
                {
                    ear.AirBoneGap[i] = Math.Max(0, thresholds[i] - bone[i]);
                }
            }
            return ear;
        }

        /// <summary>
        /// The insertion gain the rule gives an input band level at frequency index i, with the
        /// conductive, adult and binaural corrections.
        /// </summary>
        private double Gain(Ear ear, int i, double inputBandLevel)
        {
            double earInput = inputBandLevel + ear.Reug[i];
            double output = DslioData.MapInputToOutput(earInput, ear.NormalThreshold[i], ear.NormalUcl[i], ear.Threshold[i], ear.Ucl[i]);
            double gain = output - earInput + DslioData.AirBoneGapShare * ear.AirBoneGap[i];
            if (_clientType == (int)Client_Type.Adult && gain > 0)
            {
                gain = Math.Max(0, gain - DslioData.AdultGainReduction);
            }
            if (_binaural && gain > 0)
            {
                gain = Math.Max(0, gain - DslioData.BinauralGainReduction);
            }
            return gain;
        }

        private double[] ThresholdsInEHL(int[] frequencies)
        {
            double[] thresholds = ValidOn(_thresholds, frequencies);
            if (_nHL)
            {
                double[] conversion = DslioData.HasData(_nHLToeHL)
                    ? DslioData.OnGrid(_nHLToeHL)
                    : DslioData.NHLToEHL();
                conversion = DslioData.OnGrid(DslioData.Frequencies, conversion, frequencies);
                thresholds = thresholds.Select((value, i) => value <= DslioData.NoData ? value : value + conversion[i]).ToArray();
            }
            return thresholds;
        }

        /// <summary>
        /// The RECD in use: the custom one when the transducer allows it and one is set, else the
        /// predicted one; then the procedure's REUG term and the venting.
        /// </summary>
        private double[] Recd(int style, int[] frequencies)
        {
            double[] recd = UsesCustomRecd()
                ? DslioData.OnGrid(_customRecd)
                : PredictedRecd(_ageInMonths, _recdProcedure);

            double[] reug = PredictedOrCustomReug();
            double[] vent = DslioData.Vent(_ventingSize);
            double[] openVent = DslioData.OpenVent();
            var procedure = (Acoustic_Transform_Procedures)_recdProcedure;
            for (int i = 0; i < recd.Length; i++)
            {
                switch (procedure)
                {
                    case Acoustic_Transform_Procedures.OpenEarCalibrationAddREUG:
                    case Acoustic_Transform_Procedures.OccludedAddREUG:
                        recd[i] += reug[i];
                        break;
                    case Acoustic_Transform_Procedures.OpenEarCalibrationSubtractREUG:
                    case Acoustic_Transform_Procedures.OccludedSubtractREUG:
                        recd[i] -= reug[i];
                        break;
                    case Acoustic_Transform_Procedures.OpenEar:
                    case Acoustic_Transform_Procedures.SLOPE:
                        recd[i] += openVent[i];
                        break;
                }
                recd[i] += vent[i];
                if (style == StyleCic)
                {
                    // A CIC sits deep in the canal, so the residual volume is smaller still.
                    recd[i] += TatraCorrections.CICForDSL5.TryGetValue(DslioData.Frequencies[i], out double cic) ? cic : 0;
                }
            }
            return DslioData.OnGrid(DslioData.Frequencies, recd, frequencies);
        }

        private double[] Reug(int[] frequencies)
        {
            if (_reugProcedure == (int)Acoustic_Transform_Procedures.SubtractREUG)
            {
                // The REUG is taken back out: the target is referred to the occluded ear.
                return frequencies.Select(f => 0.0).ToArray();
            }
            return DslioData.OnGrid(DslioData.Frequencies, PredictedOrCustomReug(), frequencies);
        }

        private double[] PredictedOrCustomReug()
        {
            if (DslioData.HasData(_customReug))
            {
                return DslioData.OnGrid(_customReug);
            }
            // A typical REUG is the adult one; an estimated one follows the wearer's age.
            var transducer = (Transducer_Type)_transducer;
            bool typical = transducer == Transducer_Type.TypicalRECDTypicalREUG
                || transducer == Transducer_Type.TypicalRECDSypicalREUG
                || transducer == Transducer_Type.EstimatedRECDSypicalREUG
                || transducer == Transducer_Type.InsertRECDTypicalREUG
                || transducer == Transducer_Type.MouldedRECDSypicalREUG;
            return DslioData.PredictedReug(typical ? int.MaxValue : _ageInMonths);
        }

        private bool UsesCustomRecd()
        {
            var transducer = (Transducer_Type)_transducer;
            bool predictedOnly = transducer == Transducer_Type.TypicalRECDTypicalREUG
                || transducer == Transducer_Type.TypicalRECDSypicalREUG
                || transducer == Transducer_Type.TypicalRECDEstimatedREUG
                || transducer == Transducer_Type.EstimatedRECDSypicalREUG
                || transducer == Transducer_Type.EstimatedRECDEstimatedREUG;
            return !predictedOnly && DslioData.HasData(_customRecd);
        }

        private static double[] PredictedRecd(int ageInMonths, int procedure)
        {
            double[] recd = DslioData.PredictedRecd(ageInMonths);
            var transform = (Acoustic_Transform_Procedures)procedure;
            if (transform == Acoustic_Transform_Procedures.HA1_TIP || transform == Acoustic_Transform_Procedures.HA1_MOLD)
            {
                double[] ha1ToHa2 = DslioData.Ha1ToHa2();
                recd = recd.Select((value, i) => value - ha1ToHa2[i]).ToArray();
            }
            if (transform == Acoustic_Transform_Procedures.HA1_MOLD || transform == Acoustic_Transform_Procedures.HA2_MOLD)
            {
                double[] tipToMould = DslioData.TipToMould();
                recd = recd.Select((value, i) => value + tipToMould[i]).ToArray();
            }
            return recd;
        }

        private double[] CompressionThresholdsOn(int[] frequencies)
        {
            if (DslioData.HasData(_compressionThresholds))
            {
                return DslioData.OnGrid(DslioData.Frequencies, DslioData.OnGrid(_compressionThresholds), frequencies);
            }
            return DslioData.OnGrid(DslioData.Frequencies, DslioData.SpeechBandLevels(DefaultCompressionThresholdLevel), frequencies);
        }

        /// <summary>
        /// The channel edges: the lowest and highest working frequencies with the cut-offs
        /// between them.
        /// </summary>
        private double[] ChannelEdges()
        {
            double low = DslioData.Frequencies.First();
            double high = DslioData.Frequencies.Last() + 1;
            var edges = new List<double> { low };
            edges.AddRange(_cutOffFrequencies.Where(f => f > low && f < high).Distinct());
            edges.Add(high);
            return edges.ToArray();
        }

        private static int ChannelCentre(double[] edges, int channel)
        {
            double upper = Math.Min(edges[channel + 1], DslioData.Frequencies.Last());
            return (int)Math.Round((edges[channel] + upper) / 2);
        }

        /// <summary>
        /// The working frequencies with the channel centres among them, so every channel's
        /// compression ratio has a target to apply to.
        /// </summary>
        private int[] OutputFrequencies()
        {
            double[] edges = ChannelEdges();
            return DslioData.Frequencies
                .Concat(Enumerable.Range(0, edges.Length - 1).Select(channel => ChannelCentre(edges, channel)))
                .Distinct().OrderBy(f => f).ToArray();
        }

        private static double[] ValidOn(SortedList<int, double> curve, int[] frequencies)
        {
            if (!DslioData.HasData(curve))
            {
                return frequencies.Select(f => DslioData.NoData).ToArray();
            }
            return DslioData.OnGrid(DslioData.Frequencies, DslioData.OnGrid(curve), frequencies);
        }

        /// <summary>
        /// The 2cc couplers (Standard and the named 2cc couplers) report in coupler SPL.
        /// </summary>
        private static bool IsTwoCCCoupler(int coupler)
        {
            switch ((Coupler)coupler)
            {
                case Coupler.Standard:
                case Coupler.SK2ccDefault:
                case Coupler.CoreLink2cc:
                case Coupler.TwoCCMill:
                    return true;
                default:
                    return false;
            }
        }

        private static SortedList<int, double> Copy(SortedList<int, double> curve)
        {
            return curve == null ? new SortedList<int, double>() : new SortedList<int, double>(curve);
        }

        #endregion
    }
}
