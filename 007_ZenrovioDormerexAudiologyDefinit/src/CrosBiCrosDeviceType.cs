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

        /// <summary>
        /// A CROS/BiCROS receiver that also fits the aided ear.
        /// </summary>
        CrosBiC = 1200,
    }
}
