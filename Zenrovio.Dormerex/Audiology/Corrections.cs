using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The audiological conversions and reference tables the fitting formulas share: dB HL to
    /// dB SPL, the wearer's age and style in the forms the NAL and DSL engines take, input level
    /// classes, rounding, and the NAL-R profound, Seewald maximum output and speech narrow band
    /// tables.
    /// </summary>
    public static class Corrections
    {
        /// <summary>
        /// Reference equivalent threshold SPL (dB, HA-2 coupler) of an insert earphone at the
        /// audiometric frequencies: the coupler level of a 0 dB HL tone.
        /// </summary>
        private static readonly int[] RetsplFrequencies = { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };
        private static readonly double[] RetsplValues = { 26.0, 14.0, 5.5, 2.0, 0.0, 2.0, 3.0, 3.5, 5.5, 2.0, 0.0 };

        /// <summary>
        /// The insert earphone RETSPL on the default curve frequencies, so a curve in dB HL plus
        /// this curve is in dB SPL.
        /// </summary>
        public static readonly Lazy<Curve> RetsplData = new Lazy<Curve>(() =>
            new Curve(Constants.DEFAULT_FREQUENCIES, SpectralConverter.ConvertFrequencySet(RetsplFrequencies, RetsplValues,
                Constants.DEFAULT_FREQUENCIES, ExtensionMethod.NearestNeighbor, ExtensionMethod.NearestNeighbor)));

        /// <summary>
        /// The 100 Hz grid from 100 Hz to 8 kHz with the audiometric 125 and 750 Hz in it, the
        /// frequencies the DSL[i/o] rule asks its RECD and REUG curves on.
        /// </summary>
        public static readonly Lazy<int[]> OneHundredHertzFrequencies = new Lazy<int[]>(() =>
            new[] { 100, 125 }.Concat(Enumerable.Range(2, 79).Select(i => i * 100)).Concat(new[] { 750 }).OrderBy(f => f).ToArray());

        /// <summary>
        /// The typical correction (dB) from the ABR threshold in dB nHL to the estimated
        /// behavioural threshold in dB eHL: eHL = nHL + correction.
        /// </summary>
        public static readonly Lazy<Curve> NHLToEHLConversionData = new Lazy<Curve>(() =>
            new Curve(new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 },
                new[] { -20.0, -15.0, -12.5, -10.0, -7.5, -5.0, -2.5, 0.0, 0.0, 0.0 }));

        /// <summary>
        /// The NAL-RP correction (dB) for profound losses, by the 2 kHz threshold (rows 95, 100,
        /// 105, 110, 115 and 120 dB HL and above) and by the NAL-R frequencies 250, 500, 750, 1k,
        /// 1.5k, 2k, 3k, 4k, 6k and 8k (columns): more low-frequency and less high-frequency gain as
        /// the loss deepens.
        /// </summary>
        public static readonly int[,] Profound_NAL_R_Table =
        {
            { 4, 3, 1, 0, -1, -2, -2, -2, -2, -2 },
            { 6, 4, 2, 0, -2, -3, -3, -3, -3, -3 },
            { 8, 5, 2, 0, -3, -5, -5, -5, -5, -5 },
            { 11, 7, 3, 0, -3, -6, -6, -6, -6, -6 },
            { 13, 8, 4, 0, -4, -8, -8, -8, -8, -8 },
            { 15, 9, 4, 0, -5, -9, -9, -9, -9, -9 }
        };

        /// <summary>
        /// Rounds half away from zero after taking off the floating point noise of earlier sums,
        /// so 2.4999999999 and 2.5 both round to 3 and -2.5 to -3.
        /// </summary>
        public static double SmartRound(double value)
        {
            return Math.Round(Math.Round(value, 6), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The level (dB SPL, HA-2 coupler) of a tone heard at the given level in dB HL.
        /// </summary>
        public static double FromHLToSPL(long frequency, long levelInHL)
        {
            return levelInHL + Retspl((int)frequency);
        }

        /// <summary>
        /// The level in dB HL of a tone of the given level (dB SPL, HA-2 coupler).
        /// </summary>
        public static double FromSPLToHL(int frequency, double levelInSPL)
        {
            return levelInSPL - Retspl(frequency);
        }

        private static double Retspl(int frequency)
        {
            return SpectralConverter.ConvertFrequencySet(RetsplFrequencies, RetsplValues, new[] { frequency },
                ExtensionMethod.NearestNeighbor, ExtensionMethod.NearestNeighbor)[0];
        }

        /// <summary>
        /// Input levels (dB SPL) below this are soft.
        /// </summary>
        private const int SOFT_LEVEL_LIMIT = 60;

        /// <summary>
        /// Input levels from the soft limit up to below this are average (moderate).
        /// </summary>
        private const int AVERAGE_LEVEL_LIMIT = 80;

        /// <summary>
        /// Input levels from the average limit up to this are loud; above it an input is a
        /// maximum output (headroom) input, such as the 110 dB sinusoid or the headroom curve.
        /// </summary>
        private const int LOUD_LEVEL_LIMIT = 100;

        /// <summary>
        /// The input level (dB SPL) of the speech response that limits a model calculation's other
        /// responses (InputLevel.SPEECH): above the loud inputs, below the maximum output inputs
        /// (the 110 dB sinusoid, the headroom curve).
        /// </summary>
        public const int SPEECH_LIMIT_INPUT_LEVEL = 105;

        /// <summary>
        /// The class of an input level: soft below 60 dB SPL, average below 80, loud up to 100 and
        /// maximum output above. The default model levels 50, 70 and 90 are soft, average and loud.
        /// </summary>
        public static InputLevel DetermineInputLevel(int inputLevel)
        {
            if (inputLevel == SPEECH_LIMIT_INPUT_LEVEL)
            {
                return InputLevel.SPEECH;
            }
            if (inputLevel < SOFT_LEVEL_LIMIT)
            {
                return InputLevel.Soft;
            }
            if (inputLevel < AVERAGE_LEVEL_LIMIT)
            {
                return InputLevel.Average;
            }
            if (inputLevel <= LOUD_LEVEL_LIMIT)
            {
                return InputLevel.Loud;
            }
            return InputLevel.MaxOutput;
        }

        /// <summary>
        /// The receiver type a matrix stands for: the one a receiver matrix carries, None for a
        /// matrix that names no receiver.
        /// </summary>
        public static RICReceiverTypeEnum GetReceiverTypeFromMatrix(Matrix matrix)
        {
            RICReceiverMatrix receiverMatrix = matrix as RICReceiverMatrix;
            return receiverMatrix != null ? receiverMatrix.RICRcvrType : RICReceiverTypeEnum.None;
        }

        /// <summary>
        /// True when the soft level raised by 5 dB stays below the moderate level, e.g. 50/65
        /// (55 is below 65) but not 62/65.
        /// </summary>
        public static bool CanSoftLevelBeRaisedBy5AndStayBelowModerateLevel(int softLevel, int moderateLevel)
        {
            return softLevel + 5 < moderateLevel;
        }

        /// <summary>
        /// The birth date packed as yyyymmdd, the form the NAL engines take.
        /// </summary>
        public static int GetNALBirthDate(DateTime birthDate)
        {
            return birthDate.Year * 10000 + birthDate.Month * 100 + birthDate.Day;
        }

        /// <summary>
        /// The age in whole months on the given day, the form the DSL engine takes, and 0 for a
        /// birth date on or after that day.
        /// </summary>
        public static int GetDSLIOAge(DateTime now, DateTime birthDate)
        {
            int months = (now.Year - birthDate.Year) * 12 + now.Month - birthDate.Month;
            if (now.Day < birthDate.Day)
            {
                months--;
            }
            return Math.Max(months, 0);
        }

        /// <summary>
        /// The age (in months) from which a wearer takes the adult test tone levels, as the DSL
        /// rule counts adults.
        /// </summary>
        private const int PediatricToneLevelsBelowAgeInMonths = 60;

        /// <summary>
        /// True when the wearer born on the given day is a child today, whose real-ear test tones
        /// are played at the pediatric (lower) level.
        /// </summary>
        public static bool ShouldUsePediatricToneLevels(DateTime birthDate)
        {
            return GetDSLIOAge(DateTime.Now, birthDate) < PediatricToneLevelsBelowAgeInMonths;
        }

        /// <summary>
        /// The NAL-NL1 aid type of a style: CIC, ITC and ITE shells keep their own, every other
        /// style is worn behind the ear.
        /// </summary>
        public static NalStyle ConvertAudiologyStyleToNalStyle(Style style)
        {
            switch (style.StyleToShellCode())
            {
                case ShellCode.CIC:
                    return NalStyle.Cic;
                case ShellCode.ITC:
                    return NalStyle.Itc;
                case ShellCode.ITE:
                    return NalStyle.Ite;
                default:
                    return NalStyle.Bte;
            }
        }

        /// <summary>
        /// The NAL-NL2 aid type of a style; NAL-NL2 numbers its aid types as NAL-NL1 does.
        /// </summary>
        public static int ConvertAudiologyStyleToNal2Style(Style style)
        {
            return (int)ConvertAudiologyStyleToNalStyle(style);
        }

        /// <summary>
        /// The DSL engine's hearing aid style of a style.
        /// </summary>
        public static int GetDSLHearingAidStyle(Style style)
        {
            switch (style.StyleToShellCode())
            {
                case ShellCode.CIC:
                    return DSLIOWrapper.DslioMain.StyleCic;
                case ShellCode.ITC:
                    return DSLIOWrapper.DslioMain.StyleItc;
                case ShellCode.ITE:
                    return DSLIOWrapper.DslioMain.StyleIte;
                default:
                    return DSLIOWrapper.DslioMain.StyleBte;
            }
        }

        /// <summary>
        /// The RECD a transform procedure measures: the HA-1 or HA-2 coupler with a foam tip or the
        /// earmould, or the advanced real-ear model; any other procedure uses the average RECD.
        /// </summary>
        public static Recd_Type GetRecdType(Acoustic_Transform_Procedures procedure)
        {
            switch (procedure)
            {
                case Acoustic_Transform_Procedures.HA1_TIP:
                    return Recd_Type.HA1_FoamPlug;
                case Acoustic_Transform_Procedures.HA2_TIP:
                    return Recd_Type.HA2_FoamPlug;
                case Acoustic_Transform_Procedures.HA1_MOLD:
                    return Recd_Type.HA1_EarMold;
                case Acoustic_Transform_Procedures.HA2_MOLD:
                    return Recd_Type.HA2_EarMold;
                case Acoustic_Transform_Procedures.ARE:
                    return Recd_Type.ARE;
                default:
                    return Recd_Type.Average;
            }
        }

        /// <summary>
        /// The transform procedure that measures a kind of RECD; the inverse of GetRecdType.
        /// </summary>
        public static Acoustic_Transform_Procedures GetAcousticTransformProcedure(Recd_Type recdType)
        {
            switch (recdType)
            {
                case Recd_Type.HA1_FoamPlug:
                    return Acoustic_Transform_Procedures.HA1_TIP;
                case Recd_Type.HA2_FoamPlug:
                    return Acoustic_Transform_Procedures.HA2_TIP;
                case Recd_Type.HA1_EarMold:
                    return Acoustic_Transform_Procedures.HA1_MOLD;
                case Recd_Type.HA2_EarMold:
                    return Acoustic_Transform_Procedures.HA2_MOLD;
                case Recd_Type.ARE:
                    return Acoustic_Transform_Procedures.ARE;
                default:
                    return Acoustic_Transform_Procedures.AVERAGE;
            }
        }

        /// <summary>
        /// The REUG a transform procedure uses: the wearer's measured or custom one, else the
        /// average.
        /// </summary>
        public static Reug_Type GetReugType(Acoustic_Transform_Procedures procedure)
        {
            switch (procedure)
            {
                case Acoustic_Transform_Procedures.MEASURED:
                case Acoustic_Transform_Procedures.CustomRecd:
                    return Reug_Type.Measured;
                default:
                    return Reug_Type.Average;
            }
        }

        /// <summary>
        /// Whether a kind of RECD is the average one or one of the wearer's own (measured on a
        /// coupler or from the advanced real-ear model), whose curve the model keeps.
        /// </summary>
        public static RealEarMode GetRealEarMode(Recd_Type recdType)
        {
            return recdType == Recd_Type.Average ? RealEarMode.Average : RealEarMode.Custom;
        }

        /// <summary>
        /// The Seewald maximum output table: for a frequency and a threshold (dB HL) the
        /// uncomfortable level the DSL engine predicts for that ear, in dB SPL (HA-2 coupler),
        /// keyed "frequency_threshold" for the whole-dB thresholds from -10 to 120 dB HL.
        /// </summary>
        public static class ExtendedSeewald
        {
            private static readonly Lazy<Dictionary<string, double>> table = new Lazy<Dictionary<string, double>>(() =>
            {
                var result = new Dictionary<string, double>();
                foreach (int frequency in Constants.SEEWALD_FREQUENCIES)
                {
                    double retspl = Retspl(frequency);
                    for (int threshold = -10; threshold <= 120; threshold++)
                    {
                        double uclInHL = DSLIOWrapper.DslioMain.PredictedUclInHL(threshold);
                        result.Add(frequency + "_" + threshold.ToString(CultureInfo.CurrentCulture), Math.Round(uclInHL + retspl, 1));
                    }
                }
                return result;
            });

            public static Dictionary<string, double> Table
            {
                get { return table.Value; }
            }
        }

        /// <summary>
        /// How far (dB) the level of a narrow band of speech lies below the overall speech level,
        /// per frequency: the overall level (70 dB) less the third-octave long-term average speech
        /// spectrum, on the third-octave and audiometric frequencies.
        /// </summary>
        public static class NarrowBandCorrections
        {
            private static readonly int[] Frequencies =
            {
                200, 250, 315, 400, 500, 630, 750, 800, 1000, 1250, 1500, 1600, 2000, 2500, 3000, 3150, 4000, 5000, 6000, 6300, 8000
            };

            private static readonly Lazy<Curve> table = new Lazy<Curve>(() =>
            {
                Curve speech = TatraCorrections.AverageSpeechForDSL5;
                double[] levels = SpectralConverter.ConvertFrequencySet(speech.Keys.ToArray(), speech.Values.ToArray(), Frequencies,
                    ExtensionMethod.NearestNeighbor, ExtensionMethod.NearestNeighbor);
                return new Curve(Frequencies, levels.Select(level => 70 - level).ToArray());
            });

            public static Curve Table
            {
                get { return table.Value.CloneCurve(); }
            }
        }
    }
}
