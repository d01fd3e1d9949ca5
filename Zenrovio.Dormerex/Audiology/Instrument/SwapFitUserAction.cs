namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// What the user is doing when an instrument's fitting is moved to another device
    /// (see SwapFitBase.SwapDevice).
    /// </summary>
    public enum SwapFitUserAction
    {
        Unknown,
        UnknownUserAction = Unknown,
        SwapFit,
        ReceiverGainChangeRetainSettings,
        UnidirectionalFit
    }
}
