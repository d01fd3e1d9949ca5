namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.BestFit
{
    /// <summary>
    /// Positions of the VolumeControlIndicatorStyle adjustment: the visual indicator, or audible
    /// tones (the chime).
    /// </summary>
    public enum HearingAidToneStyle
    {
        Visual = 0,
        Chime = 1,
    }
}
