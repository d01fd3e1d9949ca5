namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.BestFit
{
    /// <summary>
    /// Positions of the VolumeControlStepSize adjustment that the best fit sets.
    /// </summary>
    public enum VolumeControlStepSize
    {
        Off = 0,
        One = 1,
    }
}
