namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The feedback cancellation state of a memory (see IMemory.FeedbackCancellationState).
    /// </summary>
    public enum FeedbackCancellationState
    {
        NoFeedback,
        BasicFeedback,
        AggressiveFeedback,
        AFIInitialized,
        UseMusicPosition
    }
}
