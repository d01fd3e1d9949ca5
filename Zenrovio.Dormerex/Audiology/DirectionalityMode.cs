namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The microphone directionality of a memory. The automatic modes switch between omni and
    /// directional.
    /// </summary>
    public enum DirectionalityMode
    {
        Omni = 0,
        Directional = 1,
        AutomaticDirectional = 2,
        AutomaticAdaptive = 3,
        Microphone = 4,
        NormalHearingMode = 5
    }
}
