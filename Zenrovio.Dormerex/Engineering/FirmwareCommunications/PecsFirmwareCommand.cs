/*
 * Numbers firmware commands as int codes, mostly from declaration order starting at NoOperation =
 * 0 and running to SparseWrite = 52.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public enum PecsFirmwareCommand : int
    {
        NoOperation = 0,
        ResetDSP,
        VerifyEEPROM,
        CallSubProgram,
        RefreshActive,
        ActivatePreset1,
        ActivatePreset2,
        ActivatePreset3,
        ActivatePreset4,
        ActivatePreset5,
        GetInputSpectrum,
        GetGainVector,
        ToggleUIEnable,
        ToggleSineGen,
        PulsedSineGen,
        ToggleNoiseGen,
        GetVCGain,
        SetVCGain,
        ToggleAdaptive,
        MuteOutput,
        EnableOutput,
        ToggleOutput,
        StartRealTimeDataStreaming,
        StopRealTimeDataStreaming,
        GetRealTimeData,
        StopDSP,
        StartDSP,
        InitializeFeedbackFilter,
        GetOutputLevels,
        GetExpansionFlags,
        GetEnvironmentalDetectFlags,
        GetEnvironmentalAdaptGains,
        GetDynamicDirectionalMode,
        GetBroadbandInputLevel,
        ReadWriteEEPROMBlock,
        EnableDataLog,
        DisableDataLog,
        ResetDataLog,
        AbortFBCInitialization,
        ResetFBCInitialization,
        SelfDiagnosticsInit,
        SelfDiagnosticsTest,
        EventIndicatorDemo,
        GetChannelLevels,
        GetWirelessStatistics,
        RFEnable,
        RFDisable,
        WirelessRefresh,
        FittingSessionEnable,
        FittingSessionDisable,
        SineGenOn,
        SineGenOff,
        SparseWrite,
        /// <summary>
        /// From here the values are explicit and out of order: 53 here, EnableIPhoneHSM 57,
        /// DisableIPhoneHSM 58 by following 57, ActivatePreset6 54, StartResistiveID 55,
        /// GetResistiveID 56 and PowerOff 59. Together these use each value from 0 to 59 exactly
        /// once. Inserting a member above this line would shift every implicit value after it, and
        /// SparseWrite would become 53 and collide with this member.
        /// </summary>
        EnableBLEWirelessLinkSpeed = 53,
        EnableIPhoneHSM = 57,
        DisableIPhoneHSM,
        ActivatePreset6 = 54,
        StartResistiveID = 55,
        GetResistiveID = 56,
        PowerOff = 59,
    };
}
