namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The transfer function asked of the NAL libraries: the real-ear-to-coupler difference, the
    /// real-ear unaided gain or the microphone location effect.
    /// </summary>
    public enum Transfer_Data_Type
    {
        RECD = 0,
        REUG = 1,
        MLE = 2
    }
}
