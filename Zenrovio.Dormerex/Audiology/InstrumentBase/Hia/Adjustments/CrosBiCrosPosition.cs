namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of the CROS/BiCROS mode adjustment; 0 is the hearing aid alone.
    /// </summary>
    public enum CrosBiCrosPosition
    {
        Cros = 1
    }
}
