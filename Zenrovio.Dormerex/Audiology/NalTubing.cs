namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The tubing the NAL formulas correct for. The numbers are the rows of the NAL-NL1 engine's
    /// tubing table (NL1DLL.Tubing): Thirteen (4) is standard #13 earhook tubing, None (7) the
    /// all-zero row of an aid without tubing.
    /// </summary>
    public enum NalTubing
    {
        Libby4 = 0,
        Libby3 = 1,
        CFA2 = 2,
        CFA3 = 3,
        Thirteen = 4,
        SixC5 = 5,
        SixC10 = 6,
        None = 7
    }
}
