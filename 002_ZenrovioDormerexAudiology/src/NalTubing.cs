namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The tubing the NAL formulas correct for: none, or standard #13 tubing on an earhook.
    /// </summary>
    public enum NalTubing
    {
        None = 0,
        Thirteen = 1
    }
}
