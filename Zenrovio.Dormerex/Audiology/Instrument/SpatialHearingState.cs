namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The positions of a memory's SpatialHearingEnabled adjustment.
    /// </summary>
    public enum SpatialHearingState
    {
        Disabled = 0,
        Enabled = 1
    }
}
