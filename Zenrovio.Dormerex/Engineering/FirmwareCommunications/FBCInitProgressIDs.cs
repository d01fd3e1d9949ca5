namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// The steps of a feedback canceller initialization, in the order the orchestrator reports them.
    /// </summary>
    public enum FBCInitProgressIDs
    {
        InitializingAid,
        PerformingFBCInitialization,
        ReadingFBCInitResults,
        GeneratingFBCInitFilter,
        SavingFBCInitFilter,
    }
}
