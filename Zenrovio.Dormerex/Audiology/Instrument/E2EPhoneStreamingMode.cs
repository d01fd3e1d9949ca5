namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Positions of a memory's E2EPhoneStreamingMode adjustment (taper 0-3, the value of the
    /// ear-to-ear receive stream mode parameter). Position 1 is the memory that sends its stream to
    /// the other ear (5.6 kHz); positions 2 and 3 receive the other ear's phone stream (fixed
    /// 3 kHz, fixed 11 kHz). The 11 kHz receive shares position 3.
    /// </summary>
    public enum E2EPhoneStreamingMode
    {
        Disabled = 0,
        Sender = 1,
        a_5_6kHz = 1,
        Fixed_3kHz = 2,
        ReceiverDefaultInEar = 2,
        Fixed_11kHz = 3,
        a_11kHz = 3,
    }
}
