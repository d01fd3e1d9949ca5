/*
 * Numbers SSI slave commands implicitly from 0 up to SSI_ExecDataLogEnable at 18, then explicitly
 * from there on.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public enum SlaveCommands
    {
        SSI_ExecNoOperation = 0,
        SSI_ExecReadTargetToBuffer,
        SSI_ExecWriteBufferToTarget,
        SSI_ExecReset,
        SSI_ExecBlockChecksum,
        SSI_ExecGetCapabilites,
        SSI_ExecDSPEnable,
        SSI_ExecCallSubProgram,
        SSI_ExecEnableOutput,
        SSI_ExecEnableFittingSession,
        SSI_ExecRefreshMemory,
        SSI_ExecToggleSineGenerator,
        SSI_ExecPlayIndicator,
        SSI_ExecMemoryCopyBlock,
        SSI_ExecReadWriteEEPROMBlock,
        SSI_ExecBeginRealTimeStreaming,
        SSI_ExecEndRealTimeStreaming,
        SSI_ExecSetParameters,
        SSI_ExecDataLogEnable,
        /// <summary>
        /// Some codes are shared: 18 by DataLogEnable and GetResistiveID, 19 by StartResistiveID
        /// and DataLogReset, and 20 by SelfDiagnosticsInit and PowerOff. The code alone therefore
        /// can't tell which command was meant, and ToString returns only one of the names.
        /// </summary>
        SSI_ExecGetResistiveID = 18,
        SSI_ExecStartResistiveID = 19,
        SSI_ExecDataLogReset = 19,
        SSI_ExecSelfDiagnosticsInit = 20,
        SSI_ExecPowerOff = 20,
        SSI_ExecSelfDiagnosticsTest = 21,
        SSI_StartCustomToneSequence = 22,
        SSI_ExecClearFeedbackCancellerFilters = 23,
        SSI_ExecInitializeFeedbackCanceller = 24,
        SSI_ExecRadioCommand = 25,
        SSI_ExecGetWirelessStats = 26,
        /// <summary>
        /// Codes 27 and 30 have no name here; casting either one to SlaveCommands still succeeds
        /// but matches no member.
        /// </summary>
        SSI_ExecRFEnable = 28,
        SSI_ExecWirelessRefresh = 29,
        SSI_ExecSparseWrite = 31,
        SSI_ExecBLEWirelessLinkSpeed = 32,
        SSI_ExecStartIPhoneHSM = 33,
        SSI_ExecReinitialize = 34,
    }
}
