using System;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Conversions shared by the curve data, the transformations and the target generation:
    /// input level classes, dates in the forms the prescription libraries take, and the RECD
    /// measurement type against its acoustic transform procedure.
    /// </summary>
    public static class Corrections
    {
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
        /// The class of an input level: soft below 60 dB SPL, average below 80, loud up to 100 and
        /// maximum output above. The default model levels 50, 70 and 90 are soft, average and loud.
        /// </summary>
        public static InputLevel DetermineInputLevel(int inputLevel)
        {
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
        /// True when the soft level raised by 5 dB is still below the moderate level, so 50 and 65
        /// may become 55 and 65 while 62 and 65 stay as they are.
        /// </summary>
        public static bool CanSoftLevelBeRaisedBy5AndStayBelowModerateLevel(int softInputLevel, int moderateInputLevel)
        {
            return softInputLevel + 5 < moderateInputLevel;
        }

        /// <summary>
        /// Rounds to the nearest whole number, halves away from zero (2.5 gives 3, -2.5 gives -3).
        /// </summary>
        public static double SmartRound(double value)
        {
            return Math.Round(value, 0, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The birth date packed as the NAL libraries take it, yyyymmdd: 5 March 2010 gives
        /// 20100305.
        /// </summary>
        public static int GetNALBirthDate(DateTime birthDate)
        {
            return birthDate.Year * 10000 + birthDate.Month * 100 + birthDate.Day;
        }

        /// <summary>
        /// The age the DSL library takes: whole months from the birth date to the given date, and
        /// 0 for a birth date on or after it.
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
        /// The acoustic transform procedure a RECD measurement type stands for: a foam plug is the
        /// coupler's tip, an earmold its mold; the average RECD and the advanced real-ear model
        /// keep their own procedures.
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
        /// The RECD measurement type of an acoustic transform procedure; procedures that are no
        /// RECD measurement give the average RECD.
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
    }
}
