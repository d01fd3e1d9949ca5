namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The wearer's gender, which some formulas correct for; Unknown (0) is none given.
    /// </summary>
    public enum Gender
    {
        Unknown = 0,
        Male = 1
    }
}
