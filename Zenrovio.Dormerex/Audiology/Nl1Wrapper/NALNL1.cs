/*
 * Computes per-entry fitting values on a fixed 19-entry grid by wrapping tables and formula
 * members of NL1DLL. The gain, response and input-output methods each first split AC, BC and
 * ACother with NL1DLL.convertAC_BC. They then build a bandwidth term uCT + BWC and a level ASTLdt
 * from entries 6, 9 and 12, call NL1DLL.reir or NL1DLL.rear per entry, and in most paths cap the
 * result with a limit curve from NL1DLL.resr or NL1DLL.sspl. Entries whose converted value is 999
 * pass through as 999 instead of being calculated. The individual curves REURindiv, RECDindiv and
 * REDDindiv are shared static state in NL1DLL: the Set* methods here write them and the coupler,
 * ear-simulator, aided-threshold and speech calculations read them, so the setters must run first.
 * The nine-point variants convert between the 19-entry grid and a nine-entry layout by picking and
 * blending neighbouring entries.
 */
using System;


namespace Zenrovio.Dormerex.Audiology.Nl1Wrapper
{
    /// <summary>
    /// All members are static and the class keeps no fields of its own; every value that outlives a
    /// call is read from or written to NL1DLL.
    /// </summary>
    internal static class NALNL1
    {
        /// <summary>
        /// Returns Age index based on date of birth
        /// </summary>
        /// <param name="nDateOfBirth"></param>
        /// <returns></returns>
        internal static int GetAgeIndex(int nDateOfBirth)
        {

            // Today is packed as year * 10000 + month * 100 + day, the same layout the loop
            // decodes from nDateOfBirth. Month and day never exceed two digits, so numeric order
            // matches calendar order and a plain comparison works.
            DateTime today = DateTime.Now;
            int day = today.Day;
            int mon = today.Month;
            int year = today.Year;
            int nDateToday = year * 10000 + mon * 100 + day;

            int Age = 0;

            int nDobYear, nDobMonth, nDobDay;

            // Moves the birth value forward one calendar day per pass until it reaches today's
            // packed value, so Age ends as a count of days, not years. A birth value equal to or
            // after today leaves Age at 0. The loop makes one pass per day lived.
            while (nDateToday > nDateOfBirth)
            {
                nDobYear = nDateOfBirth / 10000;
                nDobMonth = (nDateOfBirth / 100) % 100;
                nDobDay = nDateOfBirth % 100;

                // Rolls the day over using DaysInMonth: in month 2 of a leap year, day 28 steps to
                // 29 and day 29 steps to day 1 of month 3. Day 31 of month 12 steps to day 1 of
                // month 1 of the next year.
                if (nDobDay + 1 > DaysInMonth(nDobMonth, nDobYear))
                {
                    nDobDay = 1;
                    if (nDobMonth + 1 > 12)
                    {
                        nDobMonth = 1;
                        nDobYear = nDobYear + 1;
                    }
                    else
                        nDobMonth = nDobMonth + 1;
                }
                else
                    nDobDay = nDobDay + 1;

                // Repacks the advanced date so that the loop condition compares values with the
                // same layout.
                nDateOfBirth = nDobYear * 10000 + nDobMonth * 100 + nDobDay;
                Age = Age + 1;

            }


            // NL1DLL.ageIndex turns the day count into a table row index. That index selects rows
            // of NL1DLL.RECDvalues and NL1DLL.REURvalues elsewhere in this class.
            return NL1DLL.ageIndex(Age);
        }



        /// <summary>
        /// Returns 28 or 29 for month 2 according to DateTime.IsLeapYear, 30 for months 4, 6, 9 and
        /// 11, and 31 for every other value. Out-of-range months such as 0 or 13 also get 31,
        /// because the method does no validation.
        /// </summary>
        internal static int DaysInMonth(int month, int year)
        {
            int days = 0;
            switch (month)
            {
                case 2:
                    if (DateTime.IsLeapYear(year))
                    {
                        days = 29;
                    }
                    else
                    {
                        days = 28;
                    }
                    break;
                case 4:
                case 6:
                case 9:
                case 11:
                    days = 30;
                    break;
                default:
                    days = 31;
                    break;
            }
            return days;
        }

        /// <summary>
        /// Builds a new 19-entry curve from the age-indexed NL1DLL.RECDvalues row plus vent and
        /// optional tubing terms, and returns it. The result is not stored in NL1DLL.RECDindiv; it
        /// reaches the coupler calculations only when it is passed to SetRECDindiv.
        /// </summary>
        internal static double[] GetRECDindiv(int dateOfBirth, int style, int tubing, int vent)
        {

            var RECDindiv = new double[19];
            var ageIndex = GetAgeIndex(dateOfBirth);


            for (var channel = 0; channel < 19; channel++)
            {
                // A style of 0 adds the NL1DLL.RECDcic term to the age row; every other style uses
                // the age row alone.
                if (style == 0)
                {
                    RECDindiv[channel] = NL1DLL.RECDvalues[ageIndex, channel] + NL1DLL.RECDcic[channel];
                }
                else
                {
                    RECDindiv[channel] = NL1DLL.RECDvalues[ageIndex, channel];
                }

                // Only a tubing value of 4 adds a row of NL1DLL.Tubing, and that row is then
                // always row 4. The NL1DLL.Ventout row for vent is added whatever the tubing
                // value, so vent must be a valid row index of that table.
                if (tubing == 4)
                {
                    RECDindiv[channel] = RECDindiv[channel] + NL1DLL.Ventout[vent, channel] + NL1DLL.Tubing[tubing, channel];
                }
                else
                {
                    RECDindiv[channel] = RECDindiv[channel] + NL1DLL.Ventout[vent, channel];
                }
            }

            return RECDindiv;
        }

        /// <summary>
        /// Fills REIR with one insertion-gain value per grid entry at input level L and returns 0.
        /// The reir gain is turned into an output by adding L and the NL1DLL.REURaa value for the
        /// mic setting. That output is limited by the resr curve and then turned back into a gain,
        /// so the gain can never lift the output above the limit.
        /// </summary>
        internal static int RealEarInsertionGain(ref double[] REIR, ref int[] AC, ref int[] BC, int L, int limiting,
            int channels, int direction, int mic, ref int[] ACother, int noOfAids)
        {
            var cochlearFilterBandwidth = new double[19];
            var resonanceResponse = new double[19];

            int channel;
            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            // convertAC_BC fills the four local 19-entry arrays; every later step reads only these
            // converted arrays. A value of 999 in AC_1 marks an entry that is skipped.
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            double ASTLdt;
            // Averages converted entries 6, 9 and 12 in int arithmetic before the result is stored
            // as a double, so any fraction is dropped. For example, 40, 45 and 51 sum to 136, and
            // 136 / 3 gives 45, not 45.33.
            ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;

            // resr writes the per-entry limit curve used as the upper bound below. The channels
            // and limiting arguments affect only this limit, not the reir gain.
            NL1DLL.resr(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            int micIndex;
            // Turns the direction and mic settings into the NL1DLL.REURaa row index used for every
            // entry.
            micIndex = NL1DLL.getDirMicOffset(direction, mic);

            for (channel = 0; channel < 19; channel++)
            {
                // The bandwidth term is rebuilt from NL1DLL.uCT and NL1DLL.BWC on every call, so
                // the current table contents are used each time.
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel] + NL1DLL.BWC[channel];
            }

            for (channel = 0; channel < 19; channel++)
            {
                // Marked entries are reported as 999 and skip the reir call, so callers must treat
                // 999 as a marker, not as a gain.
                if (AC_1[channel] == 999)
                {
                    REIR[channel] = 999;
                    continue;
                }
                // Worked example: a reir gain of 20 with L of 65 and an REURaa value of 2 gives an
                // output of 87.
                double outBand = NL1DLL.reir(channel, AC_1[channel], ASTLdt, L, cochlearFilterBandwidth[channel], BC_0db[channel],
                    AC_2[channel], AC_other[channel], noOfAids) + L + NL1DLL.REURaa[micIndex, channel];
                // Against a limit of 80 the minimum is 80, and subtracting 65 and 2 on the next
                // line leaves an insertion gain of 13. When the output is under the limit, the
                // gain passes through unchanged.
                REIR[channel] = Math.Min(outBand, resonanceResponse[channel]);
                REIR[channel] = REIR[channel] - L - NL1DLL.REURaa[micIndex, channel];
            }

            return 0;
        }


        /// <summary>
        /// Computes the aided gain per entry from NL1DLL.rear, limits it so that gain plus a
        /// reference level stays within the resr curve, then floors it at 0. rear is always
        /// evaluated at input level L. useLevel only switches the reference level for the limit
        /// from L to level, which lets GainAt evaluate at a shifted level while limiting against
        /// the unshifted one.
        /// </summary>
        internal static int RealEarAidedGain(ref double[] REAG, ref int[] AC, ref int[] BC, int L, int direction, int mic,
            int limiting, int channels, ref int[] ACother, int noOfAids, bool useLevel, int level)
        {
            var cochlearFilterBandwidth = new double[19];
            var resonanceResponse = new double[19];


            int channel;
            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            for (channel = 0; channel < 19; channel++)
            {
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel] + NL1DLL.BWC[channel];
            }

            double ASTLdt;
            // Same truncating int average as in RealEarInsertionGain.
            ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;

            NL1DLL.resr(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            for (channel = 0; channel < 19; channel++)
            {
                if (AC_1[channel] == 999)
                {
                    REAG[channel] = 999;
                    continue;
                }
                if (useLevel)
                {
                    //Calculate gain for currentLevel
                    double outBand = NL1DLL.rear(channel, AC_1[channel], ASTLdt, L, cochlearFilterBandwidth[channel], BC_0db[channel],
                        direction, mic, AC_2[channel], AC_other[channel], noOfAids) + level;
                    // Example: a rear gain of 30 at a level of 60 gives an output of 90; with a
                    // limit of 85 the gain becomes 85 - 60 = 25.
                    REAG[channel] = Math.Min(outBand, resonanceResponse[channel]) - level;
                }
                else
                {
                    double outBand = NL1DLL.rear(channel, AC_1[channel], ASTLdt, L, cochlearFilterBandwidth[channel], BC_0db[channel],
                        direction, mic, AC_2[channel], AC_other[channel], noOfAids) + L;
                    // Same limiting, with L as the reference level.
                    REAG[channel] = Math.Min(outBand, resonanceResponse[channel]) - L;
                }
            }

            for (channel = 0; channel < 19; channel++)
            {
                // Negative gains are raised to 0. Entries set to 999 stay 999, because Math.Max
                // keeps the larger value.
                REAG[channel] = Math.Max(0, REAG[channel]);
            }

            return 0;
        }

