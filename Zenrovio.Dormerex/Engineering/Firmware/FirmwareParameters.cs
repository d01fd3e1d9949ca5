namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The firmware (algorithm) parameters the instruments read and write by name.
    /// </summary>
    public static class FirmwareParameters
    {
        public const ParamIdentifier ADRCActive = ParamIdentifier.ADRCActive;
        public const ParamIdentifier OutputAdjustA = ParamIdentifier.OutputAdjustA;
        public const ParamIdentifier Vexp = ParamIdentifier.Vexp;
        public const ParamIdentifier omnidualmemsmmenbl = ParamIdentifier.omnidualmemsmmenbl;
        public const ParamIdentifier rmsden = ParamIdentifier.rmsden;
    }
}
