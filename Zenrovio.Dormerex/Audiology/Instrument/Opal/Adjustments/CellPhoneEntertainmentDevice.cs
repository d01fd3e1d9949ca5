namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    /// <summary>
    /// Positions of the CellPhoneEntertainmentDeviceEnabled adjustment (an on/off taper): at Auto
    /// the device is not forced on and the remote control settings decide; On forces it.
    /// </summary>
    public static class CellPhoneEntertainmentDevice
    {
        public const int Auto = 0;
        public const int On = 1;
    }
}