        /// <summary>
        /// Produces aided output levels rather than gains: the rear gain at L plus a reference
        /// level. With useLevel false the reference is L and the output is capped by the resr
        /// curve. With useLevel true the reference is level and no cap is applied. Unlike the gain
        /// methods, it applies no floor at 0.
        /// </summary>
        internal static int RealEarAidedResponse(
                   ref double[] REAR, ref int[] AC, ref int[] BC, int L, int direction, int mic,
                   int limiting, int channels, ref int[] ACother, int noOfAids, bool useLevel, int level)
        {
            var cochlearFilterBandwidth = new double[19];
            var resonanceResponse = new double[19];

            int channel;
            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            for (channel = 0; channel < 19; channel++)
            {
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel] + NL1DLL.BWC[channel];
            }

            double ASTLdt;
            ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;
            NL1DLL.resr(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            for (channel = 0; channel < 19; channel++)
            {
                if (AC_1[channel] == 999)
                {
                    REAR[channel] = 999;
                    continue;
                }
                if (useLevel)
                {
                    //Calculate gain for currentLevel
                    double outBand = NL1DLL.rear(channel, AC_1[channel], ASTLdt, L, cochlearFilterBandwidth[channel],
                        BC_0db[channel], direction, mic, AC_2[channel], AC_other[channel], noOfAids);
                    // Example: a gain of 25 with a level of 55 gives 80, whatever the resr value
                    // for this entry.
                    REAR[channel] = outBand + level;

                }
                else
                {
                    double outBand = NL1DLL.rear(channel, AC_1[channel], ASTLdt, L, cochlearFilterBandwidth[channel],
                        BC_0db[channel], direction, mic, AC_2[channel], AC_other[channel], noOfAids) + L;
                    // Example: a gain of 25 at an L of 65 gives 90, which a limit of 85 lowers to
                    // 85.
                    REAR[channel] = Math.Min(outBand, resonanceResponse[channel]);
                }

            }
            return 0;
        }

        /// <summary>
        /// Computes coupler gain per entry and a lineType flag per entry. The level passed to reir
        /// or rear is L minus the NL1DLL.MLE value for aidType and the mic setting, truncated to
        /// int. The gain is shifted by the stored individual curves and limited by the sspl curve,
        /// not the resr curve used by the real-ear methods. Results are not floored at 0.
        /// </summary>
        internal static int TccCouplerGain(ref double[] TccCG, ref int[] AC, ref int[] BC, int L, int direction, int mic,
            int limiting, int channels, int target, int aidType, ref int[] ACother, int noOfAids, bool useLevel, int level,
            int tubing, int vent, int RECDmeasType, ref int[] lineType)
        {
            var cochlearFilterBandwidth = new double[19];
            var resonanceResponse = new double[19];
            var DCG = new double[19];

            int channel;
            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            for (channel = 0; channel < 19; channel++)
            {
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel] + NL1DLL.BWC[channel];
            }

            double ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;

