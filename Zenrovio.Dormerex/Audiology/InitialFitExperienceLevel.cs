namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The wearer's experience level for the initial fit; Unknown (0), also Undefined or Unset, is none
    /// given.
    /// </summary>
    public enum InitialFitExperienceLevel
    {
        Unknown = 0,
        Novice = 1,
        Experienced = 2,
        HighGain = 3,
        Undefined = Unknown,
        Unset = Unknown
    }
}
