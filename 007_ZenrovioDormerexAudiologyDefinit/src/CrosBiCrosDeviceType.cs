namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// No explicit values, so HearingAidOnly is 0, Transmitter is 1 and Receiver is 2. Reordering
    /// the members changes those values.
    /// </summary>
    public enum CrosBiCrosDeviceType
    {
        HearingAidOnly,
        Transmitter,
        Receiver,
        NotCrosBiCros,
        Baha,
        Bluetooth,
        IsCBCReceiver,
        Undefined,
        Standard = HearingAidOnly,
        Normal = HearingAidOnly,
        None = HearingAidOnly,
        Cros = Transmitter,
        BiCros = Receiver,
        // CROS device variants the Tatra beep tone adjustments name (values kept apart from the other additions).
        Classic = 1200,
        PowerCros = 1201,
        Hybrid = 1202
    }
}