            // sspl supplies the cap here; getMPO makes the same choice in its branch for a type
            // other than 0.
            NL1DLL.sspl(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            int micIndex = NL1DLL.getDirMicOffset(direction, mic);
            // target 0 builds the result from reir plus NL1DLL.REURindiv; any other value builds
            // it from rear without REURindiv. Both branches subtract MLE and NL1DLL.RECDindiv, so
            // SetRECDindiv or SetRECDindiv9 must run first, and for target 0 SetREURindiv or
            // SetREURindiv9 as well.
            if (target == 0)
            {
                for (channel = 0; channel < 19; channel++)
                {
                    // DCG is filled before the 999 check, so every entry has a value for the
                    // lineType loop. The int cast truncates toward zero: an L of 65 minus an MLE
                    // of 2.6 gives 62.4, which becomes 62.
                    DCG[channel] = NL1DLL.reir(channel, AC_1[channel], ASTLdt, (int)(L - NL1DLL.MLE[aidType, micIndex, channel]), cochlearFilterBandwidth[channel],
                        BC_0db[channel], AC_2[channel], AC_other[channel], noOfAids);

                    if (AC_1[channel] == 999)
                    {
                        TccCG[channel] = 999.0;
                        continue;
                    }
                    if (useLevel)
                    {
                        // Example with useLevel: DCG 20, REURindiv 2, MLE 1, RECDindiv 5 and level
                        // 60 give 76. With an sspl limit of 70 the result is 70 - 60 = 10; without
                        // the cap it would be 76 - 60 = 16.
                        TccCG[channel] = Math.Min(DCG[channel] + NL1DLL.REURindiv[channel]
                                                      - NL1DLL.MLE[aidType, micIndex, channel] - NL1DLL.RECDindiv[channel] + level,
                                                      resonanceResponse[channel]) - level;
                    }
                    else
                    {
                        TccCG[channel] = Math.Min(DCG[channel] + NL1DLL.REURindiv[channel]
                                                        - NL1DLL.MLE[aidType, micIndex, channel] - NL1DLL.RECDindiv[channel] + L,
                                                        resonanceResponse[channel]) - L;
                    }
                }
            }
            else
            {
                for (channel = 0; channel < 19; channel++)
                {
                    DCG[channel] = NL1DLL.reir(channel, AC_1[channel], ASTLdt, (int)(L - NL1DLL.MLE[aidType, micIndex, channel]), cochlearFilterBandwidth[channel],
                        BC_0db[channel], AC_2[channel], AC_other[channel], noOfAids);
                    if (AC_1[channel] == 999)
                    {
                        TccCG[channel] = 999.0;
                        continue;
                    }
                    if (useLevel)
                    {
                        // Uses the rear gain at the MLE-reduced level in place of DCG and
                        // REURindiv; the other terms and the cap match the target 0 branch.
                        TccCG[channel] = Math.Min(
                            NL1DLL.rear(channel, AC_1[channel], ASTLdt, (int)(L - NL1DLL.MLE[aidType, micIndex, channel]),
                                        cochlearFilterBandwidth[channel], BC_0db[channel], direction,
                                        mic, AC_2[channel], AC_other[channel], noOfAids)
                                        - NL1DLL.MLE[aidType, micIndex, channel] - NL1DLL.RECDindiv[channel] + level,
                                        resonanceResponse[channel]) - level;
                    }
                    else
                    {
                        TccCG[channel] = Math.Min(
                            NL1DLL.rear(channel, AC_1[channel], ASTLdt, (int)(L - NL1DLL.MLE[aidType, micIndex, channel]),
                                        cochlearFilterBandwidth[channel], BC_0db[channel], direction,
                                        mic, AC_2[channel], AC_other[channel], noOfAids)
                                        - NL1DLL.MLE[aidType, micIndex, channel] - NL1DLL.RECDindiv[channel] + L,
                                        resonanceResponse[channel]) - L;
                    }
                }
            }

            for (channel = 0; channel < 19; channel++)
            {
                // lineType is 1 where DCG is below 2 and the NL1DLL.VentIn value for this vent and
                // entry is above -2, and 0 otherwise. DCG is the reir value for both targets, so
                // the flag does not depend on target. lineType must hold at least 19 entries.
                if (DCG[channel] < 2 && NL1DLL.VentIn[vent, channel] > -2)
                {
                    lineType[channel] = 1;
                }
                else
                {
                    lineType[channel] = 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Follows the non-level path of TccCouplerGain, then adds the NL1DLL.ESCD term per entry
        /// after the sspl cap and floors every entry at 0. Because the cap comes before ESCD is
        /// added, a result can exceed the sspl curve by that term.
        /// </summary>
        internal static int EarSimulatorGain(ref double[] ESG, ref int[] AC, ref int[] BC, int L, int direction, int mic,
            int limiting, int channels, int target, int aidType, ref int[] ACother, int noOfAids, int tubing, int vent,
            int RECDmeasType, ref int[] lineType)
        {
            var cochlearFilterBandwidth = new double[19];
            var resonanceResponse = new double[19];
            var DCG = new double[19];

            int channel;
            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);


            for (channel = 0; channel < 19; channel++)
            {
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel]
                                                                             + NL1DLL.BWC[channel];
            }


            double ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;

            NL1DLL.sspl(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            int micIndex = NL1DLL.getDirMicOffset(direction, mic);

            // calculate outputs and then coupler gain

            if (target == 0)
            {
                for (channel = 0; channel < 19; channel++)
                {
                    DCG[channel] = NL1DLL.reir(channel, AC_1[channel], ASTLdt, (int)(L - NL1DLL.MLE[aidType, micIndex, channel]), cochlearFilterBandwidth[channel],
                        BC_0db[channel], AC_2[channel], AC_other[channel], noOfAids);

                    if (AC_1[channel] == 999)
                    {
                        ESG[channel] = 999.0;
                        continue;
                    }
                    // Example: reir 20, REURindiv 2, MLE 1, RECDindiv 5 and L 65 give 81. An sspl
                    // limit of 75 lowers this to 75 - 65 = 10, and an ESCD value of 4 makes 14.
                    ESG[channel] = Math.Min(NL1DLL.reir(channel, AC_1[channel], ASTLdt, (int)(L - NL1DLL.MLE[aidType, micIndex, channel]), cochlearFilterBandwidth[channel],
                        BC_0db[channel], AC_2[channel], AC_other[channel], noOfAids) + NL1DLL.REURindiv[channel]
                                                  - NL1DLL.MLE[aidType, micIndex, channel] - NL1DLL.RECDindiv[channel] + L,
                                                  resonanceResponse[channel]) - L + NL1DLL.ESCD[channel];
                }
            }
            else
            {
                for (channel = 0; channel < 19; channel++)
                {
                    DCG[channel] = NL1DLL.reir(channel, AC_1[channel], ASTLdt, (int)(L - NL1DLL.MLE[aidType, micIndex, channel]), cochlearFilterBandwidth[channel],
                        BC_0db[channel], AC_2[channel], AC_other[channel], noOfAids);

                    if (AC_1[channel] == 999)
                    {
                        ESG[channel] = 999.0;
                        continue;
                    }
                    // The rear branch drops REURindiv but otherwise matches the target 0
                    // expression, including the cap and the ESCD term after it.
                    ESG[channel] = Math.Min(NL1DLL.rear(channel, AC_1[channel], ASTLdt, (int)(L - NL1DLL.MLE[aidType, micIndex, channel]),
                        cochlearFilterBandwidth[channel], BC_0db[channel], direction, mic, AC_2[channel], AC_other[channel],
                        noOfAids) - NL1DLL.MLE[aidType, micIndex, channel]
                                                  - NL1DLL.RECDindiv[channel] + L, resonanceResponse[channel]) - L + NL1DLL.ESCD[channel];
                }
            }

            for (channel = 0; channel < 19; channel++)
            {
                // The floor leaves 999 markers as they are.
                ESG[channel] = Math.Max(0, ESG[channel]);
            }

            for (channel = 0; channel < 19; channel++)
            {
                // Same lineType rule as in TccCouplerGain, based on the reir DCG values.
                if (DCG[channel] < 2 && NL1DLL.VentIn[vent, channel] > -2)
                {
                    lineType[channel] = 1;
                }
                else
                {
                    lineType[channel] = 0;
                }
            }

            return 0;
        }

        /// <summary>
        /// Builds input-output curves for the single grid entry graphFreq, one point per integer
        /// level from startLevel to finishLevel inclusive. REIOunl holds the uncapped values and
        /// REIO the values capped by the resr curve. Both arrays need finishLevel - startLevel + 1
        /// slots (51 for 40 to 90), and a finishLevel below startLevel writes nothing.
        /// </summary>
        internal static int RealEarInputOutputCurve(ref double[] REIO, ref double[] REIOunl,
            ref int[] AC, ref int[] BC, int graphFreq, int startLevel, int finishLevel, int direction,
            int mic, int limiting, int channels, int target, ref int[] ACother, int noOfAids)
        {
            var cochlearFilterBandwidth = new double[19];
            var resonanceResponse = new double[19];
            int channel, level;
            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            for (channel = 0; channel < 19; channel++)
            {
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel]
                                                       + NL1DLL.BWC[channel];
            }


            double ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;
            NL1DLL.resr(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            level = startLevel;

            // indx and level advance together, so point indx belongs to level startLevel + indx.
            for (int indx = 0; indx < (finishLevel + 1 - startLevel); indx++)
            {
                if (target == 0) //RealEar
                {
                    if (AC_1[graphFreq] == 999)
                    {
                        REIOunl[indx] = 999;
                    }
                    else
                    {
                        // reir receives the level shifted by NL1DLL.BWC[graphFreq] - NL1DLL.CF,
                        // while the unshifted level is added to form the output, so each point is
                        // an output for the unshifted level.
                        REIOunl[indx] = NL1DLL.reir(graphFreq, AC_1[graphFreq], ASTLdt, (level + NL1DLL.BWC[graphFreq] - NL1DLL.CF),
                            cochlearFilterBandwidth[graphFreq], BC_0db[graphFreq],
                            AC_2[graphFreq], AC_other[graphFreq], noOfAids) + NL1DLL.REURindiv[graphFreq] + level;
                    }
                    if (AC_1[graphFreq] == 999)
                    {
                        REIO[indx] = 999;
                    }
                    else
                    {
                        // For a non-marked entry the capped value can only be at or below the
                        // uncapped one.
                        REIO[indx] = Math.Min(REIOunl[indx], resonanceResponse[graphFreq]);
                    }
                    level = level + 1;
                }
                else //TCC
                {
                    if (AC_1[graphFreq] == 999)
                    {
                        REIOunl[indx] = 999;
                    }
                    else
                    {
                        // TCC branch: rear gain plus level, with no REURindiv term.
                        REIOunl[indx] = NL1DLL.rear(graphFreq, AC_1[graphFreq], ASTLdt, (level + NL1DLL.BWC[graphFreq]
                                                        - NL1DLL.CF), cochlearFilterBandwidth[graphFreq], BC_0db[graphFreq],
                                                        direction, mic, AC_2[graphFreq], AC_other[graphFreq], noOfAids) + level;
                    }
                    if (AC_1[graphFreq] == 999)
                    {
                        REIO[indx] = 999;
                    }
                    else
                    {
                        REIO[indx] = Math.Min(REIOunl[indx], resonanceResponse[graphFreq]);
                    }
                    level = level + 1;
                }
            }

            for (int i = 0; i < (finishLevel + 1 - startLevel); i++)
            {
                // Both curves are floored at 0 after all points are built; 999 markers survive the
                // floor.
                REIO[i] = Math.Max(0, REIO[i]);
                REIOunl[i] = Math.Max(0, REIOunl[i]);
            }
            return 0;

        }

        /// <summary>
        /// Builds the coupler input-output curve for entry graphFreq. Each point's level is shifted
        /// by BWC - CF and further reduced by the MLE value before reir or rear is called. The
        /// output is shifted by MLE and RECDindiv as in TccCouplerGain and capped by the sspl
        /// curve. Here lineType holds one flag per level point, not per grid entry.
        /// </summary>
        internal static int TccInputOutputCurve(
            ref double[] TccIO, ref double[] TccIOunl, ref int[] AC, ref int[] BC,
            int graphFreq, int startLevel, int finishLevel, int direction, int mic, int limiting, int channels, int target,
            int aidType,  ref int[] ACother, int noOfAids, int tubing, int vent,
            int RECDmeasType, ref int[] lineType)
        {
            var cochlearFilterBandwidth = new double[19];
            var resonanceResponse = new double[19];
            int channel, level;
            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            for (channel = 0; channel < 19; channel++)
            {
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel] + NL1DLL.BWC[channel];
            }

            double ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;

            NL1DLL.sspl(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            int micIndex = NL1DLL.getDirMicOffset(direction, mic);

            level = startLevel;
            // DCG has 100 slots, so the level span can cover at most 100 points, for example 0 to
            // 99. A wider span indexes past the array and throws IndexOutOfRangeException.
            double[] DCG = new double[100];
            for (int indx = 0; indx < (finishLevel + 1 - startLevel); indx++)
            {
                // DCG is always the reir value, whatever the target, and is used only for the
                // lineType flags below.
                DCG[indx] = NL1DLL.reir(graphFreq, AC_1[graphFreq], ASTLdt, (level + NL1DLL.BWC[graphFreq] - NL1DLL.CF
                                                 - NL1DLL.MLE[aidType, micIndex, graphFreq]),
                                                 cochlearFilterBandwidth[graphFreq],
                                                 BC_0db[graphFreq], AC_2[graphFreq], AC_other[graphFreq], noOfAids);

                if (target == 0)
                {
                    if (AC_1[graphFreq] == 999)
                    {
                        TccIOunl[indx] = 999;
                    }
                    else
                    {
                        // target 0 output: reir gain plus REURindiv plus level, minus MLE and
                        // RECDindiv.
                        TccIOunl[indx] = NL1DLL.reir(graphFreq, AC_1[graphFreq], ASTLdt, (level + NL1DLL.BWC[graphFreq] - NL1DLL.CF
                                                        - NL1DLL.MLE[aidType, micIndex, graphFreq]), cochlearFilterBandwidth[graphFreq],
                                                        BC_0db[graphFreq], AC_2[graphFreq], AC_other[graphFreq], noOfAids)
                                                        + NL1DLL.REURindiv[graphFreq] + level - NL1DLL.MLE[aidType, micIndex, graphFreq]
                                                        - NL1DLL.RECDindiv[graphFreq];
                    }
                }
                else
                {
                    if (AC_1[graphFreq] == 999)
                    {
                        TccIOunl[indx] = 999;
                    }
                    else
                    {
                        // Other targets: rear gain plus level, minus MLE and RECDindiv, with no
                        // REURindiv term.
                        TccIOunl[indx] = NL1DLL.rear(graphFreq, AC_1[graphFreq], ASTLdt, (level + NL1DLL.BWC[graphFreq] - NL1DLL.CF
                                                            - NL1DLL.MLE[aidType, micIndex, graphFreq]),
                                                            cochlearFilterBandwidth[graphFreq],
                                                            BC_0db[graphFreq], direction, mic, AC_2[graphFreq], AC_other[graphFreq],
                                                            noOfAids)
                                                            + level - NL1DLL.MLE[aidType, micIndex, graphFreq]
                                                            - NL1DLL.RECDindiv[graphFreq];
                    }
                }
                if (AC_1[graphFreq] == 999)
                {
                    TccIO[indx] = 999;
                }
                else
                {
                    // The sspl cap applies to the capped curve only; TccIOunl keeps the raw value.
                    TccIO[indx] = Math.Min(TccIOunl[indx], resonanceResponse[graphFreq]);
                }
                level = level + 1;
            }

            for (int i = 0; i < (finishLevel + 1 - startLevel); i++)
            {
                TccIO[i] = Math.Max(0, TccIO[i]);
                TccIOunl[i] = Math.Max(0, TccIOunl[i]);
            }

            // initialise lineType
            for (int indx = 0; indx < (finishLevel + 1 - startLevel); indx++)
            {
                // The vent term is fixed at graphFreq, so across the curve only DCG changes the
                // flag. A point gets 1 when its DCG is below 2 and NL1DLL.VentIn is above -2
                // there.
                if (DCG[indx] < 2 && NL1DLL.VentIn[vent, graphFreq] > -2)
                {
                    lineType[indx] = 1;
                }
                else
                {
                    lineType[indx] = 0;
                }
            }

            return 0;

        }

        /// <summary>
        /// Ear-simulator version of TccInputOutputCurve: after the sspl cap, NL1DLL.ESCD[graphFreq]
        /// is added to both the capped and the uncapped curve. DCG and DCGreir each have 100 slots,
        /// which limits the level span to 100 points. lineType is based on the reir values in
        /// DCGreir.
        /// </summary>
        internal static int EarSimulatorInputOutputCurve(
            ref double[] ESIO, ref double[] ESIOunl, ref int[] AC, ref int[] BC, int graphFreq,
            int startLevel, int finishLevel, int direction, int mic, int limiting, int channels, int target, int aidType,
            ref int[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType, ref int[] lineType)
        {
            var cochlearFilterBandwidth = new double[19];
            var resonanceResponse = new double[19];
            var DCG = new double[100];
            var DCGreir = new double[100];
            int channel, level;
            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            for (channel = 0; channel < 19; channel++)
            {
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel]
                                                        + NL1DLL.BWC[channel];
            }

            double ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;
            NL1DLL.sspl(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            int micIndex = NL1DLL.getDirMicOffset(direction, mic);

            level = startLevel;

            for (int ind = 0; ind < (finishLevel + 1 - startLevel); ind++)
            {
                // DCGreir holds the reir value at each point, whatever the target, and is used
                // only for lineType.
                DCGreir[ind] = NL1DLL.reir(graphFreq, AC_1[graphFreq], ASTLdt, (level + NL1DLL.BWC[graphFreq] - NL1DLL.CF
                                                 - NL1DLL.MLE[aidType, micIndex, graphFreq]),
                                                 cochlearFilterBandwidth[graphFreq],
                                                 BC_0db[graphFreq], AC_2[graphFreq], AC_other[graphFreq], noOfAids);

                if (target == 0)
                {
                    if (AC_1[graphFreq] == 999)
                    {
                        ESIOunl[ind] = 999;
                    }
                    else
                    {
                        ESIOunl[ind] = NL1DLL.reir(graphFreq, AC_1[graphFreq], ASTLdt, (level + NL1DLL.BWC[graphFreq] - NL1DLL.CF
                                                        - NL1DLL.MLE[aidType, micIndex, graphFreq]), cochlearFilterBandwidth[graphFreq],
                                                        BC_0db[graphFreq], AC_2[graphFreq], AC_other[graphFreq], noOfAids)
                                                        + NL1DLL.REURindiv[graphFreq] + level - NL1DLL.MLE[aidType, micIndex, graphFreq]
                                                        - NL1DLL.RECDindiv[graphFreq];
                    }
                }
                else
                {
                    if (AC_1[graphFreq] == 999)
                    {
                        ESIOunl[ind] = 999;
                    }
                    else
                    {
                        ESIOunl[ind] = NL1DLL.rear(graphFreq, AC_1[graphFreq], ASTLdt, (level + NL1DLL.BWC[graphFreq] - NL1DLL.CF
                                                            - NL1DLL.MLE[aidType, micIndex, graphFreq]), cochlearFilterBandwidth[graphFreq],
                                                            BC_0db[graphFreq], direction, mic, AC_2[graphFreq], AC_other[graphFreq], noOfAids)
                                                            + level - NL1DLL.MLE[aidType, micIndex, graphFreq]
                                                            - NL1DLL.RECDindiv[graphFreq];
                    }


                }


                // For a marked entry both curves are set to 999, overwriting the uncapped value
                // written above. Otherwise DCG keeps the capped value before ESCD: an uncapped 88,
                // a limit of 80 and an ESCD of 3 give DCG 80, ESIO 83 and ESIOunl 91.
                if (AC_1[graphFreq] == 999)
                {
                    ESIO[ind] = 999;
                    ESIOunl[ind] = 999;
                }
                else
                {
                    DCG[ind] = Math.Min(ESIOunl[ind], resonanceResponse[graphFreq]);
                    ESIO[ind] = DCG[ind] + NL1DLL.ESCD[graphFreq];
                    ESIOunl[ind] = ESIOunl[ind] + NL1DLL.ESCD[graphFreq];
                }
                level = level + 1;
            }

            for (int i = 0; i < (finishLevel + 1 - startLevel); i++)
            {
                // The floor runs after ESCD has been added, so a negative sum becomes 0.
                ESIO[i] = Math.Max(0, ESIO[i]);
                ESIOunl[i] = Math.Max(0, ESIOunl[i]);
            }

            // initialise lineType
            for (int lvll = 0; lvll < (finishLevel + 1 - startLevel); lvll++)
            {
                if (DCGreir[lvll] < 2 && NL1DLL.VentIn[vent, graphFreq] > -2)
                {
                    lineType[lvll] = 1;
                }
                else
                {
                    lineType[lvll] = 0;
                }
            }

            return 0;

        }

        /// <summary>
        /// Estimates aided speech levels per entry as an rms line with a fixed spread of 15 above
        /// and below it, plus a threshold line. The arrays are filled in place and must each hold
        /// at least 19 entries. Here L is a double, unlike in the other calculations. All four
        /// outputs are floored at 0.
        /// </summary>
        internal static int Speech_o_Gram(
            double[] Speech_rms, double[] Speech_max, double[] Speech_min, double[] Speech_thresh,
            int[] AC, int[] BC, double L, int direction, int mic, int[] ACother, int noOfAids)
        {
            int channel;

            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            double ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;

            for (channel = 0; channel < 19; channel++)
            {
                if (AC_1[channel] == 999)
                {
                    // Marked entries get 999 in all four outputs, and the floor below keeps those
                    // values.
                    Speech_rms[channel] = Speech_max[channel] = 999.0;
                    Speech_thresh[channel] = Speech_min[channel] = 999.0;
                    continue;
                }

                // rear is called at level L with the bandwidth term built inline as uCT + BWC.
                Double gain = NL1DLL.rear(channel, AC_1[channel], ASTLdt, L,
                                         (NL1DLL.uCT[channel] + NL1DLL.BWC[channel]), BC_0db[channel], direction, mic,
                                         AC_2[channel], AC_other[channel], noOfAids);
                // Example: an NL1DLL.S value of 50, a gain of 20 and an L of 65 give 50 + 20 - 5 =
                // 65, so the max is 80 and the min is 50. An L of 70 adds nothing, and each dB
                // above 70 raises all three lines by one.
                Speech_rms[channel] = (NL1DLL.S[channel] + gain + (L - 70.0));
                Speech_max[channel] = Speech_rms[channel] + 15;
                Speech_min[channel] = Speech_rms[channel] - 15;
                // The threshold uses AC_2 and the shared NL1DLL.REDDindiv, so SetREDDindiv or
                // SetREDDindiv9 must run first to affect it.
                Speech_thresh[channel] = AC_2[channel] + NL1DLL.REDDindiv[channel];
            }



            for (channel = 0; channel < 19; channel++)
            {
                Speech_rms[channel] = Math.Max(0, Speech_rms[channel]);
                Speech_max[channel] = Math.Max(0, Speech_max[channel]);
                Speech_min[channel] = Math.Max(0, Speech_min[channel]);
                Speech_thresh[channel] = Math.Max(0, Speech_thresh[channel]);
            }

            return 0;
        }

        #region Audiogram
        /// <summary>
        /// Computes the aided threshold per channel.
        /// AT = DB_hl + (REDD - REUR) - reir(INPUT_LEVEL)
        /// </summary>
        /// <param name="AT"></param>
        /// <param name="AC"></param>
        /// <param name="BC"></param>
        /// <param name="CT"></param>
        /// <param name="dbOption"></param>
        /// <param name="ACother"></param>
        /// <param name="noOfAids"></param>
        /// <returns></returns>
        internal static int AidedThreshold(ref double[] AT, ref int[] AC, ref int[] BC, ref double[] CT, int dbOption, ref int[] ACother, int noOfAids)
        {
            var cochlearFilterBandwidth = new double[19];
            var corrections = new double[19];

            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            int[] AC_other = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            int channel;
            for (channel = 0; channel < 19; channel++)
            {
                cochlearFilterBandwidth[channel] = NL1DLL.uCT[channel] + NL1DLL.BWC[channel];
            }

            double ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;
            for (channel = 0; channel < 19; channel++)
            {
                // Only a dbOption of 1 applies the shared REDDindiv minus REURindiv correction;
                // any other value leaves it at 0. For example, REDD 3 and REUR 1 raise that
                // entry's threshold by 2.
                if (dbOption == 1)
                {
                    corrections[channel] = NL1DLL.REDDindiv[channel] - NL1DLL.REURindiv[channel];
                }
                else
                {
                    corrections[channel] = 0;
                }
            }

            for (channel = 0; channel < 19; channel++)
            {
                // This method checks AC_2 for the 999 marker, while the gain methods check AC_1.
                if (AC_2[channel] == 999)
                {
                    AT[channel] = 999.0;
                    continue;
                }
                // First estimate: the corrected AC_2 value minus a reir gain evaluated with
                // cochlearFilterBandwidth in both the level position and the bandwidth position.
                AT[channel] = AC_2[channel] + corrections[channel]
                    - NL1DLL.reir(channel, AC_1[channel], ASTLdt, cochlearFilterBandwidth[channel],
                    cochlearFilterBandwidth[channel], BC_0db[channel], AC_2[channel], AC_other[channel], noOfAids);
                // The estimate is refined only when it is above CT plus NL1DLL.CF; otherwise it
                // stands as it is. CT must have at least 19 entries.
                if (AT[channel] > (CT[channel] + NL1DLL.CF))
                {
                    // Raises AT in 1 dB steps while it is below the corrected value minus the reir
                    // gain at a level of AT + BWC - CF. The loop stops at the first step where AT
                    // meets or passes that level-dependent target. The result keeps the fraction
                    // of the first estimate plus whole steps, and nothing changes if AT already
                    // meets the target.
                    while (AT[channel] < (AC_2[channel] + corrections[channel]
                                          - NL1DLL.reir(channel, AC_1[channel], ASTLdt, AT[channel] + NL1DLL.BWC[channel]
                                                        - NL1DLL.CF, cochlearFilterBandwidth[channel], BC_0db[channel],
                                                        AC_2[channel], AC_other[channel], noOfAids)))
                    {
                        AT[channel] = AT[channel] + 1.0;
                    }
                }
            }

            for (channel = 0; channel < 19; channel++)
            {
                // Negative thresholds are raised to 0, and 999 markers are kept.
                AT[channel] = Math.Max(0, AT[channel]);
            }

            return 0;
        }

        /** Sets the REUR values(deep canal) for custom fit */
        internal static int SetREURindiv(double[] REUR, int defValues, 
                    int dateOfBirth, int direction, int mic)
        {
            int channel;
            // A defValues of 0 copies the caller's REUR into the shared NL1DLL.REURindiv. Every
            // other value loads the age- and mic-based default row and ignores REUR. This is the
            // opposite polarity to GetREURindiv and SetREURindiv9, where 1 selects the defaults.
            if (defValues == 0)
            {//EXISTING_CLIENT
                for (channel = 0; channel < 19; channel++)
                {
                    NL1DLL.REURindiv[channel] = REUR[channel];
                }
            }
            else
            {//NEW_CLIENT
                // The age index is derived from the current clock, so the default row can change
                // between calls as the day count crosses a band edge.
                int ageBandIndex = GetAgeIndex(dateOfBirth);
                int directionIndex = NL1DLL.getDirMicOffset(direction, mic);
                //Use age-based REURDC values as a default
                for (channel = 0; channel < 19; channel++)
                {
                    NL1DLL.REURindiv[channel]
                                = NL1DLL.REURvalues[ageBandIndex, directionIndex, channel];
                }
            }

            return 0;
        } // end of SetREURindiv()

        //! Gets the default or all channels REURDC values for custom fit
        internal static int GetREURindiv(ref double[] REUR, int defValues,
                    int dateOfBirth, int direction, int mic)
        {
            int channel;
            // A defValues of 1 returns the default row without touching shared state; any other
            // value copies back the current NL1DLL.REURindiv.
            if (defValues == 1)
            {//DEFAULT 
                int ageBandIndex = GetAgeIndex(dateOfBirth);
                int directionIndex = NL1DLL.getDirMicOffset(direction, mic);
                for (channel = 0; channel < 19; channel++)
                {
                    REUR[channel] = NL1DLL.REURvalues[ageBandIndex, directionIndex, channel];
                }
            }
            else
            { //CUSTOM
                for (channel = 0; channel < 19; channel++)
                {
                    REUR[channel] = NL1DLL.REURindiv[channel];
                }
            }

            return 0;
        } // end of GetREURindiv()

        /// <summary>
        /// Gets the default or all channels REURDC values for NL1 custom fit (9-band based)
        /// </summary>
        /// <param name="REUR"></param>
        /// <param name="defValues"></param>
        /// <param name="dateOfBirth"></param>
        /// <param name="direction"></param>
        /// <param name="mic"></param>
        /// <returns></returns>
        internal static int GetREURindiv9(ref double[] REUR, int defValues,
            int dateOfBirth, int direction, int mic)
        {
            // Reduces the 19-entry curve to nine points. Entries 3, 6, 9, 12, 15 and 18 are taken
            // directly, and the other three points are weighted blends of neighbouring pairs whose
            // weights sum to 1. For example, entries 10 and 11 holding 10 and 20 give 0.285 * 10 +
            // 0.715 * 20 = 17.15. REUR needs at least nine slots.
            if (defValues == 1)
            {
                int ageBandIndex = GetAgeIndex(dateOfBirth);
                int directionIndex = NL1DLL.getDirMicOffset(direction, mic);
                REUR[0] = NL1DLL.REURvalues[ageBandIndex, directionIndex, 3];                                           //250
                REUR[1] = NL1DLL.REURvalues[ageBandIndex, directionIndex, 6];                                           //500
                REUR[2] = NL1DLL.REURvalues[ageBandIndex, directionIndex, 9];                                           //1000
                REUR[3] = 0.285 * NL1DLL.REURvalues[ageBandIndex, directionIndex, 10]
                        + 0.715 * NL1DLL.REURvalues[ageBandIndex, directionIndex, 11];      //1500
                REUR[4] = NL1DLL.REURvalues[ageBandIndex, directionIndex, 12];                                          //2000
                REUR[5] = 0.23 * NL1DLL.REURvalues[ageBandIndex, directionIndex, 13]
                        + 0.77 * NL1DLL.REURvalues[ageBandIndex, directionIndex, 14];       //3000
                REUR[6] = NL1DLL.REURvalues[ageBandIndex, directionIndex, 15];                                          //4000
                REUR[7] = 0.23 * NL1DLL.REURvalues[ageBandIndex, directionIndex, 16]
                        + 0.77 * NL1DLL.REURvalues[ageBandIndex, directionIndex, 17];       //6000
                REUR[8] = NL1DLL.REURvalues[ageBandIndex, directionIndex, 18];                                          //8000

            }
            else
            {
                // Same reduction, applied to the stored individual curve.
                REUR[0] = NL1DLL.REURindiv[3];                                              //250
                REUR[1] = NL1DLL.REURindiv[6];                                              //500
                REUR[2] = NL1DLL.REURindiv[9];                                              //1000
                REUR[3] = 0.285 * NL1DLL.REURindiv[10] + 0.715 * NL1DLL.REURindiv[11];      //1500
                REUR[4] = NL1DLL.REURindiv[12];                                             //2000
                REUR[5] = 0.23 * NL1DLL.REURindiv[13] + 0.77 * NL1DLL.REURindiv[14];        //3000
                REUR[6] = NL1DLL.REURindiv[15];                                             //4000
                REUR[7] = 0.23 * NL1DLL.REURindiv[16] + 0.77 * NL1DLL.REURindiv[17];        //6000
                REUR[8] = NL1DLL.REURindiv[18];                                             //8000
            }

            return 0;
        }// end of GetREURindiv9()

        /// <summary>
        /// Sets the RECDindiv values for custom fit
        /// </summary>
        /// <param name="RECD"></param>
        internal static void SetRECDindiv(double[] RECD)
        {
            // Copies the first 19 values into the shared NL1DLL.RECDindiv, which the coupler and
            // ear-simulator calculations read; RECD needs at least 19 entries.
            for (int index = 0; index < 19; index++)
            {
                NL1DLL.RECDindiv[index] = RECD[index];
            }

        }// end of SetRECDindiv()

        /// <summary>
        /// Assigns each frequency to the channel whose crossover range contains it
        /// </summary>
        internal static void BuildCFInChannel(int[] freqInCh, double[] arrCrossOverFreq, int nChannelCount)
        {
            // Writes 10000 into the caller's array at position nChannelCount as the upper bound of
            // the last channel. The array therefore needs nChannelCount + 1 slots and is changed
            // as a side effect.
            arrCrossOverFreq[nChannelCount] = 10000;
            for (int channel = 1; channel <= nChannelCount; channel++)
            {
                for (int freq = 0; freq < 19; freq++)
                {
                    // Each grid entry whose NL1DLL.F value lies in the half-open range from bound
                    // channel - 1 up to bound channel gets that 1-based channel number. Entries
                    // that fall in no range keep the value freqInCh already held. With bounds 0,
                    // 1000 and 10000, a value of exactly 1000 lands in channel 2.
                    if (NL1DLL.F[freq] >= arrCrossOverFreq[channel - 1] && NL1DLL.F[freq] < arrCrossOverFreq[channel])
                    {
                        freqInCh[freq] = channel;
                    }
                }
            }
        }

        /// <summary>
        /// Places channel boundaries where the converted curve AC_2 crosses target levels derived
        /// from its mean, minimum and maximum, then turns those positions into frequencies. The
        /// boundaries are clamped into fixed ranges and given minimum spacing, and each grid entry
        /// gets a channel number in FreqInCh. CFArray is used twice, first for the target levels
        /// and then for the final boundaries, and CFArray[0] stays 0.
        /// </summary>
        internal static int CrossOverFrequencies(ref double[] CFArray, int channels, ref int[] AC, ref int[] BC, ref int[] FreqInCh)
        {
            var crossOverFreq = new double[19];
            double meanThreshold = 0;
            int[] AC_other = new int[19];
            // A new zero-filled nine-entry array is passed in the ACother position of
            // convertAC_BC.
            int[] ACother = new int[9];
            int[] AC_1 = new int[19];
            int[] BC_0db = new int[19];
            int[] AC_2 = new int[19];
            int channel;
            int maxThreshold = 0;
            int minThreshold = 0;
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);

            for (channel = 0; channel < channels; channel++)
            {
                CFArray[channel] = 0;
            }

            // With one channel there is no crossing, so meanMaxMin is skipped. The mapping at the
            // end then gives channel 1 to every entry whose NL1DLL.F value is from 0 up to, but
            // not including, 10000.
            if (channels != 1)
            {
                NL1DLL.meanMaxMin(ref meanThreshold, ref maxThreshold, ref minThreshold, ref AC_2);
            }

            // Target levels: two channels split at the mean, and three split a third of the way
            // from the mean toward the minimum and toward the maximum. Four split at the midpoints
            // to the minimum and maximum plus the mean itself. For example, mean 50, min 20 and
            // max 80 with three channels give 40 and 60. Only 2, 3 or 4 channels get targets.
            if (channels == 2)
            {
                CFArray[1] = meanThreshold;
            }
            if (channels == 3)
            {
                CFArray[1] = (2.0 * meanThreshold + minThreshold) / 3.0;
                CFArray[2] = (2.0 * meanThreshold + maxThreshold) / 3.0;
            }
            if (channels == 4)
            {
                CFArray[1] = (meanThreshold + minThreshold) / 2.0;
                CFArray[2] = meanThreshold;
                CFArray[3] = (meanThreshold + maxThreshold) / 2.0;
            }

            int crossing;
            double ratio, minRatio;
            for (crossing = 1; crossing < channels; crossing++)
            {
                int found = 0;
                double previousPosition = 0;
                // Scans adjacent pairs from entry 3 up to entry 18 for a crossing of the target in
                // either direction, skipping any pair whose first value is 999.
                for (channel = 3; channel < 18; channel++)
                {
                    if (AC_2[channel] == 999)
                    {
                        continue;
                    }
                    if ((AC_2[channel] <= CFArray[crossing] && AC_2[channel + 1] > CFArray[crossing])
                        || (AC_2[channel] >= CFArray[crossing] && AC_2[channel + 1] < CFArray[crossing]))
                    {
                        double position;
                        // The position is a fractional grid index: channel + (target - a) / (b -
                        // a) by linear interpolation, or the midpoint when both values are equal.
                        // For example, pair 9 with values 40 and 60 and a target of 50 gives 9.5.
                        if (AC_2[channel + 1] == AC_2[channel])
                        {
                            position = channel + 0.5;
                        }
                        else
                        {
                            position = (CFArray[crossing] - AC_2[channel] + channel * (AC_2[channel + 1] - AC_2[channel]))
                                       / (AC_2[channel + 1] - AC_2[channel]);
                        }
                        // Index i maps to 125 * 2^(i / 3), so index 3 is 250, index 9 is 1000 and
                        // 9.5 is about 1122. When another crossing is found for the same target,
                        // the boundary is replaced by the frequency at the mean of the last two
                        // positions.
                        if (found == 0)
                        {
                            crossOverFreq[crossing] = 125 * Math.Pow(2, position / 3);
                        }
                        else
                        {
                            crossOverFreq[crossing] = 125 * Math.Pow(2, (position + previousPosition) / 6);
                        }
                        previousPosition = position;
                        found = 1;
                    }
                }
            }

            // Sorting the first channels entries puts the boundaries in ascending order. Entry 0
            // is 0 and every found value is positive, so entry 0 stays first. A crossing that was
            // never found stays 0 and sorts ahead of the others, and the clamps below then raise
            // it to the range's lower bound.
            Array.Sort(crossOverFreq, 0, channels);

            if (channels == 2)
            {
                // Two channels: the single boundary is clamped to the range 700 to 2000.
                crossOverFreq[1] = Math.Max(crossOverFreq[1], 700.0);
                crossOverFreq[1] = Math.Min(crossOverFreq[1], 2000.0);
                CFArray[1] = crossOverFreq[1];
            }
            if (channels == 3)
            {
                crossOverFreq[1] = Math.Max(crossOverFreq[1], 500.0);
                crossOverFreq[1] = Math.Min(crossOverFreq[1], 1500.0);
                crossOverFreq[2] = Math.Max(crossOverFreq[2], 1000.0);
                crossOverFreq[2] = Math.Min(crossOverFreq[2], 3000.0);
                // Three channels: after clamping, if the upper boundary is less than twice the
                // lower one, both are pushed apart by the square root of the shortfall so the
                // ratio becomes exactly 2. For example, 1200 and 1500 (ratio 1.25) are scaled by
                // sqrt(1.6), about 1.265, to about 949 and 1897. This step runs after the clamps,
                // so it can move values outside those ranges.
                minRatio = 2.0;
                ratio = crossOverFreq[2] / crossOverFreq[1];
                if (ratio < minRatio)
                {
                    crossOverFreq[1] = crossOverFreq[1] / Math.Pow(minRatio / ratio, 0.5);
                    crossOverFreq[2] = crossOverFreq[2] * Math.Pow(minRatio / ratio, 0.5);
                }
                CFArray[1] = crossOverFreq[1];
                CFArray[2] = crossOverFreq[2];
            }
            if (channels == 4)
            {
                crossOverFreq[1] = Math.Max(crossOverFreq[1], 500.0);
                crossOverFreq[1] = Math.Min(crossOverFreq[1], 1000.0);
                crossOverFreq[2] = Math.Max(crossOverFreq[2], 1000.0);
                crossOverFreq[2] = Math.Min(crossOverFreq[2], 2000.0);
                crossOverFreq[3] = Math.Max(crossOverFreq[3], 2000.0);
                crossOverFreq[3] = Math.Min(crossOverFreq[3], 4000.0);
                // Four channels: a minimum ratio of 2^(2/3), about 1.587, is enforced between
                // neighbours pair by pair, first boundaries 1 and 2, then 2 and 3. The second step
                // lowers boundary 2, which can narrow the first pair again.
                minRatio = Math.Pow(2.0, 2.0 / 3.0);
                ratio = crossOverFreq[2] / crossOverFreq[1];
                if (ratio < minRatio)
                {
                    crossOverFreq[1] = crossOverFreq[1] / Math.Pow(minRatio / ratio, 0.5);
                    crossOverFreq[2] = crossOverFreq[2] * Math.Pow(minRatio / ratio, 0.5);
                }
                ratio = crossOverFreq[3] / crossOverFreq[2];
                if (ratio < minRatio)
                {
                    crossOverFreq[2] = crossOverFreq[2] / Math.Pow(minRatio / ratio, 0.5);
                    crossOverFreq[3] = crossOverFreq[3] * Math.Pow(minRatio / ratio, 0.5);
                }
                // Finally, the outer pair must span at least 2^(4/3), about 2.52. If it does not,
                // both are scaled by minRatio / sqrt(ratio), which makes the outer ratio exactly
                // minRatio squared. The middle boundary is then reset to their geometric mean, so
                // both gaps equal minRatio.
                ratio = crossOverFreq[3] / crossOverFreq[1];
                if (ratio < Math.Pow(minRatio, 2.0))
                {
                    crossOverFreq[1] = crossOverFreq[1] / (minRatio / Math.Pow(ratio, 0.5));
                    crossOverFreq[3] = crossOverFreq[3] * (minRatio / Math.Pow(ratio, 0.5));
                    crossOverFreq[2] = Math.Pow(crossOverFreq[1] * crossOverFreq[3], 0.5);
                }
                CFArray[1] = crossOverFreq[1];
                CFArray[2] = crossOverFreq[2];
                CFArray[3] = crossOverFreq[3];
            }

            // Same channel assignment as BuildCFInChannel, done on the local array; FreqInCh needs
            // 19 entries.
            crossOverFreq[channels] = 10000;
            for (crossing = 1; crossing <= channels; crossing++)
            {
                for (channel = 0; channel < 19; channel++)
                {
                    if (NL1DLL.F[channel] >= crossOverFreq[crossing - 1] && NL1DLL.F[channel] < crossOverFreq[crossing])
                    {
                        FreqInCh[channel] = crossing;
                    }
                }
            }

            return 0;
        }

        internal static int[] GetAllFrequncies
        {
            get
            {
                return NL1DLL.Frequency;
            }
        }

        /// <summary>
        /// Picks a grid index for the centre of each 1-based channel from the geometric mean of its
        /// bounds, as 3 * log2(mean / 125), with 3.321928 * log10 serving as log2 and the int cast
        /// truncating. The lowest channel uses 250 as its lower bound and the highest uses 8000 as
        /// its upper bound. For example, a split at 1500 gives sqrt(250 * 1500), about 612, then
        /// 6.88, stored as 6; and sqrt(1500 * 8000), about 3464, then 14.38, stored as 14.
        /// </summary>
        internal static int CenterFrequencies(ref double[] centerF, ref double[] CFArray, int channels)
        {
            if (channels == 1)
            {
                // A single channel gets index 11 without any calculation.
                centerF[1] = 11;
            }
            else
            {
                centerF[1] = (int)(3 * (3.321928 * Math.Log10(Math.Sqrt(250 * CFArray[1]) / 125)));
                int channel;
                for (channel = 2; channel < channels; channel++)
                {
                    centerF[channel] = (int)(3 * (3.321928 * Math.Log10(Math.Sqrt(CFArray[channel - 1] * CFArray[channel]) / 125)));
                }
                // After the loop, channel equals channels, so this fills the last slot; centerF
                // needs channels + 1 slots.
                centerF[channel] = (int)(3 * (3.321928 * Math.Log10(Math.Sqrt(CFArray[channel - 1] * 8000) / 125)));
            }
            return 0;
        }

        /// <summary>
        /// Returns 19 per-entry compression thresholds built from NL1DLL.uCT. A bandWidth of 0 adds
        /// the BWC term, and any other value adds NL1DLL.CF instead. A selection of 2 or 3 also
        /// adds the MLE value for aidType and the mic setting; other selections do not.
        /// </summary>
        internal static double[] CompressionThreshold(int bandWidth, int selection, int WBCT, int aidType, int direction, int mic)
        {
            int channel;
            double[] thresholds = new double[19];
            int micIndex = NL1DLL.getDirMicOffset(direction, mic);
            for (channel = 0; channel < 19; channel++)
            {
                if (bandWidth == 0)
                {
                    if (selection == 2 || selection == 3)
                    {
                        thresholds[channel] = NL1DLL.uCT[channel] + NL1DLL.BWC[channel] + NL1DLL.MLE[aidType, micIndex, channel];
                    }
                    else
                    {
                        thresholds[channel] = NL1DLL.uCT[channel] + NL1DLL.BWC[channel];
                    }
                }
                else if (selection == 2 || selection == 3)
                {
                    thresholds[channel] = NL1DLL.uCT[channel] + NL1DLL.MLE[aidType, micIndex, channel] + NL1DLL.CF;
                }
                else
                {
                    thresholds[channel] = NL1DLL.uCT[channel] + NL1DLL.CF;
                }

                // Values within 0.5 of zero are snapped to exactly 0, so -0.3 becomes 0 while -0.6
                // stays.
                if (thresholds[channel] > -0.5 && thresholds[channel] < 0.5)
                {
                    thresholds[channel] = 0;
                }
            }
            return thresholds;
        }

        /// <summary>
        /// Estimates a compression ratio per channel by sampling rear output at 1 dB input steps
        /// from the channel's threshold and fitting a least-squares line; the ratio is the
        /// reciprocal of the slope. Channels are numbered 1 to channels and used directly as grid
        /// indices into AC_1, the limit curve and the threshold array. Slot 0, slots past channels
        /// and skipped 999 channels stay 0.
        /// </summary>
        internal static double[] CompressionRatio(int channels, double[] compressionThresholds, int[] crossOver, int[] centreFreq,
            int[] AC, int[] BC, int direction, int mic, int limiting, int[] ACother, int noOfAids)
        {
            var resonanceResponse = new double[19];
            var inputLevels = new double[1000];
            var outputLevels = new double[1000];
            var cochlearFilterBandwidth = new double[19];
            int[] AC_other = new int[19];
            int[] AC_1 = new int[19];
            int[] BC_0db = new int[19];
            int[] AC_2 = new int[19];
            int index, channel;
            var ratios = new double[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);
            NL1DLL.resr(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            for (index = 0; index < 19; index++)
            {
                cochlearFilterBandwidth[index] = NL1DLL.uCT[index] + NL1DLL.BWC[index];
            }

            double ASTLdt = (AC_1[6] + AC_1[9] + AC_1[12]) / 3;

            for (channel = 1; channel <= channels; channel++)
            {
                if (AC_1[channel] == 999)
                {
                    continue;
                }

                // Sampling starts at the truncated threshold plus NL1DLL.CF. It stops once the
                // output reaches the resr limit or the input reaches 91, so the fit covers only
                // the part of the curve below the limit.
                int inputLevel = (int)compressionThresholds[channel] + NL1DLL.CF;
                int count = 0;
                double output = NL1DLL.rear(channel, AC_1[channel], ASTLdt, inputLevel + NL1DLL.BWC[channel] - NL1DLL.CF,
                    cochlearFilterBandwidth[channel], BC_0db[channel], direction, mic, AC_2[channel], AC_other[channel], noOfAids) + inputLevel;
                while (output < resonanceResponse[channel] && inputLevel < 91)
                {
                    outputLevels[count] = output;
                    inputLevels[count] = inputLevel;
                    inputLevel++;
                    count++;
                    output = NL1DLL.rear(channel, AC_1[channel], ASTLdt, inputLevel + NL1DLL.BWC[channel] - NL1DLL.CF,
                        cochlearFilterBandwidth[channel], BC_0db[channel], direction, mic, AC_2[channel], AC_other[channel], noOfAids) + inputLevel;
                }

                // With fewer than two samples there is no slope, so 999 is reported.
                if (count < 2)
                {
                    ratios[channel] = 999;
                }
                else
                {
                    double sumX = 0;
                    double sumY = 0;
                    double sumXY = 0;
                    double sumXX = 0;
                    for (index = 0; index < count; index++)
                    {
                        sumX += inputLevels[index];
                        sumXX += Math.Pow(inputLevels[index], 2);
                        sumY += outputLevels[index];
                        sumXY += inputLevels[index] * outputLevels[index];
                    }
                    // Least-squares slope written as (Σx·Σy − n·Σxy) / ((Σx)² − n·Σx²). For
                    // example, the points (50, 70), (51, 70.5) and (52, 71) give -3 / -6 = 0.5,
                    // which is a ratio of 2.
                    double slope = (sumX * sumY - count * sumXY) / (Math.Pow(sumX, 2) - count * sumXX);
                    ratios[channel] = 1 / slope;
                }
            }
            return ratios;
        }

        /// <summary>
        /// Computes the gain per channel at one input level. For each channel from 1 to channels it
        /// looks up a grid index in centreFreq, runs a full 19-entry calculation chosen by
        /// selection, and keeps only that index. Selection 0 uses insertion gain, 1 aided gain, 2
        /// coupler gain and 3 coupler gain plus ESCD; any other value leaves Gain unchanged. The
        /// full calculation is repeated once per channel.
        /// </summary>
        internal static int GainAt(ref double[] Gain, int level, int channels, int bandWidth, int selection, int[] centreFreq,
            int[] AC, int[] BC, int direction, int mic, int limiting, int target, int aidType, int[] ACother, int noOfAids,
            int tubing, int vent, int RECDmeasType)
        {
            var gains = new double[19];
            var resonanceResponse = new double[19];
            int[] AC_other = new int[19];
            int[] AC_1 = new int[19];
            int[] BC_0db = new int[19];
            int[] AC_2 = new int[19];
            int channel;
            int[] lineType = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref AC_other, ref AC, ref BC, ref ACother);
            NL1DLL.resr(ref resonanceResponse, ref AC_1, ref BC_0db, channels, limiting);

            for (channel = 1; channel <= channels; channel++)
            {
                int freq = centreFreq[channel];
                int inputLevel;
                // A bandWidth of 0 uses the level as given. Otherwise the level is shifted by BWC
                // - CF at the channel's centre index and truncated: a level of 50 with BWC minus
                // CF of -7.4 gives 42.6, stored as 42.
                if (bandWidth == 0)
                {
                    inputLevel = level;
                }
                else
                {
                    inputLevel = (int)(level + NL1DLL.BWC[freq] - NL1DLL.CF);
                }

                if (selection == 0)
                {
                    RealEarInsertionGain(ref gains, ref AC, ref BC, inputLevel, limiting, channels, direction, mic, ref ACother, noOfAids);
                    Gain[channel] = gains[freq];
                }
                if (selection == 1)
                {
                    // The shifted level goes in as L and the unshifted one as level, so rear runs
                    // at the shifted level while the limit is referenced to the unshifted one.
                    RealEarAidedGain(ref gains, ref AC, ref BC, inputLevel, direction, mic, limiting, channels, ref ACother, noOfAids, true, level);
                    Gain[channel] = gains[freq];
                }
                if (selection == 2 || selection == 3)
                {
                    // The same split of levels applies here. The lineType that TccCouplerGain
                    // fills goes into a local array and is not returned.
                    TccCouplerGain(ref gains, ref AC, ref BC, inputLevel, direction, mic, limiting, channels, target, aidType,
                        ref ACother, noOfAids, true, level, tubing, vent, RECDmeasType, ref lineType);
                    Gain[channel] = gains[freq];
                    if (selection == 3)
                    {
                        Gain[channel] = Gain[channel] + NL1DLL.ESCD[freq];
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Gain at an input level of 50, computed through GainAt. Only the first five centreFreq
        /// entries are converted, truncated to int, so channels up to 4 are usable and centreFreq
        /// needs at least five entries. G50 needs channels + 1 slots.
        /// </summary>
        internal static int Gain50(double[] G50, int channels, int bandWidth, int selection, ref double[] centreFreq,
            ref int[] AC, ref int[] BC, int direction, int mic, int limiting, int target, int aidType, ref int[] ACother,
            int noOfAids, int tubing, int vent, int RECDmeasType)
        {
            int[] centreFreqIndex = new int[5];
            for (int index = 0; index < 5; index++)
            {
                centreFreqIndex[index] = (int)centreFreq[index];
            }
            GainAt(ref G50, 50, channels, bandWidth, selection, centreFreqIndex, AC, BC, direction, mic, limiting, target, aidType,
                new int[19], noOfAids, tubing, vent, RECDmeasType);
            return 0;
        }

        /// <summary>
        /// Same as Gain50, at an input level of 80.
        /// </summary>
        internal static int Gain80(ref double[] G80, int channels, int bandWidth, int selection, ref double[] centreFreq,
            ref int[] AC, ref int[] BC, int direction, int mic, int limiting, int target, int aidType, ref int[] ACother,
            int noOfAids, int tubing, int vent, int RECDmeasType)
        {
            int[] centreFreqIndex = new int[5];
            for (int index = 0; index < 5; index++)
            {
                centreFreqIndex[index] = (int)centreFreq[index];
            }
            GainAt(ref G80, 80, channels, bandWidth, selection, centreFreqIndex, AC, BC, direction, mic, limiting, target, aidType,
                new int[19], noOfAids, tubing, vent, RECDmeasType);
            return 0;
        }

        /// <summary>
        /// Forwards the arguments to NL1DLL.setBWC and returns 0.
        /// </summary>
        internal static int setBWC(int channels, double[] crossOver, int WBCT)
        {
            NL1DLL.setBWC(channels, crossOver, WBCT);
            return 0;
        }

        /// <summary>
        /// Fills three 19-entry arrays. MAF is the NL1DLL.REDDvalues default minus the REURaa row
        /// for the mic setting, and BWC and ESCD are copied from NL1DLL. The default REDD table is
        /// used here, not the individual curve set by SetREDDindiv.
        /// </summary>
        internal static int ReturnValues(ref double[] MAF, ref double[] BWC, ref double[] ESCD, int direction, int mic)
        {
            int micIndex;
            micIndex = NL1DLL.getDirMicOffset(direction, mic);
            for (int channel = 0; channel < 19; channel++)
            {
                MAF[channel] = NL1DLL.REDDvalues[channel] - (NL1DLL.REURaa[micIndex, channel]);
                BWC[channel] = NL1DLL.BWC[channel];
                ESCD[channel] = NL1DLL.ESCD[channel];

            }
            return 0;
        }

        /// <summary>
        /// Copies row tubing of NL1DLL.Tubing into the caller's array, which needs at least 19
        /// slots.
        /// </summary>
        internal static int GetTubing(ref double[] Tubing, int tubing)
        {
            for (int freq = 0; freq < 19; freq++)
            {
                Tubing[freq] = NL1DLL.Tubing[tubing, freq];
            }
            return 0;
        } // end of GetTubing()


        /// <summary>
        /// Nine-point reduction of the same row, with the picks and weights used by GetREURindiv9.
        /// </summary>
        internal static int GetTubing9(ref double[] Tubing, int tubing)
        {
            Tubing[0] = NL1DLL.Tubing[tubing, 3];                                               //250
            Tubing[1] = NL1DLL.Tubing[tubing, 6];                                               //500
            Tubing[2] = NL1DLL.Tubing[tubing, 9];                                               //1000
            Tubing[3] = 0.285 * NL1DLL.Tubing[tubing, 10] + 0.715 * NL1DLL.Tubing[tubing, 11];  //1500
            Tubing[4] = NL1DLL.Tubing[tubing, 12];                                              //2000
            Tubing[5] = 0.23 * NL1DLL.Tubing[tubing, 13] + 0.77 * NL1DLL.Tubing[tubing, 14];    //3000
            Tubing[6] = NL1DLL.Tubing[tubing, 15];                                              //4000
            Tubing[7] = 0.23 * NL1DLL.Tubing[tubing, 16] + 0.77 * NL1DLL.Tubing[tubing, 17];    //6000
            Tubing[8] = NL1DLL.Tubing[tubing, 18];                                              //8000
            return 0;
        } // end of GetTubing9()

        /// <summary>
        /// Copies row vent of NL1DLL.Ventout into the caller's array, which needs at least 19
        /// slots.
        /// </summary>
        internal static int GetVentOut(ref double[] Ventout, int vent)
        {
            for (int freq = 0; freq < 19; freq++)
            {
                Ventout[freq] = NL1DLL.Ventout[vent, freq];
            }
            return 0;

        } // end of GetVentOut()

        /// <summary>
        /// Nine-point reduction of the vent row, with the same picks and weights as GetTubing9.
        /// </summary>
        internal static int GetVentOut9(ref double[] Ventout, int vent)
        {
            Ventout[0] = NL1DLL.Ventout[vent, 3];                                               //250
            Ventout[1] = NL1DLL.Ventout[vent, 6];                                               //500
            Ventout[2] = NL1DLL.Ventout[vent, 9];                                               //1000
            Ventout[3] = 0.285 * NL1DLL.Ventout[vent, 10] + 0.715 * NL1DLL.Ventout[vent, 11];   //1500
            Ventout[4] = NL1DLL.Ventout[vent, 12];                                              //2000
            Ventout[5] = 0.23 * NL1DLL.Ventout[vent, 13] + 0.77 * NL1DLL.Ventout[vent, 14];     //3000
            Ventout[6] = NL1DLL.Ventout[vent, 15];                                              //4000
            Ventout[7] = 0.23 * NL1DLL.Ventout[vent, 16] + 0.77 * NL1DLL.Ventout[vent, 17];     //6000
            Ventout[8] = NL1DLL.Ventout[vent, 18];                                              //8000
            return 0;
        } // end of GetVentOut9()
        /// <summary>
        /// Compute the maximum power output (MPO) for a specified AC
        /// </summary>
        /// <param name="MPO"></param>
        /// <param name="type"></param>
        /// <param name="AC"></param>
        /// <param name="BC"></param>
        /// <param name="channels"></param>
        /// <param name="limiting"></param>
        /// <returns></returns>
        internal static int getMPO(ref double[] MPO, int type, ref int[] AC,
                                ref int[] BC, int channels, int limiting)
        {
            // F and freqInCurrentChannel only fill the AC_other and ACother positions of
            // convertAC_BC; the nine-entry array starts zero-filled.
            var F = new int[19];
            var freqInCurrentChannel = new int[9];

            int channel;

            int[] BC_0db = new int[19];
            int[] AC_1 = new int[19];
            int[] AC_2 = new int[19];
            NL1DLL.convertAC_BC(ref AC_1, ref BC_0db, ref AC_2, ref F, ref AC, ref BC, ref freqInCurrentChannel);

            // A type of 0 fills MPO from the resr curve and any other value from the sspl curve,
            // the same curves the real-ear and coupler calculations use as caps. Entries marked
            // 999 in AC_1 are overwritten with 999 afterwards.
            if (type == 0)
            {
                NL1DLL.resr(ref MPO, ref AC_1, ref BC_0db, channels, limiting);
            }
            else
            {
                NL1DLL.sspl(ref MPO, ref AC_1, ref BC_0db, channels, limiting);
            }

            for (channel = 0; channel < 19; channel++)
            {
                if (AC_1[channel] == 999)
                {
                    MPO[channel] = 999.0;
                }
            }

            return 0;

        }// end of getMPO()

        internal static int GetREDDindiv(ref double[] REDD, int defValues)
        {
            int channel;
            // A defValues of 1 returns the default NL1DLL.REDDvalues; any other value returns the
            // current individual curve.
            if (defValues == 1)
            {
                for (channel = 0; channel < 19; channel++)
                {
                    REDD[channel] = NL1DLL.REDDvalues[channel];
                }
            }
            else
            {
                for (channel = 0; channel < 19; channel++)
                {
                    REDD[channel] = NL1DLL.REDDindiv[channel];
                }
            }
            return 0;
        } // end of GetREDDindiv()

        internal static int GetREDDindiv9(ref double[] REDD, int defValues)
        {
            // Nine-point reduction with the same picks and weights as GetREURindiv9, from the
            // default table or the individual curve.
            if (defValues == 1)
            {
                REDD[0] = NL1DLL.REDDvalues[3];                                             //250
                REDD[1] = NL1DLL.REDDvalues[6];                                             //500
                REDD[2] = NL1DLL.REDDvalues[9];                                             //1000
                REDD[3] = 0.285 * NL1DLL.REDDvalues[10] + 0.715 * NL1DLL.REDDvalues[11];    //1500
                REDD[4] = NL1DLL.REDDvalues[12];                                            //2000
                REDD[5] = 0.23 * NL1DLL.REDDvalues[13] + 0.77 * NL1DLL.REDDvalues[14];      //3000
                REDD[6] = NL1DLL.REDDvalues[15];                                            //4000
                REDD[7] = 0.23 * NL1DLL.REDDvalues[16] + 0.77 * NL1DLL.REDDvalues[17];      //6000
                REDD[8] = NL1DLL.REDDvalues[18];                                            //8000
            }
            else
            {
                REDD[0] = NL1DLL.REDDindiv[3];                                              //250
                REDD[1] = NL1DLL.REDDindiv[6];                                              //500
                REDD[2] = NL1DLL.REDDindiv[9];                                              //1000
                REDD[3] = 0.285 * NL1DLL.REDDindiv[10] + 0.715 * NL1DLL.REDDindiv[11];      //1500
                REDD[4] = NL1DLL.REDDindiv[12];                                             //2000
                REDD[5] = 0.23 * NL1DLL.REDDindiv[13] + 0.77 * NL1DLL.REDDindiv[14];        //3000
                REDD[6] = NL1DLL.REDDindiv[15];                                             //4000
                REDD[7] = 0.23 * NL1DLL.REDDindiv[16] + 0.77 * NL1DLL.REDDindiv[17];        //6000
                REDD[8] = NL1DLL.REDDindiv[18];                                             //8000
            }
            return 0;
        } // end of GetREDDindiv9()

        /// <summary>
        /// Sets the shared NL1DLL.REDDindiv, which Speech_o_Gram and AidedThreshold read. A
        /// defValues of 1 resets it to NL1DLL.REDDvalues and ignores REDD; any other value copies
        /// 19 entries from REDD. Unlike the other members this one is public, although the class is
        /// internal.
        /// </summary>
        public static int SetREDDindiv(double[] REDD, int defValues)
        {
            int channel;
            if (defValues == 1)
            {
                for (channel = 0; channel < 19; channel++)
                {
                    NL1DLL.REDDindiv[channel] = NL1DLL.REDDvalues[channel];
                }
            }
            else
            {
                for (channel = 0; channel < 19; channel++)
                {
                    NL1DLL.REDDindiv[channel] = REDD[channel];
                }
            }
            return 0;
        } // end of SetREDDindiv()

        /// <summary>
        /// Expands a nine-point curve into the 19-entry NL1DLL.REDDindiv, or resets it to the
        /// default table when defValues is 1. Entries 0 to 3 repeat point 0, and the entries
        /// between points 0 and 1 and between points 1 and 2 are one-third and two-third blends.
        /// The upper entries blend neighbours with weights of 0.47/0.53 and 0.83/0.17, truncated
        /// toward zero. For example, points 6 and 9 give 7 and 8, and points 10 and 15 give 12.65,
        /// stored as 12.
        /// </summary>
        internal static int SetREDDindiv9(ref double[] REDD, int defValues)
        {
            if (defValues == 1)
            {
                for (int channel = 0; channel < 19; channel++)
                {
                    NL1DLL.REDDindiv[channel] = NL1DLL.REDDvalues[channel];
                }
            }
            else
            {
                NL1DLL.REDDindiv[0] = REDD[0];
                NL1DLL.REDDindiv[1] = REDD[0];
                NL1DLL.REDDindiv[2] = REDD[0];
                NL1DLL.REDDindiv[3] = REDD[0];
                NL1DLL.REDDindiv[4] = (2.0 * REDD[0] + REDD[1]) / 3.0;
                NL1DLL.REDDindiv[5] = (REDD[0] + 2.0 * REDD[1]) / 3.0;
                NL1DLL.REDDindiv[6] = REDD[1];
                NL1DLL.REDDindiv[7] = (2.0 * REDD[1] + REDD[2]) / 3.0;
                NL1DLL.REDDindiv[8] = (REDD[1] + 2.0 * REDD[2]) / 3.0;
                NL1DLL.REDDindiv[9] = REDD[2];
                NL1DLL.REDDindiv[10] = (int)(0.47 * REDD[2] + 0.53 * REDD[3]);
                NL1DLL.REDDindiv[11] = (int)(0.83 * REDD[3] + 0.17 * REDD[4]);
                NL1DLL.REDDindiv[12] = REDD[4];
                NL1DLL.REDDindiv[13] = (int)(0.47 * REDD[4] + 0.53 * REDD[5]);
                NL1DLL.REDDindiv[14] = (int)(0.83 * REDD[5] + 0.17 * REDD[6]);
                NL1DLL.REDDindiv[15] = REDD[6];
                NL1DLL.REDDindiv[16] = (int)(0.47 * REDD[6] + 0.53 * REDD[7]);
                NL1DLL.REDDindiv[17] = (int)(0.83 * REDD[7] + 0.17 * REDD[8]);
                NL1DLL.REDDindiv[18] = REDD[8];
            }
            return 0;
        } // end of SetREDDindiv9()

        /// <summary>
        /// Same expansion into NL1DLL.REURindiv. A defValues of 1 instead loads the age- and
        /// mic-based default row, matching GetREURindiv but not SetREURindiv, where 0 selects the
        /// copy.
        /// </summary>
        internal static int SetREURindiv9(ref double[] REUR, int defValues, int dateOfBirth, int direction, int mic)
        {
            if (defValues == 1)
            {
                int ageBandIndex = GetAgeIndex(dateOfBirth);
                int directionIndex = NL1DLL.getDirMicOffset(direction, mic);
                for (int channel = 0; channel < 19; channel++)
                {
                    NL1DLL.REURindiv[channel] = NL1DLL.REURvalues[ageBandIndex, directionIndex, channel];
                }
            }
            else
            {
                NL1DLL.REURindiv[0] = REUR[0];
                NL1DLL.REURindiv[1] = REUR[0];
                NL1DLL.REURindiv[2] = REUR[0];
                NL1DLL.REURindiv[3] = REUR[0];
                NL1DLL.REURindiv[4] = (2.0 * REUR[0] + REUR[1]) / 3.0;
                NL1DLL.REURindiv[5] = (REUR[0] + 2.0 * REUR[1]) / 3.0;
                NL1DLL.REURindiv[6] = REUR[1];
                NL1DLL.REURindiv[7] = (2.0 * REUR[1] + REUR[2]) / 3.0;
                NL1DLL.REURindiv[8] = (REUR[1] + 2.0 * REUR[2]) / 3.0;
                NL1DLL.REURindiv[9] = REUR[2];
                NL1DLL.REURindiv[10] = (int)(0.47 * REUR[2] + 0.53 * REUR[3]);
                NL1DLL.REURindiv[11] = (int)(0.83 * REUR[3] + 0.17 * REUR[4]);
                NL1DLL.REURindiv[12] = REUR[4];
                NL1DLL.REURindiv[13] = (int)(0.47 * REUR[4] + 0.53 * REUR[5]);
                NL1DLL.REURindiv[14] = (int)(0.83 * REUR[5] + 0.17 * REUR[6]);
                NL1DLL.REURindiv[15] = REUR[6];
                NL1DLL.REURindiv[16] = (int)(0.47 * REUR[6] + 0.53 * REUR[7]);
                NL1DLL.REURindiv[17] = (int)(0.83 * REUR[7] + 0.17 * REUR[8]);
                NL1DLL.REURindiv[18] = REUR[8];
            }
            return 0;
        } // end of SetREURindiv9()

        /// <summary>
        /// Same nine-to-19 expansion into NL1DLL.RECDindiv, with no default branch. The int casts
        /// truncate negative blends toward zero as well, so -2.6 is stored as -2.
        /// </summary>
        internal static int SetRECDindiv9(ref double[] RECD)
        {
            NL1DLL.RECDindiv[0] = RECD[0];
            NL1DLL.RECDindiv[1] = RECD[0];
            NL1DLL.RECDindiv[2] = RECD[0];
            NL1DLL.RECDindiv[3] = RECD[0];
            NL1DLL.RECDindiv[4] = (2.0 * RECD[0] + RECD[1]) / 3.0;
            NL1DLL.RECDindiv[5] = (RECD[0] + 2.0 * RECD[1]) / 3.0;
            NL1DLL.RECDindiv[6] = RECD[1];
            NL1DLL.RECDindiv[7] = (2.0 * RECD[1] + RECD[2]) / 3.0;
            NL1DLL.RECDindiv[8] = (RECD[1] + 2.0 * RECD[2]) / 3.0;
            NL1DLL.RECDindiv[9] = RECD[2];
            NL1DLL.RECDindiv[10] = (int)(0.47 * RECD[2] + 0.53 * RECD[3]);
            NL1DLL.RECDindiv[11] = (int)(0.83 * RECD[3] + 0.17 * RECD[4]);
            NL1DLL.RECDindiv[12] = RECD[4];
            NL1DLL.RECDindiv[13] = (int)(0.47 * RECD[4] + 0.53 * RECD[5]);
            NL1DLL.RECDindiv[14] = (int)(0.83 * RECD[5] + 0.17 * RECD[6]);
            NL1DLL.RECDindiv[15] = RECD[6];
            NL1DLL.RECDindiv[16] = (int)(0.47 * RECD[6] + 0.53 * RECD[7]);
            NL1DLL.RECDindiv[17] = (int)(0.83 * RECD[7] + 0.17 * RECD[8]);
            NL1DLL.RECDindiv[18] = RECD[8];
            return 0;
        } // end of SetRECDindiv9()

        /// <summary>
        /// Returns the 19-entry NL1DLL.MLE row for aidType and the mic setting, the same values the
        /// coupler and ear-simulator calculations subtract.
        /// </summary>
        internal static double[] GetMLE(int aidType, int direction, int mic)
        {
            int channel;
            double[] MLE = new double[19];
            int aidIndex = aidType;
            int micIndex = NL1DLL.getDirMicOffset(direction, mic);
            for (channel = 0; channel < 19; channel++)
            {
                MLE[channel] = NL1DLL.MLE[aidIndex, micIndex, channel];
            }
            return MLE;
        } // end of GetMLE()

        #endregion

    }
}
