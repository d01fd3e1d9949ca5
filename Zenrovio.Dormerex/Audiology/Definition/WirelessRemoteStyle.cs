namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Style of the wireless remote stored in the fitting MDA. None is 0, so an unset field reads
    /// as no remote. Strike is the instrument remote and StrikeR the paired wireless remote: the
    /// remote control adjustments switch between the two names for the same two styles.
    /// </summary>
    public enum WirelessRemoteStyle
    {
        None = 0,
        InstrumentRemote = 1,
        PairedWirelessRemote = 2,
        EntertainmentDevice = 3,
        CCEntertainmentDevice = 4,
        Strike = InstrumentRemote,
        StrikeR = PairedWirelessRemote
    }
}
