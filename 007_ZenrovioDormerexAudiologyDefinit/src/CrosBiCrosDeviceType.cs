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
        CrosToBi = 8,
        WideningCros = 9
    }
}
