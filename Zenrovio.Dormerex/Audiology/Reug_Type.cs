namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Where a real-ear unaided gain comes from: Average (0) is the typical one, Measured the
    /// wearer's own.
    /// </summary>
    public enum Reug_Type
    {
        Average = 0,
        Measured = 1
    }
}
