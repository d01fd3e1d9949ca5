namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// A yes or no answer that may not have been given; Unknown (also NoAnswer) is no answer.
    /// </summary>
    public enum YesNoUnknown
    {
        Unknown = 0,
        Yes = 1,
        No = 2,
        NoAnswer = Unknown
    }
}
