namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of the DTMF remote programming adjustment.
    /// </summary>
    public enum DTMFRemoteProgrammingState
    {
        DTMFRemoteProgrammingState_Disable = 0,
        DTMFRemoteProgrammingState_Enable = 1
    }
}
