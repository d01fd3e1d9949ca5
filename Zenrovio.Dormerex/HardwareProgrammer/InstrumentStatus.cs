namespace Zenrovio.Dormerex.HardwareProgrammer
{
	/// <summary>
	/// The values start at 1 and run on in sequence. ResistiveIDResultsReady is pinned to 17, which
	/// is what the sequence already gives.
	/// </summary>
	public enum InstrumentStatus
	{
		BusyStatus =1,
		MuteStatus,
		UIEnableStatus,
		SineGeneratorStatus,
		NoiseGeneratorStatus,
		TestModeStatus,
		SelfTestResult,
		CommandMode,			  
		EEPROMLocked,
		PRAMLocked,
		RealTimeDataActive,
		DSPEnabled,
		AutoExecuteEnabled,
		RF_Enabled,
		BLEWirelessLinkSpeed,
		SubprogramRunning,
		ResistiveIDResultsReady = 17,
		IPhoneHSM,
		NFMI_Enabled,
		DspIdle,
		OPERATION_STATUS
	}
}
