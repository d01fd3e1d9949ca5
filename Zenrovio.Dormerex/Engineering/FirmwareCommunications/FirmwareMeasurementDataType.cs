namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// What a MeasurementData read from the instrument holds.
    /// </summary>
    public enum FirmwareMeasurementDataType
    {
        BroadbandPower,
        ChannelInputLevels,
        ChannelNoiseManagementGains,
        ChannelOutputLevels,
        DSPBandLevels,
        DynamicDirectionalMode,
        EnvironmentDetectFlags,
        ExpansionActiveFlags,
        GainVector,
        VCGain,
        WirelessStatistics,
    }
}
