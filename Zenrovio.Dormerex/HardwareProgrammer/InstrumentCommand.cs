namespace Zenrovio.Dormerex.HardwareProgrammer
{
	/// <summary>
	/// The numeric values are command codes sent to the instrument, so keep them stable and add new
	/// ones only at the end.
	/// </summary>
	public enum InstrumentCommand
	{
		NoOperation = 0,
		ResetDSP = 1,
		VerifyEEPROM = 2,
		CallSubProgram = 3,
		RefreshActive = 4,
		ActivatePreset1 = 5,
		ActivatePreset2 = 6,
		ActivatePreset3 = 7,
		ActivatePreset4 = 8,
		ActivatePreset5 = 9,
		GetInputSpectrum = 10,
		GetGainVector = 11,
		ToggleUIEnable = 12,
		ToggleSineGen = 13,
		PulsedSineGen = 14,
		ToggleNoiseGen = 15,
		GetVCGain = 16,
		SetVCGain = 17,
		ToggleAdaptive = 18,
		MuteOutput = 19,
		EnableOutput = 20,
		ToggleOutput = 21,
		StartRealTimeDataStreaming = 22,
		StopRealTimeDataStreaming = 23,
		GetRealTimeData = 24,
		StopDSP = 25,
		StartDSP = 26,
		InitializeFeedbackFilter = 27,
		GetOutputLevels = 28,
		GetExpansionFlags = 29,
		GetEnvironmentalDetectFlags = 30,
		GetEnvironmentalAdaptGains = 31,
		GetDynamicDirectionalMode = 32,
		GetBroadbandInputLevel = 33,
		ReadWriteEEPROMBlock = 34, // Not implemented by firmware
		EnableDataLog = 35, // Not implemented by firmware
		DisableDataLog = 36, // Not implemented by firmware
		ResetDataLog = 37, // Not implemented by firmware
		AbortFBCInitialization = 38, 
		ResetFBCInitialization = 39,
		SelfDiagnosticsInit = 40,
		SelfDiagnosticsTest = 41,
		EventIndicatorDemo = 42,
		GetChannelLevels = 43,
		GetWirelessStatistics = 44, // Not implemented by firmware
		RFEnable = 45, // Undocumented in Command Ref
		RFDisable = 46, // Undocumented in Command Ref
		WirelessRefresh = 47, // Undocumented in Command Ref
		FittingSessionEnable = 48, // Undocumented in Command Ref
		FittingSessionDisable = 49, // Undocumented in Command Ref
		SineGenOn = 50,
		SineGenOff = 51,
		SparseWrite = 52,
		EnableBLEWirelessLinkSpeed = 53,
		ActivatePreset6 = 54,
		StartResistiveID = 55,
		GetResistiveID = 56,
		EnableIPhoneHSM = 57,
		DisableIPhoneHSM = 58,
		PowerOff = 59, // Undocumented in Command Ref 
		GetFirmwareCommands = 60,

	}
}
