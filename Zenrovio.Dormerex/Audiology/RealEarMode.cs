namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Whether the real-ear transform uses the average curve or the wearer's own.
    /// </summary>
    public enum RealEarMode
    {
        Average = 0,
        Custom = 1,
    }
}
