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
        Faraday = 3
    }
}
