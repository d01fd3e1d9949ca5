namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System.Reflection;

    [ObfuscationAttribute(Exclude = true)]
    public enum Firmware
    {
        /// <summary>
        /// These values match the FirmwareID numbering documented on IFirmwareConfiguration. Keep
        /// the two in step.
        /// </summary>
        /// <summary>
        /// No firmware. ToFirmware never returns it; it sorts below every firmware.
        /// </summary>
        None = -1,
        Roxo = 0,
        Tatra = 1,
        Tesla = 2,
        Faraday = 3,
        /// <summary>
        /// The firmware the target generation names: the Roxo generator serves Hydra, the Tatra
        /// generator Topaz.
        /// </summary>
        Hydra = Roxo,
        Topaz = Tatra,
        /// <summary>
        /// Earlier firmware generations of other product lines. ToFirmware never returns them and
        /// they sort below the catalog's firmware (so every catalog firmware is at least V16);
        /// None sorts below the catalog's firmware only.
        /// </summary>
        NL1 = -10,
        NL1Plus = -9,
        NL2 = -8,
        O_1Series = -7,
        Seewald = -6,
        V16 = -5,
        V89 = -4,
        Unknown = None,
        Version003 = 3,
        Version004 = 4,
        Version2 = 2,
        Baldwin = 6,
        ES = 8,
        SpeechAnalyzer_2 = 9,
        /// <summary>
        /// Earlier HIA firmware releases the indicators, data log and best fit compare against; like the
        /// generations above they sort below every catalog firmware.
        /// </summary>
        Hiada_1 = -46,
        FS0x3F00 = -45,
        XgD1_THH = -44,
        E2Firmware = -43,
        Baker = -42,
        f5_1_0 = -41,
        Legacy = -3,
        Hia = 5101,
        Florence = 5102,
        Argentum = 5103,
        PA = 5104,
        BATI = 5105,
        APRIORI = 5106,
        WarrowT49 = 5107,
        eVocOtter424 = 5108,
        TeslaDfu = 5109,
        V2_4_X_X = 5110,
        DYNAMIC = 1100,
        Evanston = 1101,
        MateAndElite = 1102,
        Second = Tatra,
        Undefined = None,
        Version8_0_330_p25 = 1103,
        Version8_1_500 = 1104,
        Version9_0_100 = 1105,
        ZERO = Roxo,
        Crossbow = 4401,

        /// <summary>
        /// Firmware platforms the Tatra best fit and model calculations name.
        /// </summary>
        Gadsden = 1200,
        Joule = 1201,
        Firmware100 = 1202,
        v1 = 10,
        Ha3 = 11,
        Genesis = 12,
        Titan = 13,
        Agilis = 14,
        AO = 15,
        // Names the Opal files use.
        Dclass = 22000,
    }
}
