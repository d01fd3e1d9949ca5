/*
 * Extends IRemoteableFirmwareProtocol with the members a caller uses per instrument. Commands and
 * measurements come as separate objects for each InstrumentHandle, whereas the FBC initialization
 * and REM orchestrators are obtained without a handle. Memory moves either as a whole
 * FirmwareDefinition or in smaller units: a read transaction, or a memory block collection
 * restricted to one memory type. GetStatus alone addresses the instrument by programmer channel
 * instead of by handle.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.HardwareProgrammer;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// The protocol that talks to one kind of instrument firmware through a programmer: it finds
    /// the instrument, moves its memory and hands out its commands and measurements.
    /// </summary>
    public interface IFirmwareProtocol : IRemoteableFirmwareProtocol
    {
        int ProtocolIdentifier { get; set; }

        void SetProgrammer(IProgrammer programmer);

        IFirmwareCommands GetFirmwareCommands(InstrumentHandle instrumentHandle);

        IFirmwareMeasurements GetMeasurementsFirmware(InstrumentHandle instrumentHandle);

        IFBCInitializationOrchestrator GetFBCInitializationFirmware();

        IREMOrchestrator GetREMOrchestrator();

        bool IsValidCommand(InstrumentCommand commandType);

        bool GetStatus(ulong programmerChannel, InstrumentStatus statusType);

        void Read(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, bool WithVerify);

        void Read(InstrumentHandle instrumentHandle, IMemoryReadTransaction readTransaction, bool WithVerify);

        void Write(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, bool commit, bool verify);

        /// <summary>
        /// Writes the blocks of one memory type; ramEepromMap is a string-to-string map, and
        /// commit, verify and forceWrite are independent switches.
        /// </summary>
        void Write(InstrumentHandle instrumentHandle, MemoryBlockCollection memCollection, MemoryTypeID memtype, Dictionary<string, string> ramEepromMap, bool commit, bool verify, bool forceWrite);

        void ApplyData(InstrumentHandle instrumentHandle, IMemoryBlockData memoryBlockData, PhysicalMemoryBlockCollectionNew liveMemoryBlocks, byte[] data);

        /// <summary>
        /// countWordsToIgnoreAtEnd is optional and 0 by default; bufferBytes is passed alongside
        /// the block collection.
        /// </summary>
        bool VerifyMemoryChecksum(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, MemoryTypeID memoryTypeID, byte[] bufferBytes, int countWordsToIgnoreAtEnd = 0);

        bool VerifyEEPROMisBootable(IFirmwareData fwDef);

        void StartDSP();

        void StopDSP();

        void ExecuteSubProgram(uint subProgramEntryPoint);
    }
}
