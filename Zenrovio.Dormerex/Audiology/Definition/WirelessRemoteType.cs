namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Kind of wireless remote fitted with the instrument, stored in the fitting MDA. The value is
    /// also the position of the remote control type adjustment. None is 0, so an unset field reads
    /// as no remote.
    /// </summary>
    public enum WirelessRemoteType
    {
        None = 0,
        VolumeOnly = 1
    }
}
