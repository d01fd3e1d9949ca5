namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The kind of earbud (dome) on an earbud earpiece; Unknown (0), also None, is none chosen. Open
    /// and Sleeve domes are the open ones.
    /// </summary>
    public enum EarbudType
    {
        Unknown = 0,
        Open = 1,
        Sleeve = 2,
        Power = 3,
        Occluded = 4,
        ConventionalEarbud = 5,
        DualDomeClosed = 6,
        DualDomeOpen = 7,
        DualSoftDomeClosed = 8,
        DualSoftDomeOpen = 9,
        SlimTip = 10,
        Undefined = Unknown,
        NotSpecified = Unknown,
        None = Unknown
    }
}
