/*
 * Computes per-band target values over 19 bands by driving one NL1DLL instance: insertion, aided,
 * coupler and ear-simulator gains, input-output curves, speech levels, aided thresholds,
 * compression thresholds and ratios, crossover and centre frequencies, and maximum outputs. Most
 * gain methods follow one path: convertAC_BC expands the caller's AC, BC and ACother arrays into
 * 19-entry arrays, RTS is built from uCT plus BWC, a ceiling array comes from resr or sspl, reir
 * or rear gives a per-band value, and the result is capped, floored at zero, and left at 999
 * wherever the converted AC entry is 999. The individual arrays REURindiv, REDDindiv and RECDindiv
 * live on that shared instance, so the Set methods change what later gain, curve and threshold
 * calls return. Methods ending in 9 convert between 19-entry and 9-entry forms.
 */
using System;


namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// All state sits in m_objNl1; the methods keep no fields of their own. Two calls with the same
    /// arguments can therefore differ only through the current date, the individual arrays changed
    /// by the Set methods, and whatever else the calls leave on that instance.
    /// </summary>
    class NALNL1 : IDisposable
    {
        #region Public Methods
        /// <summary>
        /// Public, so callers can read or replace the instance directly. Every method dereferences
        /// it, and Dispose sets it to null.
        /// </summary>
        public NL1DLL m_objNl1 = new NL1DLL();

        /// <summary>
        /// Turns a birth date into the row index used for RECDvalues and REURvalues; the returned
        /// index must fall within their row range.
        /// </summary>
        public int GetAgeIndex(int nDateOfBirth)
        {
            DateTime today = DateTime.Now;
            int day = today.Day;
            int month = today.Month;
            // Year times 10000 plus month times 100 plus day packs today's date into one integer.
            // Month and day both stay below 100, so each field keeps its own digits and a later
            // date always gives a larger number. nDateOfBirth must use the same packing for the
            // difference to grow with age.
            long yearMonthDay = today.Year * 10000 + month * 100 + day;
            // The raw difference of the two packed numbers, not a count of days, goes to ageIndex.
            return m_objNl1.ageIndex(yearMonthDay - nDateOfBirth);
        }

        /// <summary>
        /// Returns a new 19-entry array. valueUse 0 takes the table row for the caller's age, 1
        /// takes fixed row 5, and any other value starts from the stored RECDindiv. Table rows get
        /// RECDcic added for aidType 0, and get Ventout (plus Tubing for aidType 3) only when
        /// measType is 2. Stored individual values are the other way round: they are returned
        /// unchanged when measType is 2 and get the vent and tubing corrections otherwise.
        /// </summary>
        public double[] GetRECDindiv(int measType, int valueUse,
            int dateOfBirth, int aidType, int tubing, int vent)
        {
            int ageIndex, i;
            double[] RECD = new double[19];
            switch (valueUse)
            {
                case 0: /* From Table  */
                    // GetAgeIndex reads the current date, so the same dateOfBirth can select a
                    // different row on a later day.
                    ageIndex = GetAgeIndex(dateOfBirth);
                    for (i = 0; i < 19; i++)
                    {
                        if (aidType == 0)
                        {
                            RECD[i] = m_objNl1.RECDvalues[ageIndex, i] +
                                        m_objNl1.RECDcic[i];
                        }
                        else
                        {
                            RECD[i] = m_objNl1.RECDvalues[ageIndex, i];
                        }
                        if (measType == 2)
                        {/* coupler measurement  */
                            // aidType 3 is the only type that adds the Tubing row on top of
                            // Ventout; vent and tubing are used directly as row indices and must
                            // be in range.
                            if (aidType != 3 /* wm  */)
                            {
                                RECD[i] = RECD[i] + m_objNl1.Ventout[vent, i];
                            }
                            else
                            {
                                RECD[i] = RECD[i] + m_objNl1.Ventout[vent, i] +
                                                m_objNl1.Tubing[tubing, i];
                            }
                        }
                    }
                    break;

                case 1: /* Default for Adult */
                    // Fixed row 5 replaces the age lookup, so dateOfBirth has no effect on this
                    // path.
                    ageIndex = 5;
                    for (i = 0; i < 19; i++)
                    {
                        if (aidType == 0)
                        {
                            RECD[i] = m_objNl1.RECDvalues[ageIndex, i] +
                                    m_objNl1.RECDcic[i];
                        }
                        else
                        {
                            RECD[i] = m_objNl1.RECDvalues[ageIndex, i];
                        }
                        if (measType == 2)
                        {   /* coupler measurement  */
                            if (aidType != 3 /* wm  */)
                            {
                                RECD[i] = RECD[i] + m_objNl1.Ventout[vent, i];
                            }
                            else
                            {
                                RECD[i] = RECD[i] + m_objNl1.Ventout[vent, i] +
                                                m_objNl1.Tubing[tubing, i];
                            }
                        }
                    }
                    break;

                // Reached for every valueUse other than 0 and 1, negative values included.
                // RECDindiv holds whatever SetRECDindiv or SetRECDindiv9 last stored.
                default:/* values from spreadsheet  */
                    if (measType == 2)
                    {/* coupler measurement  */
                        for (i = 0; i < 19; i++)
                        {
                            RECD[i] = m_objNl1.RECDindiv[i];
                        }
                    }
                    else
                    {/* real ear measurement  */

                        for (i = 0; i < 19; i++)
                        {
                            if (aidType != 3 /* wm  */)
                            {
                                RECD[i] = m_objNl1.RECDindiv[i] + m_objNl1.Ventout[vent, i];
                            }
                            else
                            {
                                RECD[i] = m_objNl1.RECDindiv[i] + m_objNl1.Ventout[vent, i] +
                                                m_objNl1.Tubing[tubing, i];
                            }
                        }
                    }
                    break;
            }
            return RECD;
        }

        /// <summary>
        /// Uses the same three sources and corrections as GetRECDindiv, built in a local 19-entry
        /// array, then reduces them into the first nine entries of RECD, which must have at least
        /// nine elements. Always returns 0.
        /// </summary>
        public int GetRECDindiv9(ref double[] RECD, int measType, int valueUse, int dateOfBirth,
            int aidType, int tubing, int vent)
        {

            int ageIndex, i;
            double[] RECD19 = new double[19];

            if (valueUse == 0)  /* From Table  */
            {
                ageIndex = GetAgeIndex(dateOfBirth);
                for (i = 0; i < 19; i++)
                {
                    if (aidType == 0)
                    {
                        RECD19[i] = m_objNl1.RECDvalues[ageIndex, i] +
                                m_objNl1.RECDcic[i];
                    }
                    else
                    {
                        RECD19[i] = m_objNl1.RECDvalues[ageIndex, i];
                    }
                    if (measType == 2)  /* coupler measurement  */
                    {
                        if (aidType != 3 /* wm  */)
                        {
                            RECD19[i] = RECD19[i] + m_objNl1.Ventout[vent, i];
                        }
                        else
                        {
                            RECD19[i] = RECD19[i] + m_objNl1.Ventout[vent, i] +
                                                    m_objNl1.Tubing[tubing, i];
                        }
                    }
                }
            }
            else if (valueUse == 1) /* Default for Adult */
            {
                ageIndex = 5;
                for (i = 0; i < 19; i++)
                {
                    if (aidType == 0)
                    {
                        RECD19[i] = m_objNl1.RECDvalues[ageIndex, i] +
                                m_objNl1.RECDcic[i];
                    }
                    else
                    {
                        RECD19[i] = m_objNl1.RECDvalues[ageIndex, i];
                    }
                    if (measType == 2)  /* coupler measurement  */
                    {
                        if (aidType != 3 /* wm  */)
                        {
                            RECD19[i] = RECD19[i] + m_objNl1.Ventout[vent, i];
                        }
                        else
                        {
                            RECD19[i] = RECD19[i] + m_objNl1.Ventout[vent, i] +
                                                    m_objNl1.Tubing[tubing, i];
                        }
                    }
                }
            }
            else
            {
                if (measType == 2)  /* coupler measurement  */
                {
                    for (i = 0; i < 19; i++)
                    {
                        RECD19[i] = m_objNl1.RECDindiv[i];
                    }
                }
                else /* real ear measurement  */
                {
                    for (i = 0; i < 19; i++)
                    {
                        if (aidType != 3 /* wm  */)
                        {
                            RECD19[i] = m_objNl1.RECDindiv[i] + m_objNl1.Ventout[vent, i];
                        }
                        else
                        {
                            RECD19[i] = m_objNl1.RECDindiv[i] + m_objNl1.Ventout[vent, i] +
                                                    m_objNl1.Tubing[tubing, i];
                        }
                    }
                }
            }
            // Same nine-point reduction as the other 9 methods: entries 3, 6, 9, 12, 15 and 18 are
            // copied, and the outputs in between blend neighbours, 0.285/0.715 for 10 and 11 and
            // 0.23/0.77 for 13/14 and 16/17. Example: RECD19[10] = 4 and RECD19[11] = 8 give
            // RECD[3] = 1.14 + 5.72 = 6.86.
            RECD[0] = RECD19[3];
            RECD[1] = RECD19[6];
            RECD[2] = RECD19[9];
            RECD[3] = 0.285 * RECD19[10] + 0.715 * RECD19[11];
            RECD[4] = RECD19[12];
            RECD[5] = 0.23 * RECD19[13] + 0.77 * RECD19[14];
            RECD[6] = RECD19[15];
            RECD[7] = 0.23 * RECD19[16] + 0.77 * RECD19[17];
            RECD[8] = RECD19[18];
            return 0;
        }


        /// <summary>
        /// Fills REIR with 19 gains from reir at input level L. Each band is capped so that gain
        /// plus L plus the REURaa entry for the direction and mic setting does not exceed the resr
        /// ceiling, and is then floored at 0. Bands whose converted AC is 999 get 999 without
        /// calling reir. Always returns 0.
        /// </summary>
        public int RealEarInsertionGain(ref double[] REIR, ref int[] AC, ref int[] BC, int L,
                int limiting, int channels, int direction,
                int mic, ref int[] ACother, int noOfAids)
        {

            double[] RTS = new double[19];
            double[] MCL = new double[19];
            int[] slope = new int[19];
            int i;
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            // convertAC_BC fills the four 19-entry locals; everything after this reads those
            // converted arrays rather than AC and BC.
            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);

            // AC19 holds ints, so the sum is divided using integer division before it is widened
            // to double: 40 + 50 + 61 = 151 gives 50, not 50.33.
            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;

            // resr fills MCL, the ceiling used by the cap below, from the converted thresholds,
            // channel count and limiting option.
            m_objNl1.resr(ref MCL, ref AC19, ref BC19, channels, limiting);

            int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);

            for (i = 0; i < 19; i++)
            {
                // RTS per band is uCT plus BWC as they stand on the instance at the moment of the
                // call.
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            for (i = 0; i < 19; i++)
            {
                if (AC19[i] == 999)
                {
                    REIR[i] = 999;
                }
                else
                {
                    // The gain is raised to an output level by adding L and REURaa, compared with
                    // MCL, then lowered by the same amounts. Example: reir 20, L 65, REURaa 5
                    // gives 90; with MCL 85 the band becomes 85 - 70 = 15, while with MCL 95 it
                    // stays 20.
                    double temp = m_objNl1.reir(i, AC19[i], meanAC, L, RTS[i], BC19[i], otherAC19[i],
                                         slope[i], noOfAids) + L + m_objNl1.REURaa[dirMicOffset, i];
                    REIR[i] = System.Math.Min(temp, MCL[i]);
                    REIR[i] += -L - m_objNl1.REURaa[dirMicOffset, i];
                }
            }
            for (i = 0; i < 19; i++)
            {
                // Runs after the 999 marking, so only negative gains change; 999 passes through
                // unchanged.
                REIR[i] = System.Math.Max(0.0, REIR[i]);
            }
            return 0;
        }

        /// <summary>
        /// Same structure as RealEarInsertionGain, but with rear, which also receives direction and
        /// mic, and with no REURaa term. rear is always evaluated at L; useLevel only chooses which
        /// level the cap is measured against, level when true and L when false.
        /// </summary>
        public int RealEarAidedGain(ref double[] REAG, ref int[] AC, ref int[] BC, int L,
                    int direction, int mic, int limiting, int channels, ref int[] ACother,
                    int noOfAids, bool useLevel, int level)
        {

            double[] RTS = new double[19];
            double[] MCL = new double[19];
            int[] slope = new int[19];
            int i;
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);

            /* caclulate uncorrected RTS */
            for (i = 0; i < 19; i++)
            {
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }

            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;
            m_objNl1.resr(ref MCL, ref AC19, ref BC19, channels, limiting);

            for (i = 0; i < 19; i++)
            {
                if (AC19[i] == 999)
                {
                    REAG[i] = 999;
                }
                else if (useLevel == true)
                {
                    double temp = m_objNl1.rear(i, AC19[i], meanAC, L, RTS[i], BC19[i], direction,
                                       mic, otherAC19[i], slope[i], noOfAids) + level;
                    // Example: rear 25, level 80, MCL 100 gives min(105, 100) - 80 = 20; with MCL
                    // 110 the gain stays 25. GainAt calls this with useLevel true, passing its raw
                    // level here while L carries the band-adjusted input level.
                    REAG[i] = System.Math.Min(temp, MCL[i]) - level;
                    /* base gains at 65/80 dB SPL level */
                }
                else
                {
                    double temp = m_objNl1.rear(i, AC19[i], meanAC, L, RTS[i], BC19[i], direction,
                                       mic, otherAC19[i], slope[i], noOfAids) + L;

                    REAG[i] = System.Math.Min(temp, MCL[i]) - L; /* base gains at 65/80 dB SPL level */
                }
            }
            for (i = 0; i < 19; i++)
            {
                REAG[i] = System.Math.Max(0.0, REAG[i]);
            }
            return 0;
        }

        /// <summary>
        /// The input level handed to reir or rear is L less the MLE entry for aidType and the
        /// direction and mic setting, truncated to int. MLE and RECDuse are subtracted from the
        /// result, and REURindiv is added on the target 0 path only. Bands are then capped, floored
        /// at 0, and given a lineType flag, so TccCG and lineType both need 19 entries.
        /// </summary>
        public int TccCouplerGain(ref double[] TccCG, ref int[] AC, ref int[] BC, int L,
                int direction, int mic, int limiting, int channels,
                int target, int aidType, ref int[] ACother, int noOfAids, bool useLevel, int level,
                int tubing, int vent, int RECDmeasType, ref int[] lineType)
        {

            double[] RTS = new double[19];
            double[] MCL = new double[19];
            int[] slope = new int[19];
            int i;
            double[] tempGainValues = new double[19];
            double[] RECDuse = new double[19];

            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);

            /* caclulate uncorrected RTS */
            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;
            for (i = 0; i < 19; i++)
            {
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            // sspl, not resr, supplies the ceiling in the coupler and ear-simulator methods.
            m_objNl1.sspl(ref MCL, ref AC19, ref BC19, channels, limiting);
            int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
            // getRECDuse fills RECDuse from measurement type, aid type, vent and tubing; it is
            // subtracted from every non-999 band below.
            m_objNl1.getRECDuse(ref RECDuse, RECDmeasType, aidType, vent, tubing);

            /* find insertion gain for target output */
            if (target == 0)
            {       /* SSPL targets */
                for (i = 0; i < 19; i++)
                {
                    // tempGainValues always comes from reir, even on the other-target path that
                    // uses rear for TccCG, and it is read only by the lineType test at the end.
                    // The (int) cast truncates: L 65 with MLE 3.6 passes 61.
                    tempGainValues[i] = m_objNl1.reir(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i], otherAC19[i],
                        slope[i], noOfAids);
                    if (AC19[i] == 999)
                    {
                        TccCG[i] = 999;
                    }
                    else if (useLevel == true)
                    {
                        // The cap works as in RealEarAidedGain: add level (or L), compare with
                        // MCL, subtract the same amount, so useLevel changes only where the
                        // comparison is made.
                        TccCG[i] = System.Math.Min(m_objNl1.reir(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i],
                        otherAC19[i], slope[i], noOfAids) + m_objNl1.REURindiv[i]
                        - m_objNl1.MLE[aidType, dirMicOffset, i] - RECDuse[i] + level, MCL[i]) - level;
                    }
                    else
                    {
                        TccCG[i] = System.Math.Min(m_objNl1.reir(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i],
                        otherAC19[i], slope[i], noOfAids) + m_objNl1.REURindiv[i]
                        - m_objNl1.MLE[aidType, dirMicOffset, i] - RECDuse[i] + L, MCL[i]) - L;
                    }
                }
            }
            else
            {
                for (i = 0; i < 19; i++)
                {    /* free-field output */
                    tempGainValues[i] = m_objNl1.reir(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i], otherAC19[i],
                        slope[i], noOfAids);
                    if (AC19[i] == 999)
                    {
                        TccCG[i] = 999;
                    }
                    else if (useLevel == true)
                    {
                        TccCG[i] = System.Math.Min(m_objNl1.rear(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i],
                        direction, mic, otherAC19[i], slope[i], noOfAids) - m_objNl1.MLE[aidType, dirMicOffset, i] -
                        RECDuse[i] + level, MCL[i]) - level;
                    }
                    else
                    {
                        TccCG[i] = System.Math.Min(m_objNl1.rear(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i],
                        direction, mic, otherAC19[i], slope[i], noOfAids) - m_objNl1.MLE[aidType, dirMicOffset, i] -
                        RECDuse[i] + L, MCL[i]) - L;
                    }
                }
            }
            for (i = 0; i < 19; i++)
            {
                TccCG[i] = System.Math.Max(0.0, TccCG[i]);
            }

            for (i = 0; i < 19; i++)
            {
                // Flag 1 marks a band whose tempGainValues entry is under 2 while the VentIn row
                // for vent is above -2; every other band gets 0.
                if (tempGainValues[i] < 2.0 && (m_objNl1.VentIn[vent, i]) > -2.0)
                {
                    lineType[i] = 1;
                }
                else
                {
                    lineType[i] = 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same as TccCouplerGain without the useLevel choice, so the cap is always measured
        /// against L. ESCD is added after the cap, which lets a band end above MCL minus L by its
        /// ESCD value: a capped gain of 18 with ESCD 4 gives 22.
        /// </summary>
        public int EarSimulatorGain(ref double[] ESG, ref int[] AC, ref int[] BC, int L,
            int direction, int mic, int limiting, int channels, int target,
            int aidType, ref int[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType, ref int[] lineType)
        {

            double[] RTS = new double[19];
            double[] MCL = new double[19];
            int[] slope = new int[19];
            int i;
            double[] tempGainValues = new double[19];
            double[] RECDuse = new double[19];
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);

            /* caclulate uncorrected RTS */
            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;
            for (i = 0; i < 19; i++)
            {
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            m_objNl1.sspl(ref MCL, ref AC19, ref BC19, channels, limiting);
            int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
            m_objNl1.getRECDuse(ref RECDuse, RECDmeasType, aidType, vent, tubing);

            /* find insertion gain for target output */
            if (target == 0)
            {       /* SSPL targets */
                for (i = 0; i < 19; i++)
                {
                    tempGainValues[i] = m_objNl1.reir(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i],
                        otherAC19[i], slope[i], noOfAids);
                    if (AC19[i] == 999)
                    {
                        ESG[i] = 999;
                    }
                    else
                    {
                        // The 999 band test comes first, so 999 bands get exactly 999 and never
                        // have ESCD added.
                        ESG[i] = System.Math.Min(m_objNl1.reir(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i],
                        otherAC19[i], slope[i], noOfAids) + m_objNl1.REURindiv[i]
                        - m_objNl1.MLE[aidType, dirMicOffset, i] - RECDuse[i] + L, MCL[i]) - L + m_objNl1.ESCD[i];
                    }
                }
            }
            else
            {
                for (i = 0; i < 19; i++)
                {     /* free-field output */
                    tempGainValues[i] = m_objNl1.reir(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i],
                        otherAC19[i], slope[i], noOfAids);
                    if (AC19[i] == 999)
                    {
                        ESG[i] = 999;
                    }
                    else
                    {
                        ESG[i] = System.Math.Min(m_objNl1.rear(i, AC19[i], meanAC,
                        (int)(L - m_objNl1.MLE[aidType, dirMicOffset, i]), RTS[i], BC19[i],
                        direction, mic, otherAC19[i], slope[i], noOfAids) - m_objNl1.MLE[aidType, dirMicOffset, i] -
                        RECDuse[i] + L, MCL[i]) - L + m_objNl1.ESCD[i];
                    }
                }
            }
            for (i = 0; i < 19; i++)
            {
                ESG[i] = System.Math.Max(0.0, ESG[i]);
            }

            for (i = 0; i < 19; i++)
            {
                if (tempGainValues[i] < 2.0 && (m_objNl1.VentIn[vent, i]) > -2.0)
                {
                    lineType[i] = 1;
                }
                else
                {
                    lineType[i] = 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds an input-output curve for one band index graphFreq (0 to 18), for input levels
        /// startLevel through finishLevel in steps of 1, writing entry i for level startLevel + i.
        /// REIOunl holds the output before the cap and REIO the output after min with the resr
        /// ceiling for that band. Example: startLevel 40 and finishLevel 90 give 51 points, so both
        /// arrays need at least 51 entries; if finishLevel is below startLevel, nothing is written.
        /// </summary>
        public int RealEarInputOutputCurve(ref double[] REIO, ref double[] REIOunl, ref int[] AC,
            ref int[] BC, int graphFreq, int startLevel, int finishLevel, int direction,
        int mic, int limiting, int channels, int target,
        ref int[] ACother, int noOfAids)
        {
            double[] RTS = new double[19];
            double[] MCL = new double[19];
            int[] slope = new int[19];
            int i;
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);

            /* caclulate uncorrected RTS */
            for (i = 0; i < 19; i++)
            {
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            /* set limiting levels */
            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;
            m_objNl1.resr(ref MCL, ref AC19, ref BC19, channels, limiting);

            /* create a graph point for each input level */
            int level = startLevel;
            for (i = 0; i < finishLevel + 1 - startLevel; i++)
            {
                if (target == 0)
                {
                    if (AC19[graphFreq] == 999)
                    {
                        REIOunl[i] = 999;
                    }
                    else
                    {
                        // The level passed to reir is shifted by BWC at that band minus CF.
                        // REURindiv is added to the output only on this target 0 path, and then
                        // the input level itself turns gain into output.
                        REIOunl[i] = m_objNl1.reir(graphFreq, AC19[graphFreq], meanAC,
                            level + m_objNl1.BWC[graphFreq] - m_objNl1.CF, RTS[graphFreq], BC19[graphFreq],
                            otherAC19[graphFreq], slope[graphFreq], noOfAids) + m_objNl1.REURindiv[graphFreq] + level;
                    }
                }
                else
                {
                    if (AC19[graphFreq] == 999)
                    {
                        REIOunl[i] = 999;
                    }
                    else
                    {
                        REIOunl[i] = m_objNl1.rear(graphFreq, AC19[graphFreq], meanAC,
                            level + m_objNl1.BWC[graphFreq] - m_objNl1.CF, RTS[graphFreq], BC19[graphFreq],
                            direction, mic, otherAC19[graphFreq], slope[graphFreq], noOfAids) + level;
                    }
                }
                // Only REIO is capped here; REIOunl keeps the uncapped value.
                REIO[i] = (AC19[graphFreq] == 999) ? 999 : System.Math.Min(REIOunl[i], MCL[graphFreq]);
                level++;
            }
            for (i = 0; i < finishLevel + 1 - startLevel; i++)
            {
                // Both curves are floored at 0; 999 entries stay 999.
                REIO[i] = System.Math.Max(0.0, REIO[i]);
                REIOunl[i] = System.Math.Max(0.0, REIOunl[i]);
            }
            return 0;
        }

        /// <summary>
        /// Input-output curve for one band, as in RealEarInputOutputCurve, with MLE subtracted from
        /// the input level and again from the output, RECDuse subtracted from the output, the sspl
        /// ceiling, and one lineType flag per level. tempGainValues has 100 entries, so a range of
        /// more than 100 levels throws IndexOutOfRangeException.
        /// </summary>
        public int TccInputOutputCurve(ref double[] TccIO, ref double[] TccIOunl,
            ref int[] AC, ref int[] BC, int graphFreq, int startLevel, int finishLevel,
            int direction, int mic, int limiting, int channels, int target, int aidType,
             ref int[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType, ref int[] lineType)
        {
            double[] RTS = new double[19];
            double[] MCL = new double[19];
            int[] slope = new int[19];
            int i;
            double[] tempGainValues = new double[100];
            double[] RECDuse = new double[19];
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);

            /* caclulate uncorrected RTS */
            for (i = 0; i < 19; i++)
            {
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            /* set limiting levels */
            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;
            m_objNl1.sspl(ref MCL, ref AC19, ref BC19, channels, limiting);

            int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
            m_objNl1.getRECDuse(ref RECDuse, RECDmeasType, aidType, vent, tubing);

            /* create a graph point for each input level */
            int level = startLevel;
            for (i = 0; i < finishLevel + 1 - startLevel; i++)
            {
                // Computed at every level, 999 bands included, only for the lineType test.
                tempGainValues[i] = m_objNl1.reir(graphFreq, AC19[graphFreq], meanAC,
                    level + m_objNl1.BWC[graphFreq] - m_objNl1.CF - m_objNl1.MLE[aidType, dirMicOffset, graphFreq],
                    RTS[graphFreq], BC19[graphFreq], otherAC19[graphFreq], slope[graphFreq], noOfAids);

                if (target == 0)
                {
                    if (AC19[graphFreq] == 999)
                    {
                        TccIOunl[i] = 999;
                    }
                    else
                    {
                        TccIOunl[i] = m_objNl1.reir(graphFreq, AC19[graphFreq], meanAC,
                        level + m_objNl1.BWC[graphFreq] - m_objNl1.CF - m_objNl1.MLE[aidType, dirMicOffset, graphFreq],
                        RTS[graphFreq], BC19[graphFreq], otherAC19[graphFreq], slope[graphFreq], noOfAids)
                    + m_objNl1.REURindiv[graphFreq] + level - m_objNl1.MLE[aidType, dirMicOffset, graphFreq] - RECDuse[graphFreq];
                    }
                }
                else
                {
                    if (AC19[graphFreq] == 999)
                    {
                        TccIOunl[i] = 999;
                    }
                    else
                    {
                        TccIOunl[i] = m_objNl1.rear(graphFreq, AC19[graphFreq], meanAC,
                        level + m_objNl1.BWC[graphFreq] - m_objNl1.CF - m_objNl1.MLE[aidType, dirMicOffset, graphFreq],
                        RTS[graphFreq], BC19[graphFreq], direction, mic, otherAC19[graphFreq],
                        slope[graphFreq], noOfAids) + level - m_objNl1.MLE[aidType, dirMicOffset, graphFreq] - RECDuse[graphFreq];
                    }
                }
                TccIO[i] = (AC19[graphFreq] == 999) ? 999 : System.Math.Min(TccIOunl[i], MCL[graphFreq]);
                level++;
            }
            for (i = 0; i < finishLevel + 1 - startLevel; i++)
            {
                TccIO[i] = System.Math.Max(0.0, TccIO[i]);
                TccIOunl[i] = System.Math.Max(0.0, TccIOunl[i]);
            }
            for (i = 0; i < finishLevel + 1 - startLevel; i++)
            {
                // Unlike the per-band methods, the VentIn entry is fixed at graphFreq and only the
                // gain changes from one level to the next, so lineType holds one flag per input
                // level.
                if (tempGainValues[i] < 2.0 && (m_objNl1.VentIn[vent, graphFreq]) > -2.0)
                {
                    lineType[i] = 1;
                }
                else
                {
                    lineType[i] = 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Follows the same path as TccInputOutputCurve under different local names, plus ESCD at
        /// graphFreq added to both curves after the cap. limitedValues and both tempGainValues
        /// arrays hold 100 entries, which bounds the level range in the same way.
        /// </summary>
        public int EarSimulatorInputOutputCurve(ref double[] ESIO, ref double[] ESIOunl,
            ref int[] AC, ref int[] BC, int graphFreq, int startLevel, int finishLevel, int direction,
            int mic, int limiting, int channels, int target, int aidType,
            ref int[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType, ref int[] lineType)
        {

            double[] RTS = new double[19];
            double[] MCL = new double[19];
            int i;

            double[] limitedValues = new double[100];
            double[] tempGainValues1 = new double[100];
            double[] tempGainValues2 = new double[100];

            double[] RECDuse = new double[19];

            int[] nAC19 = new int[19];
            int[] nBC19 = new int[19];
            int[] nAC2 = new int[19];
            int[] slopeUse = new int[19];

            m_objNl1.convertAC_BC(ref nAC19, ref nBC19, ref nAC2, ref slopeUse, ref AC, ref BC, ref ACother);


            /* caclulate uncorrected RTS */
            for (i = 0; i < 19; i++)
            {
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            /* set limiting levels */
            double meanAC = (nAC19[6] + nAC19[9] + nAC19[12]) / 3;
            m_objNl1.sspl(ref MCL, ref nAC19, ref nBC19, channels, limiting);

            int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
            m_objNl1.getRECDuse(ref RECDuse, RECDmeasType, aidType, vent, tubing);

            /* create a graph point for each input level */
            int level = startLevel;
            for (i = 0; i < finishLevel + 1 - startLevel; i++)
            {
                tempGainValues1[i] = m_objNl1.reir(graphFreq, nAC19[graphFreq], meanAC,
                    level + m_objNl1.BWC[graphFreq] - m_objNl1.CF - m_objNl1.MLE[aidType, dirMicOffset,
                    graphFreq], RTS[graphFreq], nBC19[graphFreq], nAC2[graphFreq],
                    slopeUse[graphFreq], noOfAids);

                if (target == 0)
                {

                    if (nAC19[graphFreq] == 999)
                    {
                        tempGainValues2[i] = 999;
                    }
                    else
                    {
                        tempGainValues2[i] = m_objNl1.reir(graphFreq, nAC19[graphFreq],
                        meanAC, level + m_objNl1.BWC[graphFreq] - m_objNl1.CF -
                        m_objNl1.MLE[aidType, dirMicOffset, graphFreq], RTS[graphFreq],
                        nBC19[graphFreq], nAC2[graphFreq], slopeUse[graphFreq], noOfAids)
                        + m_objNl1.REURindiv[graphFreq] + level - m_objNl1.MLE[aidType, dirMicOffset, graphFreq] -
                        RECDuse[graphFreq];
                    }
                }
                else
                {
                    if (nAC19[graphFreq] == 999)
                    {
                        tempGainValues2[i] = 999;
                    }
                    else
                    {
                        tempGainValues2[i] = m_objNl1.rear(graphFreq, nAC19[graphFreq],
                            meanAC,
                        level + m_objNl1.BWC[graphFreq] - m_objNl1.CF - m_objNl1.MLE[aidType, dirMicOffset, graphFreq],
                        RTS[graphFreq], nBC19[graphFreq], direction, mic, nAC2[graphFreq],
                        slopeUse[graphFreq], noOfAids)
                        + level - m_objNl1.MLE[aidType, dirMicOffset, graphFreq] - RECDuse[graphFreq];
                    }
                }

                // Tested again after the branch so that both outputs become exactly 999 rather
                // than 999 plus ESCD.
                if (nAC19[graphFreq] == 999)
                {
                    ESIO[i] = 999;
                    ESIOunl[i] = 999;
                }
                else
                {
                    limitedValues[i] = System.Math.Min(tempGainValues2[i], MCL[graphFreq]);
                    // ESCD is added after min, so ESIO can exceed the sspl ceiling by ESCD: a
                    // capped value of 100 with ESCD 5 gives 105.
                    ESIO[i] = limitedValues[i] + m_objNl1.ESCD[graphFreq];
                    ESIOunl[i] = tempGainValues2[i] + m_objNl1.ESCD[graphFreq];
                }
                level++;
            }
            for (i = 0; i < finishLevel + 1 - startLevel; i++)
            {
                ESIO[i] = System.Math.Max(0.0, ESIO[i]);
                ESIOunl[i] = System.Math.Max(0.0, ESIOunl[i]);
            }
            for (i = 0; i < finishLevel + 1 - startLevel; i++)
            {
                if (tempGainValues1[i] < 2.0 && (m_objNl1.VentIn[vent, graphFreq]) > -2.0)
                {
                    lineType[i] = 1;
                }
                else
                {
                    lineType[i] = 0;
                }
            }
            return 0;
        }

        public int Speech_o_Gram(double[] Speech_rms, double[] Speech_max, double[] Speech_min,
                double[] Speech_thresh, int[] AC, int[] BC, double L, int direction,
                int mic, int[] ACother, int noOfAids)
        {
            double[] RTS = new double[19];
            int[] slope = new int[19];
            int i;
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);

            /* caclulate RTS */
            for (i = 0; i < 19; i++)
            {
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            /* create a graph point for each frequency */
            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;
            for (i = 0; i < 19; i++)
            {
                if (AC19[i] == 999)
                {
                    Speech_rms[i] = Speech_max[i] = 999;
                    Speech_thresh[i] = Speech_min[i] = 999;
                }
                else
                {
                    /* not affected by limiting */
                    Speech_rms[i] = m_objNl1.S[i] + m_objNl1.rear(i, AC19[i], meanAC, L, RTS[i], BC19[i],
                        direction, mic, otherAC19[i], slope[i], noOfAids) + L - 70.0;
                    // Example: Speech_rms 50 gives Speech_max 65 and Speech_min 35. After the
                    // floor below, a Speech_rms of 10 gives Speech_min 0, not -5.
                    Speech_max[i] = Speech_rms[i] + 15.0;
                    Speech_min[i] = Speech_rms[i] - 15.0;
                    // The threshold line uses otherAC19 rather than AC19, and REDDindiv as last
                    // stored by a Set method.
                    Speech_thresh[i] = otherAC19[i] + m_objNl1.REDDindiv[i];
                }
            }
            for (i = 0; i < 19; i++)
            {
                Speech_rms[i] = System.Math.Max(0.0, Speech_rms[i]);
                Speech_max[i] = System.Math.Max(0.0, Speech_max[i]);
                Speech_min[i] = System.Math.Max(0.0, Speech_min[i]);
                Speech_thresh[i] = System.Math.Max(0.0, Speech_thresh[i]);
            }
            return 0;
        }

        /// <summary>
        /// For each band this starts from otherAC19 plus MAF minus the reir gain. If that estimate
        /// is above CT plus CF, it is raised in 1 dB steps until it reaches otherAC19 plus MAF
        /// minus the gain recomputed at that level. The result is floored at 0. CT must have 19
        /// entries.
        /// </summary>
        public int AidedThreshold(ref double[] AT, ref int[] AC, ref int[] BC, ref double[] CT,
                int dbOption, ref int[] ACother, int noOfAids)
        {
            double[] RTS = new double[19];
            double[] MAF = new double[19]; /* Minimum Audible Field */
            int[] slope = new int[19];
            int i;
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);

            /* caclulate uncorrected RTS */
            for (i = 0; i < 19; i++)
            {
                RTS[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;

            /* decide whether to use real MAF in individual calculation */
            for (i = 0; i < 19; i++)
            {
                // dbOption 1 takes MAF from REDDindiv minus REURindiv, so both must be set first;
                // any other dbOption uses 0.
                if (dbOption == 1)
                {
                    MAF[i] = m_objNl1.REDDindiv[i] - m_objNl1.REURindiv[i];
                }
                else
                {
                    MAF[i] = 0.0;
                }
            }

            /* calculate a point for each frequency */
            for (i = 0; i < 19; i++)
            {
                // The 999 test here is on otherAC19, where the gain methods test AC19.
                if (otherAC19[i] == 999)
                {
                    AT[i] = 999;
                }
                else
                {
                    // The first estimate passes RTS[i] as the level argument to reir, the same
                    // value as the RTS argument after it.
                    AT[i] = otherAC19[i] + MAF[i] - m_objNl1.reir(i, AC19[i], meanAC, RTS[i], RTS[i],
                        BC19[i], otherAC19[i], slope[i], noOfAids);
                    // The refinement runs only when the first estimate is above CT plus CF;
                    // otherwise the first estimate stands.
                    if (AT[i] > CT[i] + m_objNl1.CF)
                    {
                        // Each pass recomputes reir at the current AT shifted by BWC minus CF, and
                        // AT only grows, by exactly 1 per pass, until it is no longer below the
                        // threshold minus the gain at its own level.
                        while (AT[i] < otherAC19[i] + MAF[i] -
                            m_objNl1.reir(i, AC19[i], meanAC, AT[i] + m_objNl1.BWC[i] - m_objNl1.CF, RTS[i],
                            BC19[i], otherAC19[i], slope[i], noOfAids))
                        {
                            AT[i] = AT[i] + 1;
                        }
                    }
                }
            }
            for (i = 0; i < 19; i++)
            {
                AT[i] = System.Math.Max(0.0, AT[i]);
            }
            return 0;
        }

        /// <summary>
        /// Stores the caller's values into REURindiv when defValues is 0. Any other value loads the
        /// REURvalues row for the current age and the direction and mic setting, and REUR is
        /// ignored. GetREURindiv tests for 1 instead, so a value such as 2 stores defaults here but
        /// reads the stored values there.
        /// </summary>
        public int SetREURindiv(double[] REUR, int defValues, int dateOfBirth, int direction, int mic)
        {
            int i;
            if (defValues == 0)
            {
                for (i = 0; i < 19; i++)
                {
                    m_objNl1.REURindiv[i] = REUR[i];
                }
            }
            else
            {
                int ageIndex = GetAgeIndex(dateOfBirth);
                int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
                for (i = 0; i < 19; i++)
                {
                    m_objNl1.REURindiv[i] = m_objNl1.REURvalues[ageIndex, dirMicOffset, i];
                }
            }
            return 0;
        }

        /// <summary>
        /// defValues 1 computes defaults fresh from the age and direction/mic tables; any other
        /// value copies the stored REURindiv. REUR must hold 19 entries.
        /// </summary>
        public int GetREURindiv(ref double[] REUR, int defValues, int dateOfBirth, int direction, int mic)
        {
            int i;
            if (defValues == 1)     /* use default values */
            {
                int ageIndex = GetAgeIndex(dateOfBirth);
                int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
                for (i = 0; i < 19; i++)
                {
                    REUR[i] = m_objNl1.REURvalues[ageIndex, dirMicOffset, i];
                }
            }
            else
            {             /* use individual values */
                for (i = 0; i < 19; i++)
                {
                    REUR[i] = m_objNl1.REURindiv[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Uses the same source choice as GetREURindiv, reduced to nine entries with the picks and
        /// weights of GetRECDindiv9.
        /// </summary>
        public int GetREURindiv9(ref double[] REUR, int defValues, int dateOfBirth, int direction, int mic)
        {
            if (defValues == 1)     /* use defaults */
            {
                int ageIndex = GetAgeIndex(dateOfBirth);
                int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
                REUR[0] = m_objNl1.REURvalues[ageIndex, dirMicOffset, 3];
                REUR[1] = m_objNl1.REURvalues[ageIndex, dirMicOffset, 6];
                REUR[2] = m_objNl1.REURvalues[ageIndex, dirMicOffset, 9];
                REUR[3] = 0.285 * m_objNl1.REURvalues[ageIndex, dirMicOffset, 10] +
                    0.715 * m_objNl1.REURvalues[ageIndex, dirMicOffset, 11];
                REUR[4] = m_objNl1.REURvalues[ageIndex, dirMicOffset, 12];
                REUR[5] = 0.23 * m_objNl1.REURvalues[ageIndex, dirMicOffset, 13] +
                    0.77 * m_objNl1.REURvalues[ageIndex, dirMicOffset, 14];
                REUR[6] = m_objNl1.REURvalues[ageIndex, dirMicOffset, 15];
                REUR[7] = 0.23 * m_objNl1.REURvalues[ageIndex, dirMicOffset, 16] +
                    0.77 * m_objNl1.REURvalues[ageIndex, dirMicOffset, 17];
                REUR[8] = m_objNl1.REURvalues[ageIndex, dirMicOffset, 18];
            }
            else
            {                             /* use individuals */
                REUR[0] = m_objNl1.REURindiv[3];
                REUR[1] = m_objNl1.REURindiv[6];
                REUR[2] = m_objNl1.REURindiv[9];
                REUR[3] = 0.285 * m_objNl1.REURindiv[10] + 0.715 * m_objNl1.REURindiv[11];
                REUR[4] = m_objNl1.REURindiv[12];
                REUR[5] = 0.23 * m_objNl1.REURindiv[13] + 0.77 * m_objNl1.REURindiv[14];
                REUR[6] = m_objNl1.REURindiv[15];
                REUR[7] = 0.23 * m_objNl1.REURindiv[16] + 0.77 * m_objNl1.REURindiv[17];
                REUR[8] = m_objNl1.REURindiv[18];
            }
            return 0;
        }

        /// <summary>
        /// Copies the first 19 entries of RECD into RECDindiv, which GetRECDindiv and GetRECDindiv9
        /// read for valueUse other than 0 and 1.
        /// </summary>
        public void SetRECDindiv(double[] RECD)
        {
            for (int i = 0; i < 19; i++)
            {
                m_objNl1.RECDindiv[i] = RECD[i];
            }
        }

        /// <summary>
        /// Writes 10000 into arrCrossOverFreq[nChannelCount], which changes the caller's array, so
        /// it needs nChannelCount + 1 elements. Each of the 19 F entries then gets channel j when
        /// it lies in the half-open range from arrCrossOverFreq[j-1] up to arrCrossOverFreq[j].
        /// Entries in no range keep their previous freqInCh value.
        /// </summary>
        public void BuildCFInChannel(ref int[] freqInCh, double[] arrCrossOverFreq, int nChannelCount)
        {
            arrCrossOverFreq[nChannelCount] = 10000;
            for (int j = 1; j <= nChannelCount; j++)
            {
                for (int i = 0; i < 19; i++)
                {
                    if (m_objNl1.F[i] >= arrCrossOverFreq[j - 1] && m_objNl1.F[i] < arrCrossOverFreq[j])
                    {
                        freqInCh[i] = j;
                    }
                }
            }
        }
        /// <summary>
        /// Derives crossover frequencies for 2 to 4 channels. Levels built from the mean, pos and
        /// neg results of meanMaxMin go into CFArray first. For each channel, otherAC19 over band
        /// indices 3 to 18 is then searched for where it crosses that level. Each crossing is
        /// turned into a frequency, clamped into per-channel ranges, pushed apart when too close,
        /// and written back to CFArray, so CFArray holds levels first and frequencies at the end.
        /// FreqInCh then maps each F entry to a channel. With one channel, all F entries below
        /// 10000 go to channel 1.
        /// </summary>
        public int CrossOverFrequencies(ref double[] CFArray, int channels, ref int[] AC,
                            ref int[] BC, ref int[] FreqInCh)
        {
            double[] tempCF = new double[19];

            double meanSlope = 0;
            int[] slopeUse = new int[19];
            int[] highSlope = new int[9];
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            int ch;
            // The local nine-entry highSlope fills the ACother slot of convertAC_BC; no caller
            // array supplies it.
            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slopeUse, ref AC, ref BC, ref highSlope);

            for (ch = 0; ch < channels; ch++)
            {
                CFArray[ch] = 0;
            }

            int pos = 0, neg = 0;
            if (channels != 1)
            {
                m_objNl1.meanMaxMin(ref meanSlope, ref pos, ref neg, ref otherAC19);
            }

            if (channels == 2)
            {
                CFArray[1] = meanSlope;
            }

            if (channels == 3)
            {
                // With three channels the two levels sit a third of the way from the mean toward
                // neg and toward pos: mean 50, neg 30, pos 70 give 43.3 and 56.7.
                CFArray[1] = ((2.0 * meanSlope) + neg) / 3.0;
                CFArray[2] = ((2.0 * meanSlope) + pos) / 3.0;
            }

            if (channels == 4)
            {
                // Four channels use the two halfway points plus the mean itself: with the same
                // numbers, 40, 50 and 60.
                CFArray[1] = (meanSlope + neg) / 2.0;
                CFArray[2] = meanSlope;
                CFArray[3] = (meanSlope + pos) / 2.0;
            }

            for (ch = 1; ch < channels; ch++)
            {
                /* find frequency where extended line hits between */
                int crossed = 0;
                double freqCross = 0.0;
                // Only neighbouring pairs from indices 3 and 4 up to 17 and 18 are examined. A
                // crossing is a pair whose entries lie on opposite sides of the level, with
                // equality counting on the first entry's side. A pair whose first entry is 999 is
                // skipped.
                for (int i = 3; i < 18; i++)
                {
                    if (otherAC19[i] != 999)
                    {
                        if (((otherAC19[i] <= CFArray[ch]) && (otherAC19[i + 1] > CFArray[ch])) ||
                            ((otherAC19[i] >= CFArray[ch]) && (otherAC19[i + 1] < CFArray[ch])))
                        {
                            /* to avoid end up with Infinity, slope can not have 0 */
                            double dCrossSlope;
                            if (otherAC19[i + 1] == otherAC19[i])
                            {
                                dCrossSlope = i + 0.5;
                            }
                            else
                            {
                                // Linear interpolation on the index axis, equal to i + (level - a)
                                // / (b - a) for a at i and b at i + 1. Example: a 40 at index 9, b
                                // 60, level 50 gives 9.5.
                                dCrossSlope = (CFArray[ch] - otherAC19[i] + i * (otherAC19[i + 1] - otherAC19[i]))
                                                    / (otherAC19[i + 1] - otherAC19[i]);
                            }

                            if (crossed == 0)
                            {
                                // An index becomes 125 times 2 to the power index/3, a third of an
                                // octave per step: index 9 gives 1000, and 9.5 gives about 1122. A
                                // later crossing replaces this with the geometric mean of its own
                                // frequency and the previous crossing's frequency, because (d +
                                // previous)/6 halves the sum of both exponents.
                                tempCF[ch] = (125.0 * System.Math.Pow(2.0, dCrossSlope / 3));
                            }
                            else
                            {
                                tempCF[ch] = (125.0 * System.Math.Pow(2.0, (dCrossSlope +
                                    freqCross) / 6.0));
                            }
                            freqCross = dCrossSlope;
                            crossed = 1;
                        }
                    }
                }
            }

            // A channel that found no crossing arrives here with 0 in tempCF.
            m_objNl1.sort(ref tempCF, channels);

            double ratio = 0.0;
            if (channels == 2)
            {
                // With two channels the single crossover is clamped to 700 through 2000.
                tempCF[1] = System.Math.Max(tempCF[1], 700.0);
                tempCF[1] = System.Math.Min(tempCF[1], 2000.0);
                CFArray[1] = tempCF[1];
            }
            else if (channels == 3)
            {
                tempCF[1] = System.Math.Max(tempCF[1], 500.0);
                tempCF[1] = System.Math.Min(tempCF[1], 1500.0);
                tempCF[2] = System.Math.Max(tempCF[2], 1000.0);
                tempCF[2] = System.Math.Min(tempCF[2], 3000.0);

                double dMinCF_Ratio = 2; /* minimum ratio = octaves */
                ratio = tempCF[2] / tempCF[1];
                // When the two crossovers are less than an octave apart, both move by the same
                // factor, the square root of 2/ratio, one down and one up, leaving their ratio
                // exactly 2. Example: 1000 and 1500 (ratio 1.5) become about 866 and 1732. This
                // runs after the clamps, so results can land outside the clamp ranges.
                if (ratio < dMinCF_Ratio)
                {
                    tempCF[1] = tempCF[1] / System.Math.Pow((dMinCF_Ratio / ratio), 0.5);
                    tempCF[2] = tempCF[2] * System.Math.Pow((dMinCF_Ratio / ratio), 0.5);
                }
                CFArray[1] = tempCF[1];
                CFArray[2] = tempCF[2];
            }
            else if (channels == 4)
            {
                tempCF[1] = System.Math.Max(tempCF[1], 500.0);
                tempCF[1] = System.Math.Min(tempCF[1], 1000.0);
                tempCF[2] = System.Math.Max(tempCF[2], 1000.0);
                tempCF[2] = System.Math.Min(tempCF[2], 2000.0);
                tempCF[3] = System.Math.Max(tempCF[3], 2000.0);
                tempCF[3] = System.Math.Min(tempCF[3], 4000.0);
                // The minimum spacing is 2^(2/3), about 1.587. Each neighbouring pair is checked
                // in turn and widened symmetrically in the same way as for three channels.
                double dMinCF_Ratio = System.Math.Pow(2, 2.0 / 3.0); /* minimum ratio = 2/3 octaves */

                ratio = tempCF[2] / tempCF[1];
                if (ratio < dMinCF_Ratio)
                {
                    tempCF[1] = tempCF[1] / System.Math.Pow((dMinCF_Ratio / ratio), 0.5);
                    tempCF[2] = tempCF[2] * System.Math.Pow((dMinCF_Ratio / ratio), 0.5);
                }

                ratio = tempCF[3] / tempCF[2];
                if (ratio < dMinCF_Ratio)
                {
                    tempCF[2] = tempCF[2] / System.Math.Pow((dMinCF_Ratio / ratio), 0.5);
                    tempCF[3] = tempCF[3] * System.Math.Pow((dMinCF_Ratio / ratio), 0.5);
                }

                // A final check on the outer pair uses the square of the minimum, about 2.52. When
                // widened, the outer pair ends exactly that far apart and the middle crossover
                // moves to their geometric mean, so both gaps equal the minimum. Example: outer
                // values 1000 and 2000 (ratio 2) become about 891 and 2245, with the middle at
                // about 1414.
                ratio = tempCF[3] / tempCF[1];
                if (ratio < System.Math.Pow(dMinCF_Ratio, 2))
                {
                    tempCF[1] = tempCF[1] / (dMinCF_Ratio / System.Math.Pow(ratio, 0.5));
                    tempCF[3] = tempCF[3] * (dMinCF_Ratio / System.Math.Pow(ratio, 0.5));
                    tempCF[2] = System.Math.Pow((tempCF[1] * tempCF[3]), 0.5);
                }

                CFArray[1] = tempCF[1];
                CFArray[2] = tempCF[2];
                CFArray[3] = tempCF[3];
            }

            // 10000 closes the top channel. tempCF[0] is written only through the sort call, so
            // channel 1 starts at whatever is left there, 0 from allocation otherwise.
            tempCF[channels] = 10000;

            /* Build CFInChannel using above temp CF values in tempCF */
            for (int j = 1; j <= channels; j++)
            {
                for (int i = 0; i < 19; i++)
                {
                    // Example with two channels and a crossover of 1000: F entries below 1000 get
                    // channel 1, and entries from 1000 up to but not including 10000 get channel
                    // 2.
                    if (m_objNl1.F[i] >= tempCF[j - 1] && m_objNl1.F[i] < tempCF[j])
                    {
                        FreqInCh[i] = j;
                    }
                }
            }
            return 0;
        }

        public int[] GetAllFrequncies()
        {
            return m_objNl1.F;
        }

        /// <summary>
        /// Turns crossovers into band indices. Because 3.321928 times log10 gives log2, each value
        /// is 3 times log2 of a geometric mean over 125, truncated to int. The lowest channel spans
        /// 250 to CFArray[1], middle channels span neighbouring crossovers, and the top channel
        /// spans up to 8000. Results go to centerF[1..channels], and centerF[0] is untouched.
        /// Example with two channels and CFArray[1] 1500: centerF[1] = 6 (from 6.88) and centerF[2]
        /// = 14 (from 14.38).
        /// </summary>
        public int CenterFrequencies(ref double[] centerF, ref double[] CFArray, int channels)
        {
            if (channels == 1) /* linear */
            {
                // A single channel always uses index 11, whatever CFArray holds.
                centerF[1] = 11;
                return 0;
            }

            centerF[1] = (int)(3 * ((3.321928) * System.Math.Log10(System.Math.Sqrt(250 * CFArray[1]) / 125))); /* 250 */

            int j;
            for (j = 2; j < channels; j++)
            {
                centerF[j] = (int)(3 * ((3.321928) * System.Math.Log10(System.Math.Sqrt(CFArray[j - 1] *
                        CFArray[j]) / 125))); /* edge reaches 250Hz or 8kHz */
            }

            // For any channels of 2 or more, j equals channels after the loop, so this writes the
            // top channel's entry.
            centerF[j] = (int)(3 * ((3.321928) * System.Math.Log10(System.Math.Sqrt(CFArray[j - 1] * 8000) / 125)));
            return 0;
        }

        /// <summary>
        /// Calls calcUCT with every argument, then overwrites all 19 CT entries from uCT as it
        /// stands after that call. bandWidth 0 adds BWC and any other bandWidth adds CF; selection
        /// 2 or 3 also adds the MLE entry for aidType and the direction and mic setting. CT is
        /// written through the array reference, so the caller sees the result without ref.
        /// </summary>
        public int CompressionThreshold(double[] CT, int bandWidth, int selection, int WBCT,
                                int aidType, int direction, int mic, bool[] calcCh)
        {
            int i;
            int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
            m_objNl1.calcUCT(ref calcCh, ref CT, WBCT, bandWidth, selection, aidType, mic, direction);

            for (i = 0; i < 19; i++)
            {
                if (bandWidth == 0)
                { /* wide band */
                    if (selection == 2 || selection == 3)
                    { /* through coupler */
                        CT[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i] + m_objNl1.MLE[aidType, dirMicOffset, i];
                    }
                    else
                    { /* real ear */
                        CT[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
                    }
                }
                else
                { /* hearbase */
                    if (selection == 2 || selection == 3)
                    { /* through coupler */
                        CT[i] = m_objNl1.uCT[i] + m_objNl1.MLE[aidType, dirMicOffset, i] + m_objNl1.CF;
                    }
                    else
                    { /* real ear */
                        CT[i] = m_objNl1.uCT[i] + m_objNl1.CF;
                    }
                }
                // Values strictly between -0.5 and 0.5 become exactly 0.0.
                if (CT[i] > -0.5 && CT[i] < 0.5)
                {
                    CT[i] = 0.0;
                }
            }
            return 0;
        }

        /// <summary>
        /// For each channel's centre band, samples the output (rear gain plus input level) upward
        /// in 1 dB steps from uCT plus CF, while the output stays below the resr ceiling and the
        /// level stays at or under 90. It then fits a least-squares line of output against input,
        /// and the ratio is 1 over its slope. Results go to CR[1..channels]. Example: an output
        /// rising 0.5 dB per input dB gives slope 0.5 and ratio 2.
        /// </summary>
        public int CompressionRatio(ref double[] CR, int channels, ref double[] crossOver, ref int[] centreFreq,
                                ref int[] AC, ref int[] BC, int direction, int mic, int limiting,
                                ref int[] ACother, int noOfAids)
        {
            double[] crossOverUse = new double[5];
            double[] MCL = new double[19];

            double[] x = new double[1000];
            double[] y = new double[1000];

            double[] RTC = new double[19];
            int[] slopeUse = new int[19];

            int i;
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slopeUse, ref AC, ref BC, ref ACother);

            crossOverUse[0] = 0; /* lower limit frequency */
            int j;
            for (j = 1; j < channels; j++)
            {
                crossOverUse[j] = crossOver[j];/* crossover frequencies */
            }

            crossOverUse[j] = 8000; /* upper limit frequency */
            m_objNl1.sort(ref crossOverUse, j); /* get in ascending order */
            m_objNl1.resr(ref MCL, ref AC19, ref BC19, channels, limiting);
            /* limiting levels */
            for (i = 0; i < 19; i++)
            { /* caclulate uncorrected RTS */
                RTC[i] = m_objNl1.uCT[i] + m_objNl1.BWC[i];
            }
            double meanAC = (AC19[6] + AC19[9] + AC19[12]) / 3;
            for (j = 1; j <= channels; j++)
            {

                int centreFreqUse = centreFreq[j];
                // The cast truncates uCT before CF is added, so a uCT of 45.8 starts the search at
                // 45 plus CF.
                int level = (int)m_objNl1.uCT[centreFreqUse] + m_objNl1.CF;
                /* start at uncorrected RTS */
                /* at the test frequency */
                int pointCount = 0;
                double y_value = m_objNl1.rear(centreFreqUse, AC19[centreFreqUse], meanAC,
                    level + m_objNl1.BWC[centreFreqUse] - m_objNl1.CF, RTC[centreFreqUse],
                    BC19[centreFreqUse], direction, mic, otherAC19[centreFreqUse],
                    slopeUse[centreFreqUse], noOfAids) + level;

                // A first output already at or above the ceiling, or a start level of 91 or more,
                // records no points; fewer than two points gives CR 999.
                while ((y_value < MCL[centreFreqUse]) && (level < 91))
                {   /* 90dBSPL upper limit */
                    y[pointCount] = y_value;
                    x[pointCount] = level;
                    level++;
                    pointCount++;
                    y_value = m_objNl1.rear(centreFreqUse, AC19[centreFreqUse], meanAC,
                        level + m_objNl1.BWC[centreFreqUse] - m_objNl1.CF, RTC[centreFreqUse], BC19[centreFreqUse],
                        direction, mic, otherAC19[centreFreqUse], slopeUse[centreFreqUse], noOfAids) + level;
                }

                if (pointCount < 2)
                {
                    CR[j] = 999;
                }
                else
                {
                    double sumx = 0.0, sumy = 0.0, sumxy = 0.0, sumx2 = 0.0;
                    for (i = 0; i < pointCount; i++)
                    {
                        sumx = sumx + x[i];
                        sumx2 = sumx2 + System.Math.Pow(x[i], 2.0);
                        sumy = sumy + y[i];
                        sumxy = sumxy + x[i] * y[i];
                    }
                    // This is the usual least-squares slope with numerator and denominator both
                    // negated, so the sign is unchanged. Levels rise by exactly 1 per point, so
                    // with two or more points the denominator is non-zero.
                    double slope = ((sumx * sumy) - (pointCount * sumxy)) /
                        ((System.Math.Pow(sumx, 2.0)) - (pointCount * sumx2));
                    /* linear regression */
                    CR[j] = 1 / slope;
                }
            }
            return 0;
        }

        /// <summary>
        /// For each channel 1..channels, takes the channel's centre band index, derives an input
        /// level, runs the full 19-band method chosen by selection (0 RealEarInsertionGain, 1
        /// RealEarAidedGain, 2 TccCouplerGain, 3 TccCouplerGain plus ESCD), and keeps that one
        /// band. The whole 19-band computation reruns for every channel. A selection outside 0 to 3
        /// leaves Gain unchanged, as does Gain[0] in every case. centreFreq entries must lie within
        /// 0 to 18.
        /// </summary>
        public int GainAt(ref double[] Gain, int level, int channels,
                int bandWidth, int selection, ref int[] centreFreq,
                ref int[] AC, ref int[] BC, int direction,
                int mic, int limiting, int target, int aidType,
                ref int[] ACother, int noOfAids,
                int tubing, int vent, int RECDmeasType)
        {

            double[] calcGain = new double[19];
            double[] MCL = new double[19];

            int[] slope = new int[19];
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            int[] lineType = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref ACother);
            m_objNl1.resr(ref MCL, ref AC19, ref BC19, channels, limiting);
            /* limiting levels */

            for (int i = 1; i <= channels; i++)
            {
                int centreFreqUse = centreFreq[i];
                int inputLevel;
                if (bandWidth == 0)
                {
                    inputLevel = level; /* wideband */
                }
                else
                {
                    // Any bandWidth other than 0 shifts the level by BWC at the centre band minus
                    // CF and truncates it: level 50, BWC 3.4, CF 2 gives 51.
                    inputLevel = (int)(level + m_objNl1.BWC[centreFreqUse] - m_objNl1.CF); /* hearbase */
                }

                if (selection == 0)
                {
                    RealEarInsertionGain(ref calcGain, ref AC, ref BC, inputLevel, limiting, channels, direction,
                    mic, ref ACother, noOfAids);
                    Gain[i] = calcGain[centreFreqUse];
                }

                if (selection == 1)
                {
                    // useLevel is true and the unshifted level is passed, so the cap is measured
                    // against level while the gain is computed at inputLevel.
                    RealEarAidedGain(ref calcGain, ref AC, ref BC, inputLevel, direction,
                    mic, limiting, channels, ref ACother, noOfAids, true, level);
                    Gain[i] = calcGain[centreFreqUse];
                }

                if ((selection == 2) || (selection == 3))
                {
                    TccCouplerGain(ref calcGain, ref AC, ref BC, inputLevel, direction, mic, limiting, channels,
                    target, aidType, ref ACother, noOfAids, true, level, tubing, vent, RECDmeasType,
                    ref lineType);
                    Gain[i] = calcGain[centreFreqUse];
                    if (selection == 3)
                    {
                        Gain[i] = Gain[i] + m_objNl1.ESCD[centreFreqUse];
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Truncates the first five centreFreq entries to ints and runs GainAt at level 50. The
        /// local copy has five entries and GainAt reads up to index channels, so channels can be at
        /// most 4. Results land in G50 through the array reference.
        /// </summary>
        public int Gain50(double[] G50, int channels, int bandWidth, int selection,
                    ref double[] centreFreq, ref int[] AC, ref int[] BC, int direction,
                    int mic, int limiting, int target, int aidType, ref int[] ACother, int noOfAids,
                    int tubing, int vent, int RECDmeasType)
        {
            int[] centreFreqUse = new int[5];
            for (int i = 0; i < 5; i++)
            {
                centreFreqUse[i] = (int)centreFreq[i];
            }
            GainAt(ref G50, 50, channels, bandWidth, selection, ref centreFreqUse,
                ref AC, ref BC, direction, mic, limiting, target, aidType, ref ACother, noOfAids,
                tubing, vent, RECDmeasType);
            return 0;
        }

        /// <summary>
        /// Same as Gain50 at level 80.
        /// </summary>
        public int Gain80(ref double[] G80, int channels, int bandWidth, int selection,
                    ref double[] centreFreq, ref int[] AC, ref int[] BC, int direction,
                    int mic, int limiting, int target, int aidType, ref int[] ACother, int noOfAids,
                    int tubing, int vent, int RECDmeasType)
        {
            int[] centreFreqUse = new int[5];
            for (int i = 0; i < 5; i++)
            {
                centreFreqUse[i] = (int)centreFreq[i];
            }
            GainAt(ref G80, 80, channels, bandWidth, selection, ref centreFreqUse,
                ref AC, ref BC, direction, mic, limiting, target, aidType, ref ACother, noOfAids,
                tubing, vent, RECDmeasType);
            return 0;
        }

        /// <summary>
        /// Passes channels and crossovers straight to setBWC on the instance, exactly like setBWC
        /// below; always returns 0.
        /// </summary>
        public int intsetBWC(int channels, ref double[] crossOver)
        {
            m_objNl1.setBWC(channels, ref crossOver);
            return 0;
        }

        /// <summary>
        /// type 0 fills MPO from resr, and any other type fills it from sspl. Every band whose
        /// converted AC is 999 is then set to 999. The local nine-entry otherAC fills the ACother
        /// slot.
        /// </summary>
        public int getMPO(ref double[] MPO, int type, ref int[] AC, ref int[] BC, int channels, int limiting)
        {

            int[] slope = new int[19];
            int[] otherAC = new int[9];
            int i;
            int[] AC19 = new int[19];
            int[] BC19 = new int[19];
            int[] otherAC19 = new int[19];

            m_objNl1.convertAC_BC(ref AC19, ref BC19, ref otherAC19, ref slope, ref AC, ref BC, ref otherAC);
            if (type == 0)
            { //OL
                m_objNl1.resr(ref MPO, ref AC19, ref BC19, channels, limiting);
            } //set limiting levels
            else
            { //SSPL
                m_objNl1.sspl(ref MPO, ref AC19, ref BC19, channels, limiting);
            } //set limiting levels

            for (i = 0; i < 19; i++)
            { //set NRT frequencies to 0
                if (AC19[i] == 999)
                {
                    MPO[i] = 999;
                }
            }
            return 0;
        }

        /// <summary>
        /// defValues 1 copies the REDDvalues table; any other value copies the stored REDDindiv.
        /// REDD must hold 19 entries.
        /// </summary>
        public int GetREDDindiv(ref double[] REDD, int defValues)
        {
            int i;

            if (defValues == 1)
            {                             /* use defaults */
                for (i = 0; i < 19; i++)
                {
                    REDD[i] = m_objNl1.REDDvalues[i];
                }
            }
            else
            {          /* use individual values */

                for (i = 0; i < 19; i++)
                {
                    REDD[i] = m_objNl1.REDDindiv[i];
                }
            }
            return 0;
        }


        /// <summary>
        /// Uses the same source choice as GetREDDindiv, reduced to nine entries with the picks and
        /// weights of GetRECDindiv9.
        /// </summary>
        public int GetREDDindiv9(ref double[] REDD, int defValues)
        {
            if (defValues == 1)     /* use defaults */
            {
                REDD[0] = m_objNl1.REDDvalues[3];
                REDD[1] = m_objNl1.REDDvalues[6];
                REDD[2] = m_objNl1.REDDvalues[9];
                REDD[3] = 0.285 * m_objNl1.REDDvalues[10] + 0.715 * m_objNl1.REDDvalues[11];
                REDD[4] = m_objNl1.REDDvalues[12];
                REDD[5] = 0.23 * m_objNl1.REDDvalues[13] + 0.77 * m_objNl1.REDDvalues[14];
                REDD[6] = m_objNl1.REDDvalues[15];
                REDD[7] = 0.23 * m_objNl1.REDDvalues[16] + 0.77 * m_objNl1.REDDvalues[17];
                REDD[8] = m_objNl1.REDDvalues[18];
            }
            else
            {    /* use individuals */
                REDD[0] = m_objNl1.REDDindiv[3];
                REDD[1] = m_objNl1.REDDindiv[6];
                REDD[2] = m_objNl1.REDDindiv[9];
                REDD[3] = 0.285 * m_objNl1.REDDindiv[10] + 0.715 * m_objNl1.REDDindiv[11];
                REDD[4] = m_objNl1.REDDindiv[12];
                REDD[5] = 0.23 * m_objNl1.REDDindiv[13] + 0.77 * m_objNl1.REDDindiv[14];
                REDD[6] = m_objNl1.REDDindiv[15];
                REDD[7] = 0.23 * m_objNl1.REDDindiv[16] + 0.77 * m_objNl1.REDDindiv[17];
                REDD[8] = m_objNl1.REDDindiv[18];
            }
            return 0;
        }

        /// <summary>
        /// defValues 1 resets REDDindiv to REDDvalues and ignores REDD; any other value copies 19
        /// caller entries. Speech_o_Gram and AidedThreshold read the stored result.
        /// </summary>
        public int SetREDDindiv(double[] REDD, int defValues)
        {
            int i;

            if (defValues == 1)
            {                             /* use defaults */
                for (i = 0; i < 19; i++)
                {
                    m_objNl1.REDDindiv[i] = m_objNl1.REDDvalues[i];
                }
            }
            else
            {                             /* use individuals */
                for (i = 0; i < 19; i++)
                {
                    m_objNl1.REDDindiv[i] = REDD[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Expands nine values to 19. Input 0 fills indices 0 to 3; indices 4-5 and 7-8 lie one and
        /// two thirds of the way between neighbours; inputs 1, 2, 4, 6 and 8 land at 6, 9, 12, 15
        /// and 18. Indices 10-11, 13-14 and 16-17 are 0.47/0.53 or 0.83/0.17 blends cast to int,
        /// which drops the fraction toward zero. Example: REDD[2] 10 and REDD[3] 15 give index 10 =
        /// 12 (from 12.65). A later GetREDDindiv9 need not return the same nine values.
        /// </summary>
        public int SetREDDindiv9(ref double[] REDD, int defValues)
        {
            if (defValues == 1)     /* use defaults */
            {
                for (int i = 0; i < 19; i++)
                {
                    m_objNl1.REDDindiv[i] = m_objNl1.REDDvalues[i];
                }
            }
            else
            {                             /* use individuals */
                m_objNl1.REDDindiv[0] = REDD[0];
                m_objNl1.REDDindiv[1] = REDD[0];
                m_objNl1.REDDindiv[2] = REDD[0];
                m_objNl1.REDDindiv[3] = REDD[0];
                m_objNl1.REDDindiv[4] = (2.0 * REDD[0] + REDD[1]) / 3.0;
                m_objNl1.REDDindiv[5] = ((REDD[0]) + 2.0 * REDD[1]) / 3.0;
                m_objNl1.REDDindiv[6] = REDD[1];
                m_objNl1.REDDindiv[7] = ((2.0 * REDD[1]) + REDD[2]) / 3.0;
                m_objNl1.REDDindiv[8] = (REDD[1] + 2.0 * REDD[2]) / 3.0;
                m_objNl1.REDDindiv[9] = REDD[2];
                m_objNl1.REDDindiv[10] = (int)(0.47 * REDD[2] + 0.53 * REDD[3]);
                m_objNl1.REDDindiv[11] = (int)(0.83 * REDD[3] + 0.17 * REDD[4]);
                m_objNl1.REDDindiv[12] = REDD[4];
                m_objNl1.REDDindiv[13] = (int)(0.47 * REDD[4] + 0.53 * REDD[5]);
                m_objNl1.REDDindiv[14] = (int)(0.83 * REDD[5] + 0.17 * REDD[6]);
                m_objNl1.REDDindiv[15] = REDD[6];
                m_objNl1.REDDindiv[16] = (int)(0.47 * REDD[6] + 0.53 * REDD[7]);
                m_objNl1.REDDindiv[17] = (int)(0.83 * REDD[7] + 0.17 * REDD[8]);
                m_objNl1.REDDindiv[18] = REDD[8];
            }
            return 0;
        }

        /// <summary>
        /// Defaults come from the REURvalues row for the current age and the direction and mic
        /// setting. Individual values expand exactly as in SetREDDindiv9. This method tests
        /// defValues for 1, while SetREURindiv tests it for 0.
        /// </summary>
        public int SetREURindiv9(ref double[] REUR, int defValues, int dateOfBirth,
                            int direction, int mic)
        {
            int i;

            if (defValues == 1)     /* use defaults */
            {
                int ageIndex = GetAgeIndex(dateOfBirth);
                int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
                for (i = 0; i < 19; i++)
                {
                    m_objNl1.REURindiv[i] = m_objNl1.REURvalues[ageIndex, dirMicOffset, i];
                }
            }
            else
            {                             /* use individuals */
                m_objNl1.REURindiv[0] = REUR[0];
                m_objNl1.REURindiv[1] = REUR[0];
                m_objNl1.REURindiv[2] = REUR[0];
                m_objNl1.REURindiv[3] = REUR[0];
                m_objNl1.REURindiv[4] = (2.0 * REUR[0] + REUR[1]) / 3.0;
                m_objNl1.REURindiv[5] = ((REUR[0]) + 2.0 * REUR[1]) / 3.0;
                m_objNl1.REURindiv[6] = REUR[1];
                m_objNl1.REURindiv[7] = ((2.0 * REUR[1]) + REUR[2]) / 3.0;
                m_objNl1.REURindiv[8] = (REUR[1] + 2.0 * REUR[2]) / 3.0;
                m_objNl1.REURindiv[9] = REUR[2];
                m_objNl1.REURindiv[10] = (int)(0.47 * REUR[2] + 0.53 * REUR[3]);
                m_objNl1.REURindiv[11] = (int)(0.83 * REUR[3] + 0.17 * REUR[4]);
                m_objNl1.REURindiv[12] = REUR[4];
                m_objNl1.REURindiv[13] = (int)(0.47 * REUR[4] + 0.53 * REUR[5]);
                m_objNl1.REURindiv[14] = (int)(0.83 * REUR[5] + 0.17 * REUR[6]);
                m_objNl1.REURindiv[15] = REUR[6];
                m_objNl1.REURindiv[16] = (int)(0.47 * REUR[6] + 0.53 * REUR[7]);
                m_objNl1.REURindiv[17] = (int)(0.83 * REUR[7] + 0.17 * REUR[8]);
                m_objNl1.REURindiv[18] = REUR[8];
            }
            return 0;
        }

        /// <summary>
        /// Always expands the caller's nine values with the SetREDDindiv9 pattern, including the
        /// int-truncated blends; there is no defaults option.
        /// </summary>
        public int SetRECDindiv9(ref double[] RECD)
        {
            m_objNl1.RECDindiv[0] = RECD[0];
            m_objNl1.RECDindiv[1] = RECD[0];
            m_objNl1.RECDindiv[2] = RECD[0];
            m_objNl1.RECDindiv[3] = RECD[0];
            m_objNl1.RECDindiv[4] = (2.0 * RECD[0] + RECD[1]) / 3.0;
            m_objNl1.RECDindiv[5] = ((RECD[0]) + 2.0 * RECD[1]) / 3.0;
            m_objNl1.RECDindiv[6] = RECD[1];
            m_objNl1.RECDindiv[7] = ((2.0 * RECD[1]) + RECD[2]) / 3.0;
            m_objNl1.RECDindiv[8] = (RECD[1] + 2.0 * RECD[2]) / 3.0;
            m_objNl1.RECDindiv[9] = RECD[2];
            m_objNl1.RECDindiv[10] = (int)(0.47 * RECD[2] + 0.53 * RECD[3]);
            m_objNl1.RECDindiv[11] = (int)(0.83 * RECD[3] + 0.17 * RECD[4]);
            m_objNl1.RECDindiv[12] = RECD[4];
            m_objNl1.RECDindiv[13] = (int)(0.47 * RECD[4] + 0.53 * RECD[5]);
            m_objNl1.RECDindiv[14] = (int)(0.83 * RECD[5] + 0.17 * RECD[6]);
            m_objNl1.RECDindiv[15] = RECD[6];
            m_objNl1.RECDindiv[16] = (int)(0.47 * RECD[6] + 0.53 * RECD[7]);
            m_objNl1.RECDindiv[17] = (int)(0.83 * RECD[7] + 0.17 * RECD[8]);
            m_objNl1.RECDindiv[18] = RECD[8];
            return 0;
        }

        /// <summary>
        /// Copies the 19-entry MLE slice for the aid type and the direction and mic setting, using
        /// aidType directly as the first index.
        /// </summary>
        public int GetMLE(ref double[] MLE, int aidType, int direction, int mic)
        {
            int i;
            int aidTypePos = aidType;        /* 0 => cic; 1 => itc; 2 => ite; 3 => wm */
            int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
            for (i = 0; i < 19; i++)
            {
                MLE[i] = m_objNl1.MLE[aidTypePos, dirMicOffset, i];
            }
            return 0;
        }

        /// <summary>
        /// MAF here comes from the default REDDvalues table minus the REURaa row for the direction
        /// and mic setting, whereas AidedThreshold builds its MAF from the individual arrays. BWC
        /// and ESCD are plain 19-entry copies.
        /// </summary>
        public int ReturnValues(ref double[] MAF, ref double[] BWC, ref double[] ESCD, int direction, int mic)
        {
            int i;
            int dirMicOffset = m_objNl1.getDirMicOffset(direction, mic);
            for (i = 0; i < 19; i++)
            {
                /* poss sign corrects for using individual total and not MAF */
                MAF[i] = m_objNl1.REDDvalues[i] - m_objNl1.REURaa[dirMicOffset, i];
                BWC[i] = m_objNl1.BWC[i];
                ESCD[i] = m_objNl1.ESCD[i];
            }
            return 0;
        }

        /// <summary>
        /// Copies the Tubing row selected by tubing; Tubing must hold 19 entries.
        /// </summary>
        public int GetTubing(ref double[] Tubing, int tubing)
        {
            for (int i = 0; i < 19; i++)
            {
                Tubing[i] = m_objNl1.Tubing[tubing, i];
            }
            return 0;
        }

        /// <summary>
        /// Reduces the selected Tubing row to nine entries with the picks and weights of
        /// GetRECDindiv9.
        /// </summary>
        public int GetTubing9(ref double[] Tubing, int tubing)
        {
            Tubing[0] = m_objNl1.Tubing[tubing, 3];
            Tubing[1] = m_objNl1.Tubing[tubing, 6];
            Tubing[2] = m_objNl1.Tubing[tubing, 9];
            Tubing[3] = 0.285 * m_objNl1.Tubing[tubing, 10] + 0.715 * m_objNl1.Tubing[tubing, 11];
            Tubing[4] = m_objNl1.Tubing[tubing, 12];
            Tubing[5] = 0.23 * m_objNl1.Tubing[tubing, 13] + 0.77 * m_objNl1.Tubing[tubing, 14];
            Tubing[6] = m_objNl1.Tubing[tubing, 15];
            Tubing[7] = 0.23 * m_objNl1.Tubing[tubing, 16] + 0.77 * m_objNl1.Tubing[tubing, 17];
            Tubing[8] = m_objNl1.Tubing[tubing, 18];
            return 0;
        }

        /// <summary>
        /// Copies the Ventout row selected by vent; the same rows are added in GetRECDindiv.
        /// </summary>
        public int GetVentOut(ref double[] Ventout, int vent)
        {
            for (int i = 0; i < 19; i++)
            {
                Ventout[i] = m_objNl1.Ventout[vent, i];
            }
            return 0;
        }

        /// <summary>
        /// Reduces the selected Ventout row to nine entries with the same picks and weights.
        /// </summary>
        public int GetVentOut9(ref double[] Ventout, int vent)
        {
            Ventout[0] = m_objNl1.Ventout[vent, 3];
            Ventout[1] = m_objNl1.Ventout[vent, 6];
            Ventout[2] = m_objNl1.Ventout[vent, 9];
            Ventout[3] = 0.285 * m_objNl1.Ventout[vent, 10] + 0.715 * m_objNl1.Ventout[vent, 11];
            Ventout[4] = m_objNl1.Ventout[vent, 12];
            Ventout[5] = 0.23 * m_objNl1.Ventout[vent, 13] + 0.77 * m_objNl1.Ventout[vent, 14];
            Ventout[6] = m_objNl1.Ventout[vent, 15];
            Ventout[7] = 0.23 * m_objNl1.Ventout[vent, 16] + 0.77 * m_objNl1.Ventout[vent, 17];
            Ventout[8] = m_objNl1.Ventout[vent, 18];
            return 0;
        }
        /// <summary>
        /// Same call as intsetBWC.
        /// </summary>
        public int setBWC(int channels, ref double[] crossOver)
        {
            m_objNl1.setBWC(channels, ref crossOver);
            return 0;
        }
        #endregion
        /// <summary>
        /// Only clears the reference. After it, any method throws NullReferenceException on its
        /// first use of m_objNl1; calling Dispose a second time just sets null again.
        /// </summary>
        public void Dispose()
        {
            m_objNl1 = null;
        }
    }
}
