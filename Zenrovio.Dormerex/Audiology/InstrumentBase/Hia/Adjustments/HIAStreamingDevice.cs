namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Firmware values of the audio streaming mode: the device that streams.
    /// </summary>
    public enum HIAStreamingDevice
    {
        OFF = 0,
        MIC = 1,
        TV = 2
    }
}
