namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// What the ear-to-ear phone stream carries.
    /// </summary>
    public enum E2ePhoneStreamingModes
    {
        AudioOnly = 0,
        MicAndAudio = 1
    }
}
