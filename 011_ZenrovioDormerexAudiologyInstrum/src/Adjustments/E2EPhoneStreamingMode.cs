namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Firmware values (and taper positions) of the ear-to-ear receive stream mode.
    /// </summary>
    public enum E2EPhoneStreamingMode
    {
        Disabled = 0,
        Sender = 1,
        a_5_6kHz = 2,
        a_11kHz = 3,
        Fixed_3kHz = 4,
        Fixed_11kHz = 5,
        ReceiverDefaultInEar = a_5_6kHz
    }
}
