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
        v1 = 10,
        Ha3 = 11,
        Genesis = 12,
        Titan = 13,
        Agilis = 14,
        AO = 15,
    }
}
