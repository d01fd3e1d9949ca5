namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.BestFit
{
    /// <summary>
    /// Positions of the CrosBiCrosMode adjustment.
    /// </summary>
    public enum CrosType
    {
        Cros = 0,
        BiCros = 1,
        BiCrosHACrosTransmitterOnly = 2,
    }
}
