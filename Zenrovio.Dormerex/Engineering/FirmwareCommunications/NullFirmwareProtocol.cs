using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Describes Null firmware definition
    /// </summary>
    public class NullFirmwareProtocol : FirmwareProtocolBase
    {
        /// <summary>
        /// NullFirmwareProtocol constructor.
        /// </summary>
        public NullFirmwareProtocol()
        {
        }

        #region IFirmwareProtocol Members
        /// <summary>
        /// Describes Instrument for Null firmware.
        /// </summary>
        /// <param name="programmerChannel"></param>
        /// <returns></returns>
        public override InstrumentHandle Identify(ulong programmerChannel)
        {
            // The handle has no FirmwareConfig, so calling ToString, GetHashCode or Equals on it
            // throws NullReferenceException.
            return new InstrumentHandle() { Programmer = m_Programmer.Handle, ProgrammerChannel = programmerChannel };
        }

        /// <summary>
        /// Returns null
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <returns></returns>
        public override IFirmwareCommands GetFirmwareCommands(InstrumentHandle instrumentHandle)
        {
            // A null result here makes InstrumentCommDef.IsInstrumentValid return false for any
            // instrument using this protocol.
            return null;
        }

        /// <summary>
        /// Returns null.
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <returns></returns>
        public override IFirmwareMeasurements GetMeasurementsFirmware(InstrumentHandle instrumentHandle)
        {
            return null;
        }

        /// <summary>
        /// Does nothing for Null firmware.
        /// </summary>
        /// <returns></returns>
        public override void Read(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, bool WithVerify)
        {
        }

        /// <summary>
        /// Read all bytes of a specified memory type
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="memoryBlocks"></param>
        /// <param name="memtype"></param>
        /// <param name="WithVerify"></param>
        public override void Read(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memoryBlocks, MemoryTypeID memtype, bool WithVerify)
        {
        }

        /// <summary>
        /// Read overloads do nothing here, while most other members throw NotImplementedException.
        /// Callers can read through a null protocol, but any write or status query fails.
        /// </summary>
        public override void Read(InstrumentHandle instrumentHandle, MemoryBlockCollection memoryBlocks, string memtype, bool WithVerify)
        {
        }

        public override void ApplyData(InstrumentHandle instrumentHandle, IMemoryBlockData memoryBlockData, PhysicalMemoryBlockCollectionNew liveMemoryBlocks, byte[] data)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Read all bytes of a specified memory type
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareDef"></param>
        /// <param name="memtype"></param>
        /// <param name="WithVerify"></param>
        public override void Read(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryTypeID memtype, bool WithVerify)
        {
        }

        /// <summary>
        /// Read all bytes of a specified memory type
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareDef"></param>
        /// <param name="memtype"></param>
        /// <param name="WithVerify"></param>
        public override void Read(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, string memtype, bool WithVerify)
        {
        }

        /// <summary>
        /// Read at range memory
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareDef"></param>
        /// <param name="memRange">Memory Range to read</param>
        /// <param name="WithVerify"></param>
        public override void Read(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryRange memRange, bool WithVerify)
        {
        }

        /// <summary>
        /// Obtains REM orchestration  object
        /// </summary>
        /// <returns></returns>
        public override IREMOrchestrator GetREMOrchestrator()
        {
            return null;
        }

        /// <summary>
        /// Returns the specified instrument programmer status
        /// </summary>
        /// <param name="programmerChannel"></param>
        /// <param name="statusType"></param>
        /// <returns></returns>
        public override bool GetStatus(ulong programmerChannel, InstrumentStatus statusType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns most recently requested status
        /// </summary>
        /// <param name="statusType"></param>
        /// <returns></returns>
        public override bool GetLastStatus(InstrumentStatus statusType)
        {
            throw new NotImplementedException();
        }

        public override void Read(InstrumentHandle instrumentHandle, IMemoryReadTransaction readTransaction, bool WithVerify)
        {
            throw new NotImplementedException();
        }

        public override void Read(InstrumentHandle instrumentHandle, IMemoryBlockData memBlockData, IPhysicalMemoryBlockCollection liveInstrumentMemoryBanks, bool WithVerify)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IFirmwareProtocolProgrammer Members
        /// <summary>
        /// Description for Write.
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareDef"></param>
        /// <param name="commit"></param>
        /// <param name="verify"></param>
        public override void Write(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, bool commit, bool verify)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Description for Write.
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareData"></param>
        /// <param name="memtype"></param>
        /// <param name="commit"></param>
        /// <param name="verify"></param>
        /// <param name="forceWrite"></param>
        public override void Write(InstrumentHandle instrumentHandle, IFirmwareData firmwareData, MemoryTypeID memtype, bool commit, bool verify, bool forceWrite)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Description for Write.
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareDef"></param>
        /// <param name="memtype"></param>
        /// <param name="commit"></param>
        /// <param name="verify"></param>
        public override void Write(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, string memtype, bool commit, bool verify)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Write the memory range to target device
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareDef"></param>
        /// <param name="memRange"></param>
        /// <param name="verify"></param>
        public override void Write(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryRange memRange, bool verify)
        {
            throw new NotImplementedException();
        }

        public override void Write(InstrumentHandle instrumentHandle, MemoryBlockCollection memCollection, MemoryTypeID memtype, Dictionary<string, string> ramEepromMap, bool commit, bool verify, bool forceWrite)
        {
            throw new NotImplementedException();
        }

        public override void Write(InstrumentHandle instrumentHandle,
            IMemoryBlockDataCollection memCollection,
            IPhysicalMemoryBlockCollection liveMemoryBanks,
            MemoryTypeID memtype,
            IMemoryBlockMap ramEepromMap,
            bool commit,
            bool verify,
            bool forceWrite)
        {
            throw new NotImplementedException();
        }

        public override void Write(InstrumentHandle instrumentHandle, MemoryBlockCollection memCollection, string memtype, Dictionary<string, string> ramEepromMap, bool commit, bool verify, bool forceWrite)
        {
            throw new NotImplementedException();
        }

        public override void StartDSP()
        {
            throw new NotImplementedException();
        }

        public override void StopDSP()
        {
            throw new NotImplementedException();
        }

        public override bool VerifyEEPROMisBootable(IFirmwareData fwdef)
        {
            throw new NotImplementedException();
        }

        public override void ExecuteSubProgram(uint subProgramEntryPoint)
        {
            throw new NotImplementedException();
        }

        public override void ExecuteSubProgramWithoutResponse(uint subProgramEntryPoint)
        {
            throw new NotImplementedException();
        }
        #endregion

        public override IFBCInitializationOrchestrator GetFBCInitializationFirmware()
        {
            throw new NotImplementedException();
        }


        protected override bool WaitForNotBusy()
        {
            throw new NotImplementedException();
        }
    }

}
