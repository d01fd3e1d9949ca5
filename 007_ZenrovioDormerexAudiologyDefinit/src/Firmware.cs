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
        Roxo = 0,
        Tatra = 1,
        Tesla = 2,
        Faraday = 3
    }
}
