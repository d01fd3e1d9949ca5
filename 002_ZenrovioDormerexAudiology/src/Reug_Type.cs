namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// How the real-ear unaided gain was obtained. Average (0) is the average REUG; any other value
    /// is a measured one.
    /// </summary>
    public enum Reug_Type
    {
        Average = 0
    }
}
