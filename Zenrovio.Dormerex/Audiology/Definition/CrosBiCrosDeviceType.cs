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
        // The hearing aid that receives from the CROS/BiCROS transmitter
        PartnerInCrosBiCrosSystem = Receiver,
        CrosDll = 5101,
        Bicros = BiCros,
        BtvoStreamingMic = 1100,
        CrosBiCrosDeviceType_BiCrosPocket = 1101,
        CrosBiCrosDeviceType_CrosMono = 1102,
        CrosBiCrosDeviceType_None = None,
        Left = 1103,
        Master = 1104,
        Right = 1105,
        Slave = 1106,
        ContinuousCros = 1109,
        CrosBiCros = 4401,
        CrosTransmitter = Transmitter,
        ReceiverInTheCanalCROS = 4402,
        StreamCROSTypeIIa = 4404,
        TelecoilStreaming = 4405,

        /// <summary>
        /// A CROS/BiCROS receiver that also fits the aided ear.
        /// </summary>
        CrosBiC = 1210,
        // CROS device variants the Tatra beep tone adjustments name (values kept apart from the other additions).
        Classic = 1200,
        PowerCros = 1201,
        Hybrid = 1202,
        CrosToBi = 8,
        WideningCros = 9
    }
}
