namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The prescriptive formula a fitting follows. A formula has one value; its other names (the
    /// rule factory's key names, the rules' own names and the older spellings) are aliases of it.
    /// The value is kept in a 6-bit field of the fitting MDA, so it stays below 64. NotSelected
    /// (19) is the value a target ignores; Undefined (-1) is no formula given yet.
    /// </summary>
    public enum FittingFormula
    {
        Undefined = -1,
        Unknown = Undefined,

        NALNonlinear = 0,
        NAL_NL1 = NALNonlinear,
        NALNL1 = NALNonlinear,
        NalNonLinear = NALNonlinear,

        NAL_NL2 = 1,
        NALNL2 = NAL_NL2,
        Nal2 = NAL_NL2,

        NALNonlinearZenrovio = 2,
        NALNL1_Zenrovio = NALNonlinearZenrovio,
        NalNonLinearZenrovio = NALNonlinearZenrovio,

        NalNonlinearNHS_NoLongerUsed = 3,

        NAL_R = 4,
        NAL = NAL_R,
        Nal = NAL_R,
        NAL2 = NAL_R,

        NAL_RP = 5,

        Berger = 6,
        BERGER = Berger,
        BergerNA = Berger,

        Pogo2 = 7,
        Pogo = Pogo2,
        Pogo_II = Pogo2,
        POGOII = Pogo2,

        Libby = 8,
        Librby = Libby,

        Fig6 = 9,

        DSLio = 10,
        DSLIO = DSLio,
        DSL_I_O = DSLio,

        DSL_i_O_80 = 11,

        Dslio5Rule = 12,
        DSLv5 = Dslio5Rule,
        DSL_V5 = Dslio5Rule,
        DSLIO5 = Dslio5Rule,

        WFA = 13,
        Wfa2012 = WFA,
        WideBandFitting = WFA,

        Greener = 14,
        NALR_NFM_16 = Greener,

        Phonak = 15,
        PhonakNonLinear = Phonak,

        IntelliFit = 16,
        Intellifit = IntelliFit,

        MaxAI = 17,
        ReSound = MaxAI,

        MusicZenrovio = 18,
        OtotronixMusic = MusicZenrovio,

        NotSelected = 19,

        SHA = 20,
        Sonic = SHA,

        Pelvitix = 21,
        PelvitixPrescription = Pelvitix,

        OtotronixClassicCurve = 22,
        Ototronix_Audimax = 23,
        KID = 24,
        Compor = 25,
        IITSv2 = 26,
        KP2Ergoneering = 27,
        MLE = 28,
        Meco = 29,
        MecoMusic = 30,
        DslHighSlope = 31,
        FirstFitHighSlope = 32,
        DomeRite = 33,
        FS3 = 34,
        Median = 35,
        OscarOneV6 = 36,
        Prescribed = 37,
        ImportedAco = 38,
        MDN75 = 39,
        Music = 40,
        Migration = 41,
        UCLTinnitusZero = 42,
        TechUniqueWrapper = 43,
        OticonBrainHearing = 44,
        Phonak820 = 45,
        WidexDream = 46,
        WidexEvoke = 47,

        Invalid = 63
    }
}
