namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of the feedback cancellation adjustment: 0 both enhanced feedback cancellation and wind mode off, 1 both on, 2 enhanced mode on with wind mode off.
    /// </summary>
    public enum Feedback
    {
        WindMan = 0,
        WindManPlus = 1,
        FeedbackCancellationStatic = 2
    }
}
