/*
 * Identify turns a programmer channel number into an InstrumentHandle, and every read, checksum
 * and write method then takes that handle as its first argument. The Read and Write overloads
 * differ in how they pick the memory to move. They can pick by memory type, by one range or an
 * array of ranges, by one block checked against live physical banks, or by a block collection.
 * Only some Write overloads take commit or forceWrite.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public interface IRemoteableFirmwareProtocol
    {
        InstrumentHandle Identify(UInt64 programmerChannel);


        void Read(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryTypeID memtype, bool withVerify);
        void Read(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryRange memRange, bool withVerify);
        void Read(InstrumentHandle instrumentHandle, IMemoryBlockData memBlockData, IPhysicalMemoryBlockCollection liveInstrumentMemoryBanks, bool WithVerify);
        void Read(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memoryBlocks, MemoryTypeID memtype, bool withVerify);

        /// <summary>
        /// throwOnChecksumFailure defaults to true, and an optional parameter's default comes from
        /// the type the call is made through, so a call through an implementing class uses that
        /// class's default instead.
        /// </summary>
        bool VerifyMemoryBlockChecksum(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, MemoryTypeID memtype, bool throwOnChecksumFailure = true);


        /// <summary>
        /// forceWrite defaults to false here under the same rule, so leaving it out through this
        /// interface never forces a write.
        /// </summary>
        void Write(InstrumentHandle instrumentHandle, IFirmwareData firmwareData, MemoryTypeID memtype, bool commit, bool verify, bool forceWrite = false);
        void Write(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryRange memRange, bool verify);
        void Write(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, IPhysicalMemoryBlockCollection liveMemoryBlocks, MemoryTypeID memtype, IMemoryBlockMap ramEepromMap, bool commit, bool verify, bool forceWrite);
        void Write(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, MemoryRange[] memoryRanges, bool verify, bool forceWrite);
        bool Optimize { get; set; }
    }
}
