/*
 * Commands aimed at a single instrument; IFirmwareProtocol.GetFirmwareCommands returns an instance
 * for a given instrument handle.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Commands the instrument firmware carries out; IsCommandSupported tells which ones a
    /// protocol knows.
    /// </summary>
    public interface IFirmwareCommands
    {
        /// <summary>
        /// Takes a FirmwareCommand, whose values are BurnRAMBlock, ReadWriteBlockVersion3,
        /// StartTone and StopTone.
        /// </summary>
        bool IsCommandSupported(FirmwareCommand command);

        bool ReadStatusFlag(FirmwareStatusFlag status);

        void RefreshActive();

        void MuteOutput(bool muteOn);

        void BurnRAMBlock(MemoryTypeID memoryType);

        void AbortFBCInitialization();

        void ResetFBCInitialization();

        void RebootInstrumentAndWaitForNotBusy();

        void RestoreFittingSettings();

        void WaitForNotBusy(TimeSpan waitTime, TimeSpan pollingInterval);

        /// <summary>
        /// Yields the IToneGeneratorCommandData type that StartToneSequence takes as its argument.
        /// </summary>
        IToneGeneratorCommandData ToneGeneratorCommandFactory();

        void StartToneSequence(IToneGeneratorCommandData commandData);

        void StopToneSequence();
    }
}
