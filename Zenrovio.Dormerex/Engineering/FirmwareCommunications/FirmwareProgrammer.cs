using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// The general interface for all firmware programmers.
    /// </summary>
    public class FirmwareProgrammer
    {
        #region Member Variables

        private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(FirmwareProgrammer));

        #endregion

        #region Properties

        /// <summary>
        /// The list of dynamically identified firmware protocols.
        /// </summary>
        public FirmwareProtocolDictionary FirmwareProtocols
        {
            get { return m_FirmwareProtocols; }
        }

        /// <summary>
        /// The programmer being used to communicate with the instrument.
        /// </summary>
        public IProgrammer Programmer
        {
            get { return m_Programmer; }
        }

        /// <summary>
        /// Do we allow updates to the EEPROM during firmware communications?
        /// </summary>
        public bool EnableEEPROMUpdates
        {
            get { return m_Enable_EEPROM_Update; }
            set { m_Enable_EEPROM_Update = value; }
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// The programmer instance.
        /// </summary>
        private IProgrammer m_Programmer;

        /// <summary>
        /// Dictionary of dynnamically identified firmware protocol implementations,
        /// keyed by instrumentHandle...user for the life of the Programmer.
        /// </summary>
        private FirmwareProtocolDictionary m_FirmwareProtocols;

        /// <summary>
        /// Does the GUI side want us to update the EEPROM when updateing the RAM?
        /// </summary>
        private bool m_Enable_EEPROM_Update;

        /// <summary>
        /// The instrument Address.
        /// </summary>
        protected int _InstrumentAddress = 0x40;

        /// <summary>
        /// The Surf Address.
        /// </summary>
        protected int _SURFAddress = 0x45;
        #endregion

        #region IFirmwareProgrammer Interface

        /// <summary>
        /// Constructor for IFirmwareProgrammer instance.
        /// </summary>
        /// <param name="programmer">The programmer that is being used to communicate with the instrument</param>
        public FirmwareProgrammer(IProgrammer programmer)
        {
            m_Programmer = programmer;
            // The dictionary stays with this programmer for its lifetime and is kept up to date by
            // Detect.
            m_FirmwareProtocols = new FirmwareProtocolDictionary();
            // EEPROM mirroring on read is off until the caller turns it on.
            m_Enable_EEPROM_Update = false;
        }

        /// <summary>
        /// Detects all active channels and dynamically loads all identified
        /// firmware communication protocol dlls...returns an InstrumentHandle
        /// object for every instrument communications channel.
        /// </summary>
        /// <remarks>
        /// Using this overload of Detect in an environment where bench-top
        /// and remote heads are supported may result in compatibility issues.
        /// </remarks>
        /// <returns>
        /// A list of identified instruments that can be used as the
        /// InstrumentHandle argument on the other Firmware Programmer
        /// interfce functions.
        /// </returns>
        [Obsolete("Use the overload that takes int? appId. This is necessary to support wireless Tesla devices.", true)]
        public InstrumentHandles Detect()
        {
            // Both the compile-time error and this exception push callers to the appId overload.
            throw new NotImplementedException("Use the overload that takes int? appId. This is necessary to support wireless Tesla devices.");
        }

        /// <summary>
        /// Detects all active channels and dynamically loads all identified
        /// firmware communication protocol dlls...returns an InstrumentHandle
        /// object for every instrument communications channel.
        /// </summary>
        /// <param name="appId">
        /// The explicit appId.
        /// Specify this as a null if the driver should make its best try to identify it.
        /// In that case, the driver will eventually audit through all the wired communication adapters.
        /// </param>
        /// <returns>
        /// A list of identified instruments that can be used as the
        /// InstrumentHandle argument on the other Firmware Programmer
        /// interfaces.
        /// </returns>
        public InstrumentHandles Detect(int? appId)
        {
            ulong[] channels = m_Programmer.GetActiveChannels();
            InstrumentHandles detectedInstruments = new InstrumentHandles();
            foreach (ulong channel in channels)
            {
                InstrumentHandle handle;
                try
                {
                    handle = Detect(channel, appId);
                }
                catch (EngineeringException ex)
                {
                    // Only a missing protocol driver for the detected ID is tolerated, and that
                    // channel is skipped. Any other engineering error stops detection for all
                    // channels.
                    if (ex.AdditionalInformation["ProtocolError"]
                        == ProtocolError.NO_PROTOCOL_DRIVER_FOR_ID.ToString()) 
                    {
                        handle = null;
                    }
                    else
                    {
                        handle = null;
                        throw;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                if (handle != null)
                {
                    detectedInstruments.Add(handle);
                }
            }
            // The keys are copied first because the dictionary cannot be changed while its Keys
            // are being enumerated. Protocols for handles that were not found in this pass are
            // then dropped, so the dictionary reflects only the instruments currently connected.
            InstrumentHandle[] keyArray = new InstrumentHandle[FirmwareProtocols.Keys.Count];
            FirmwareProtocols.Keys.CopyTo(keyArray, 0);
            foreach (InstrumentHandle handle in keyArray)
            {
                if (!detectedInstruments.Contains(handle))
                {
                    FirmwareProtocols.Remove(handle);
                }
            }
            return detectedInstruments;
        }

        /// <summary>
        /// Detects the instrument on the programmer channel, supplied with an aare ID.
        /// This is used for LIVE-CD wrtie support.
        /// </summary>
        /// <param name="programmerChannel">The programmer channel</param>
        /// <param name="appId">The AAR ID</param>
        /// <returns>Returns an <see cref="InstrumentHandle"/>.</returns>
        public InstrumentHandle Detect(ulong programmerChannel, int? appId, out HybridIdNotFoundException engException)
        {
            engException = null;
            IProtocolDriver protDriver;
            IFirmwareProtocol newFirmwareProtocol = null;
            int firmwareID = 0;
            InstrumentHandle instrumentHandle = null;
            protDriver = m_Programmer.GetActiveProtocolDriver();
            // The device address must be set before Identify so the driver talks to the instrument
            // address rather than the SURF address.
            protDriver.SetDeviceAddress(_InstrumentAddress);

            // Get the firmwareID if not supplied
            firmwareID = appId ?? protDriver.Identify(programmerChannel);

            // A firmware ID of 0 means nothing was identified on this channel, so no protocol is
            // created and null is returned. When appId is supplied, Identify on the driver is
            // skipped completely.
            if (firmwareID != 0)
            {
                try
                {
                    newFirmwareProtocol = FirmwareProtocolFactory.Create(firmwareID, m_Programmer);

                    if (newFirmwareProtocol != null)
                    { instrumentHandle = newFirmwareProtocol.Identify(programmerChannel); }
                }
                catch (HybridIdNotFoundException ex)
                {
                    // A missing hybrid ID is handed back through the out parameter so callers can
                    // tell it apart. Every other failure is only logged, and in that case the
                    // method returns null.
                    engException = ex;
                    BasicLogManager.GetLogger(GetType()).SwallowedExceptionDebug(1, "", ex);
                }
                catch (Exception ex)
                { BasicLogManager.GetLogger(GetType()).SwallowedExceptionDebug(1, "", ex); }
            }
            if (instrumentHandle != null)
            {
                // The key lookup uses FPDComparer, so two handles count as the same only when
                // programmer, channel and every firmware version field match. A handle on the same
                // channel with different firmware falls into this branch and replaces the old
                // entry.
                if (!FirmwareProtocols.ContainsKey(instrumentHandle))
                {
                    //remove any existing InstrumentHandle that uses the same programmerChannel
                    foreach (InstrumentHandle ih in FirmwareProtocols.Keys)
                    {
                        // Only the first stale handle on this channel is removed. The break is
                        // required because the Keys collection is being enumerated, and carrying
                        // on after Remove would invalidate the enumerator.
                        if (ih.ProgrammerChannel == programmerChannel)
                        {
                            FirmwareProtocols.Remove(ih);
                            break;
                        }
                    }
                    instrumentHandle.FirmwareProtocol = newFirmwareProtocol;
                    FirmwareProtocols.Add(instrumentHandle, newFirmwareProtocol);
                }
                else
                {
                    //Just in case the new protocol driver found is my not be an old artifact
                    instrumentHandle.FirmwareProtocol = newFirmwareProtocol;
                    // Even when an equal handle is already registered, the freshly created
                    // protocol replaces the stored one so that later calls use the new instance.
                    FirmwareProtocols[instrumentHandle] = newFirmwareProtocol;
                }
            }
            return instrumentHandle;
        }

        /// <summary>
        /// Detects the instrument on the programmer channel, supplied with an aare ID.
        /// This is used for LIVE-CD wrtie support.
        /// </summary>
        /// <param name="programmerChannel">The programmer channel</param>
        /// <param name="appId">The AAR ID</param>
        /// <returns>Returns an <see cref="InstrumentHandle"/>.</returns>
        public InstrumentHandle Detect(ulong programmerChannel, int? appId)
        {
            HybridIdNotFoundException engException = null;
            return Detect(programmerChannel, appId, out engException);
        }

        /// <summary>
        /// Retrieves the firmware specific interface for firmware commands.
        /// </summary>
        /// <param name="instrumentHandle">The instrument.</param>
        /// <returns>Returns <see cref="IFirmwareCommands"/>.</returns>
        public IFirmwareCommands GetFirmwareCommands(InstrumentHandle instrumentHandle)
        {
            return FirmwareProtocols[instrumentHandle].GetFirmwareCommands(instrumentHandle);
        }

        /// <summary>
        /// Retrieves the firmware specific interface for firmware measurements.
        /// </summary>
        /// <param name="instrumentHandle">The instrument.</param>
        /// <returns>Returns <see cref="IFirmwareMeasurements"/>.</returns>
        public IFirmwareMeasurements GetFirmwareMeasurements(InstrumentHandle instrumentHandle)
        {
            return FirmwareProtocols[instrumentHandle].GetMeasurementsFirmware(instrumentHandle);
        }

        /// <summary>
        /// Reads the data from the instrument that defines the entire
        /// configuration of an instrument.
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="firmwareDef">The current firmware values</param>
        [Obsolete("This method not supported by new firmware objects: Critical Memory blocks no longer used", false)]
        public void Read(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef)
        {
            m_log.Info("Read - InstrumentHandle: " + instrumentHandle.ToString());
            foreach (MemoryTypeID block in firmwareDef.GetCriticalMemoryBlocks())
            {
                m_log.Info("Read - MemoryBlock to be read: " + block.ToString());
                Read(instrumentHandle, firmwareDef, block, true);
            }
        }

        /// <summary>
        /// Reads the data from the instrument that defines the entire
        /// configuration of an instrument.
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="firmwareDef">The current firmware definition values</param>
        /// <param name="withVerify">Sets if firmware communication verification of byte transmition is checked for read</param>
        [Obsolete("This method not supported by new firmware objects: Critical Memory blocks no longer used", false)]
        public void Read(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, bool withVerify)
        {
            m_log.Info("Read - InstrumentHandle: " + instrumentHandle.ToString());
            foreach (MemoryTypeID block in firmwareDef.GetCriticalMemoryBlocks())
            {
                m_log.Info("Read - MemoryBlock to be read: " + block.ToString());
                Read(instrumentHandle, firmwareDef, block, withVerify);
            }
        }

        /// <summary>
        /// Reads the entire memory block from the instrument specified by the instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="firmwareData">The current Engineering firmware data to update</param>
        /// <param name="memtype">The memory type to be read</param>
        /// <param name="withVerify">Sets if firmware communication verification of byte transmition is checked for read</param>
        public void Read(InstrumentHandle instrumentHandle, IFirmwareData firmwareData, MemoryTypeID memtype, bool withVerify)
        {
            IMemoryBlockData mb = firmwareData.MemoryBlockCollection.CreateOrFind(memtype);
            IPhysicalMemoryBlockCollection liveBlocks = instrumentHandle.GetLiveInstrumentMemoryBlocks(mb);

            FirmwareProtocols[instrumentHandle].Read(instrumentHandle, mb, liveBlocks, withVerify);
            // With EEPROM updates enabled, the freshly read RAM block is copied into its paired
            // EEPROM type in the live blocks. This keeps both in step without a second read. RAM
            // types with no pair in RamEepromSpecification are left alone.
            if (m_Enable_EEPROM_Update)
            {
                if (firmwareData.FirmwareSpecification.RamEepromSpecification.ContainsKey(memtype))
                {
                    MemoryTypeID eepromTypeID = firmwareData.FirmwareSpecification.RamEepromSpecification[memtype];
                    liveBlocks.Copy(firmwareData.MemoryBlockCollection, memtype, eepromTypeID);
                }
            }
        }

        /// <summary>
        /// Reads the entire memory block from the instrument specified by the instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="firmwareDef">The current firmware definition values</param>
        /// <param name="memtype">The memory type to be read</param>
        /// <param name="withVerify">Sets if firmware communication verification of byte transmition is checked for read</param>
        public void Read(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, string memtype, bool withVerify)
        {
            // The string must be a key in StringToEnumMap, otherwise the lookup throws.
            MemoryTypeID mTypeID = (MemoryTypeID)MemoryTypeIDStrings.Instance.StringToEnumMap[memtype];
            FirmwareProtocols[instrumentHandle].Read(instrumentHandle, firmwareDef.MemoryBlocks, mTypeID, withVerify);

            // This is the same RAM-to-EEPROM mirroring as above, driven by the string-keyed map of
            // the definition.
            if (m_Enable_EEPROM_Update)
            {
                if (firmwareDef.RamEepromMap.ContainsKey(memtype))
                {
                    string eepromMem = firmwareDef.RamEepromMap[memtype];
                    firmwareDef.MemoryBlocks.Copy(memtype, eepromMem, true);
                }
            }
        }

        /// <summary>
        /// Reads the entire memory block from the instrument specified by the instrumentHandle using a dynamically created memory model
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="readTransaction">The read transaction describing the blocks to read</param>
        /// <param name="withVerify">Sets if firmware communication verification of byte transmition is checked for read</param>
        public void Read(InstrumentHandle instrumentHandle, IMemoryReadTransaction readTransaction, bool withVerify = true)
        {
            // Name-based transactions use the block-definition model. Otherwise the ID-based model
            // is used, and the transaction must be a MemoryDataReadTransaction for its
            // LiveMemoryBlocks.
            if (readTransaction.MemoryBlocks != null)
            {
                foreach (string memName in readTransaction.BlocksRead)
                {
                    // The block name must match a MemoryTypeID enum member exactly. Enum.Parse
                    // throws for anything else.
                    MemoryTypeID mTypeID = (MemoryTypeID)Enum.Parse(typeof(MemoryTypeID), memName);
                    Read(instrumentHandle, readTransaction.MemoryBlocks, mTypeID, withVerify);
                }
            }
            else
            {
                foreach (MemoryTypeID mTypeID in readTransaction.BlocksReadByID)
                {
                    Read(instrumentHandle, readTransaction.MemoryBlockCollection,
                        ((MemoryDataReadTransaction)readTransaction).LiveMemoryBlocks, mTypeID, withVerify);
                }
            }
        }

        /// <summary>
        /// Reads the entire memory block from the instrument specified by the instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="readTransaction">The read transaction describing the blocks to read</param>
        /// <param name="getDataFunc">Supplies the data for a memory type</param>
        /// <param name="withVerify">Sets if firmware communication verification of byte transmition is checked for read</param>
        public bool PerformGeneratedRead(InstrumentHandle instrumentHandle, IMemoryReadTransaction readTransaction,
            Func<MemoryTypeID, byte[]> getDataFunc, bool withVerify)
        {
            Dictionary<MemoryTypeID, byte[]> bufferMap = new Dictionary<MemoryTypeID, byte[]>();
            FirmwareProtocolBase FirmwareProtocol = (FirmwareProtocolBase)FirmwareProtocols[instrumentHandle];
            // Name-based transactions are not supported here, and nothing is read.
            if (readTransaction.MemoryBlocks != null)
            {
                return (false);
            }
            else
            {
                //read the memory from the data stream
                foreach (MemoryTypeID mTypeID in readTransaction.BlocksReadByID)
                {
                    // Every buffer is gathered, and checked when verify is requested, before any
                    // of them is applied. A bad checksum therefore leaves the live memory
                    // untouched. A duplicate ID in BlocksReadByID makes Add throw.
                    bufferMap.Add(mTypeID, getDataFunc(mTypeID));

                    if (withVerify)
                    {
                        // When verifying, a null buffer counts as a failure. Without verification
                        // a null buffer is passed on to ApplyData.
                        if (bufferMap[mTypeID] != null && FirmwareProtocol.VerifyMemoryChecksum(instrumentHandle,
                            readTransaction.MemoryBlockCollection, mTypeID, bufferMap[mTypeID], 1))
                        {
                            
                        }
                        else
                        {
                            return (false);
                        }
                    }
                }

                //assign the buffers to the live memory structures
                foreach (var kvp in bufferMap)
                {
                    IMemoryBlockData memblock = readTransaction.MemoryBlockCollection.CreateOrFind(kvp.Key);
                    FirmwareProtocols[instrumentHandle].ApplyData(instrumentHandle, memblock,
                        ((MemoryDataReadTransaction)readTransaction).LiveMemoryBlocks, kvp.Value);
                }

                return (true);
            }

            
        }

        /// <summary>
        /// Reads the entire memory block from the instrument specified by the instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="memoryBlocks">The current firmware definition values</param>
        /// <param name="memtype">The memory type to be read</param>
        /// <param name="withVerify">Sets if firmware communication verification of byte transmition is checked for read</param>
        public void Read(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memoryBlocks,
            MemoryTypeID memtype, bool withVerify)
        {
            IMemoryBlockData memBlock = memoryBlocks.CreateOrFind(memtype);
            IPhysicalMemoryBlockCollection liveBlocks = instrumentHandle.GetLiveInstrumentMemoryBlocks(memBlock);

            FirmwareProtocols[instrumentHandle].Read(instrumentHandle, memBlock,
                liveBlocks, withVerify);
        }

        /// <summary>
        /// Reads the entire memory block from the instrument specified by the instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="memoryBlocks">The current firmware definition values</param>
        /// <param name="memtype">The memory type to be read</param>
        /// <param name="withVerify">Sets if firmware communication verification of byte transmition is checked for read</param>
        private void Read(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memoryBlocks,
            IPhysicalMemoryBlockCollection liveMemoryBlocks, MemoryTypeID memtype, bool withVerify)
        {
            IMemoryBlockData memBlock = memoryBlocks.CreateOrFind(memtype);
            FirmwareProtocols[instrumentHandle].Read(instrumentHandle, memBlock,
                liveMemoryBlocks, withVerify);
        }

        /// <summary>
        /// Reads the entire memory block from the instrument specified by the instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument being read from</param>
        /// <param name="memoryBlocks">The current firmware definition values</param>
        /// <param name="memtype">The memory type to be read</param>
        /// <param name="withVerify">Sets if firmware communication verification of byte transmition is checked for read</param>
        public void Read(InstrumentHandle instrumentHandle, MemoryBlockCollection memoryBlocks,
            string memtype, bool withVerify)
        {
            MemoryTypeID mTypeID = (MemoryTypeID)MemoryTypeIDStrings.Instance.StringToEnumMap[memtype];
            FirmwareProtocols[instrumentHandle].Read(instrumentHandle, memoryBlocks,
                mTypeID, withVerify);
        }

        /// <summary>
        /// Writes to the instrument firmware defintion to the instrument specified by
        /// instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to</param>
        /// <param name="firmwareDef">The current firmware values</param>
        public void Write(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef)
        {
            m_log.Debug("Write - InstrumentHandle: " + instrumentHandle.ToString());
            FirmwareProtocols[instrumentHandle].Write(instrumentHandle, firmwareDef,
                firmwareDef.GetCriticalMemoryBlocks(), true, true);
        }

        /// <summary>
        /// Writes the firmware definition to the instrument specified by
        /// instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to</param>
        /// <param name="firmwareDef">The current firmware values</param>
        /// <param name="commit">Writes the changes to non-volatile memory.</param>
        public void Write(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, bool commit)
        {
            m_log.Debug("Write - InstrumentHandle: " + instrumentHandle.ToString());
            FirmwareProtocols[instrumentHandle].Write(instrumentHandle, firmwareDef,
                firmwareDef.GetCriticalMemoryBlocks(), commit, true);
        }

        /// <summary>
        /// Writes the instrument firmware defintion to the instrument specified by
        /// instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to</param>
        /// <param name="firmwareData">The current firmware values</param>
        /// <param name="memtype">The memory type to be written</param>
        /// <param name="verify">Verifies the written data.</param>
        public void Write(InstrumentHandle instrumentHandle, IFirmwareData firmwareData, MemoryTypeID memtype, bool verify)
        {
            m_log.Debug("Write - InstrumentHandle: " + instrumentHandle.ToString());
            m_log.Debug("Write - MemoryTypeID: " + memtype.ToString());
            FirmwareProtocols[instrumentHandle].Write(instrumentHandle, firmwareData,
                memtype, true, verify, false);
        }

        /// <summary>
        /// Writes the instrument firmware defintion to the instrument specified by
        /// instrumentHandle
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to</param>
        /// <param name="firmwareDef">The current firmware values</param>
        /// <param name="memtype">The memory type to be written</param>
        /// <param name="commit">Writes the changes to non-volatile memory.</param>
        public void Write(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryTypeID memtype,
            bool commit, bool verify, bool forceWrite = false)
        {
            m_log.Debug("Write - InstrumentHandle: " + instrumentHandle.ToString());
            m_log.Debug("Write - MemoryTypeID: " + memtype.ToString());
            FirmwareProtocols[instrumentHandle].Write(instrumentHandle, firmwareDef,
                memtype, commit, verify, forceWrite);
        }

        /// <summary>
        /// This overload uses the new firmware object structure to write a block of data to the instrument.
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to.</param>
        /// <param name="writeTransaction">This write transaction to the instrument.</param>
        /// <param name="verify">Forces scrubbing of any handshake data and validation before proceeding.</param>
        /// <param name="forceWrite">Relaxes the rule of writing only when data changes so we write on each call.</param>
        public void Write(InstrumentHandle instrumentHandle, IMemoryWriteTransaction writeTransaction, bool verify,
            bool forceWrite)
        {
            if (writeTransaction.MemoryBlocks != null)
            {
                foreach (string memBlockName in writeTransaction.BlocksToWrite)
                {
                    MemoryTypeID memTypeID = (MemoryTypeID)Zenrovio.Dormerex.Engineering.Firmware.Memory.
                        MemoryTypeIDStrings.Instance.StringToEnumMap[memBlockName];
                    MemoryBlockDefinition mb = writeTransaction.MemoryBlocks.Find(memBlockName);

                    //check if we want to write the block
                    if (mb != null)
                    {
                        //check for Ram/Eeprom sync
                        bool eepromModified = false;
                        // The RAM block is also rewritten when its paired EEPROM block changed, so
                        // a commit copies RAM to EEPROM even when only the EEPROM side was edited.
                        if (writeTransaction.CommitRamToEeprom && 
                            writeTransaction.RamEepromMap.ContainsKey(memBlockName))
                        {
                            string eepromMemName = writeTransaction.RamEepromMap[memBlockName];
                            MemoryBlockDefinition eepromMb = writeTransaction.MemoryBlocks.Find(eepromMemName);
                            if (eepromMb != null)
                            {
                                eepromModified = eepromMb.IsDataModified;
                            }
                        }


                        // The non-short-circuit '|' evaluates all three flags. Any one of them
                        // being true causes the write.
                        if (mb.IsDataModified | eepromModified | forceWrite)
                        {
                            if (FirmwareProtocols.ContainsKey(instrumentHandle))
                            {
                                FirmwareProtocols[instrumentHandle].Write(
                                    instrumentHandle, 
                                    writeTransaction.MemoryBlocks, 
                                    instrumentHandle.GetLiveInstrumentMemoryBlocks(mb), 
                                    memTypeID, writeTransaction.RamEepromSpecification, writeTransaction.CommitRamToEeprom, 
                                    verify, 
                                    forceWrite);
                            }
                            else
                            {
                                throw new InstrumentHandleNotFoundException(instrumentHandle.ToString());
                            }
                        }
                    }
                    else
                    {
                        // A listed block name with no definition in the transaction is an error,
                        // not a silent skip.
                        throw new MemoryTypeIDInvalidException(memBlockName);
                    }

                }
            }
            else
            {
                foreach (MemoryTypeID memTypeID in writeTransaction.BlocksToWriteByID)
                {
                    IMemoryBlockData mb = writeTransaction.MemoryBlockCollection.CreateOrFind(memTypeID);

                    //check if we want to write the block
                    if (mb != null)
                    {
                        //check for Ram/Eeprom sync
                        bool eepromModified = false;
                        if (writeTransaction.CommitRamToEeprom &&
                            writeTransaction.RamEepromSpecification.ContainsKey(memTypeID))
                        {
                            MemoryTypeID eepromMemTypeID = writeTransaction.RamEepromSpecification[memTypeID];
                            IMemoryBlockData eepromMb = writeTransaction.MemoryBlockCollection.CreateOrFind(eepromMemTypeID);
                            if (eepromMb != null)
                            {
                                // In the ID-based model, whether data changed is judged by the
                                // live blocks, not by the block data itself.
                                eepromModified = ((MemoryDataWriteTransaction)writeTransaction).LiveMemoryBlocks.IsDataModified(eepromMb);
                            }
                        }


                        // The write happens when the block changed, its paired EEPROM changed, or
                        // forceWrite is set.
                        if (((MemoryDataWriteTransaction)writeTransaction).LiveMemoryBlocks.IsDataModified(mb) | eepromModified | forceWrite)
                        {
                            if (FirmwareProtocols.ContainsKey(instrumentHandle))
                            {
                                FirmwareProtocols[instrumentHandle].Write(
                                    instrumentHandle, 
                                    writeTransaction.MemoryBlockCollection, 
                                    ((MemoryDataWriteTransaction)writeTransaction).LiveMemoryBlocks,
                                    memTypeID, writeTransaction.RamEepromSpecification, writeTransaction.CommitRamToEeprom,
                                    verify,
                                    forceWrite);
                            }
                            else
                            {
                                throw new InstrumentHandleNotFoundException(instrumentHandle.ToString());
                            }
                        }
                    }
                    else
                    {
                        throw new MemoryTypeIDInvalidException(memTypeID);
                    }

                }

            }
        }

        /// <summary>
        /// Writes DataBlocks to the instrument via the control endpoint of an application
        /// using a CDC method.
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <param name="writeTransaction"></param>
        /// <param name="verify"></param>
        /// <param name="forceWrite"></param>
        public void Write(InstrumentHandle instrumentHandle, IDataReadWriteTransaction writeTransaction, bool verify,
            bool forceWrite)
        {
            if (FirmwareProtocols.ContainsKey(instrumentHandle))
            {
                // Only protocols that implement IWriteDataCommands support data transactions. Any
                // other protocol throws instead of being skipped.
                IWriteDataCommands cdcCommand = (FirmwareProtocols[instrumentHandle] as IWriteDataCommands);

                if (cdcCommand == null)
                {
                    throw new ProgrammerFirmwareNotSupportedException("Programmer does not support data write transaction");
                }
                cdcCommand.WriteData(writeTransaction, instrumentHandle.ProgrammerChannel);
            }
            else
            {
                throw new InstrumentHandleNotFoundException(instrumentHandle.ToString());
            }

        }

        /// <summary>
        /// Writes the entire memory block from the MemoryBlockCollection to the instrument specified by the instrumentHandle
        /// using the new generic memory model.
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to</param>
        /// <param name="memCollection">The generic memory model being used for the download (must be prepared prior to call).</param>
        /// <param name="memtype">The memory type to be written</param>
        /// <param name="ramEepromMap">A memory type map between the EEPROM and RAM that must exist prior to call.</param>
        /// <param name="commit">Writes the changes to non-volatile memory.</param>
        /// <param name="verify">Forces scrubbing of any handshake data and validation before proceeding.</param>
        /// <param name="forceWrite">Relaxes the rule of writing only when data changes so we write on each call.</param>
        public void Write(InstrumentHandle instrumentHandle, MemoryBlockCollection memCollection,
            MemoryTypeID memtype, Dictionary<string, string> ramEepromMap, bool commit, bool verify, bool forceWrite)
        {
            // The type is turned into its name and routed through the string overload, so both
            // paths behave the same way.
            string memname = MemoryBlockDefinition.GetMemoryTypeName(memtype);
            this.Write(instrumentHandle, memCollection, memname, ramEepromMap, commit, verify, forceWrite);
        }

        /// <summary>
        /// Writes the entire memory block from the MemoryBlockCollection to the instrument specified by the instrumentHandle using the new generic memory model.
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to</param>
        /// <param name="memCollection">The generic memory model being used for the download (must be prepared prior to call).</param>
        /// <param name="memtype">The memory type to be written</param>
        /// <param name="ramEepromMap">A memory type map between the EEPROM and RAM that must exist prior to call.</param>
        /// <param name="commit">Writes the changes to non-volatile memory.</param>
        /// <param name="verify">Forces scrubbing of any handshake data and validation before proceeding.</param>
        /// <param name="forceWrite">Relaxes the rule of writing only when data changes so we write on each call.</param>
        public void Write(InstrumentHandle instrumentHandle, MemoryBlockCollection memCollection,
            string memtype, Dictionary<string, string> ramEepromMap, bool commit, bool verify, bool forceWrite)
        {
            m_log.Debug("Write - InstrumentHandle: " + instrumentHandle.ToString());
            m_log.Debug("Write - MemoryTypeID: " + memtype.ToString());
            m_log.Debug("Write - ForceWrite: " + forceWrite.ToString());
            // The name must map to a MemoryTypeID. The string map is converted to an ID map before
            // the protocol write.
            MemoryTypeID mTypeID = (MemoryTypeID)MemoryTypeIDStrings.Instance.StringToEnumMap[memtype];
            FirmwareProtocols[instrumentHandle].Write(instrumentHandle, memCollection, 
                instrumentHandle.GetLiveInstrumentMemoryBlocks((IFirmwareData)null), mTypeID, ramEepromMap.ConvertToMemoryBlockMap(), commit, verify,
                forceWrite);
        }

        /// <summary>
        /// Writes a Flash image to the instrument specified by the InstrumentHandle using the character stream protocol.
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to.</param>
        /// <param name="firmwareDef">The FirmwareDefinition to write.</param>
        /// <param name="flashMemoryBlocks">List of memory blocks that contain the Flash Image.
        /// <para>For details about these MemoryBlockDefinitions and which blocks can be defined, review the comments in
        /// FlashImageBuilder class.</para></param>
        public void WriteFlashImage(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef,
            MemoryBlockDefinition[] flashMemoryBlocks)
        {
            // This overload uses the defaults: the instrument may reboot, the DSP is stopped, the
            // EEPROM is verified, and writes are verified.
            WriteFlashImage(instrumentHandle, firmwareDef, flashMemoryBlocks, true, true);
        }

        /// <summary>
        /// Writes a Flash image to the instrument specified by the InstrumentHandle using the character stream protocol.
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to.</param>
        /// <param name="firmwareDef">The FirmwareDefinition to write.</param>
        /// <param name="flashMemoryBlocks">List of memory blocks that contain the Flash Image.
        /// <para>For details about these MemoryBlockDefinitions and which blocks can be defined, review the comments in
        /// FlashImageBuilder class.</para></param>  
        /// <param name="allowInstrumentReboot">True - allow instrument to reboot after download, False - dont allow instrument to reboot after download.</param>
        /// <param name="allowDSPStop">True - stop the DSP before download, False - leave DSP running during download. 
        /// Setting this to FALSE can significantly decrease the download time but can also lead to flaky downloads<br />
        /// It is generally recommended to leave this set to TRUE.</param>
        public void WriteFlashImage(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef,
            MemoryBlockDefinition[] flashMemoryBlocks, bool allowInstrumentReboot, bool allowDSPStop)
        {
            WriteFlashImage(instrumentHandle, firmwareDef, flashMemoryBlocks, allowInstrumentReboot, allowDSPStop,
                true, true);
        }

        /// <summary>
        /// Writes a Flash image to the instrument specified by the InstrumentHandle using the character stream protocol.
        /// </summary>
        /// <param name="instrumentHandle">The instrument to write to.</param>
        /// <param name="firmwareDef">The FirmwareDefinition to write.</param>
        /// <param name="flashMemoryBlocks">List of memory blocks that contain the Flash Image.
        /// <para>For details about these MemoryBlockDefinitions and which blocks can be defined, review the comments in
        /// FlashImageBuilder class.</para></param>  
        /// <param name="allowInstrumentReboot">True - allow instrument to reboot after download, False - dont allow instrument to reboot after download.</param>
        /// <param name="allowDSPStop">True - stop the DSP before download, False - leave DSP running during download. 
        /// Setting this to FALSE can significantly decrease the download time but can also lead to flaky downloads<br />
        /// It is generally recommended to leave this set to TRUE.</param>
        /// <param name="allowEepromVerify">False - allow download even if EEPROM corruption occurred.</param>
        /// <param name="writeWithVerify">True - with trying to execute second write if write is failed.</param>
        public void WriteFlashImage(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef,
            MemoryBlockDefinition[] flashMemoryBlocks, bool allowInstrumentReboot = true, bool allowDSPStop = true,
            bool allowEepromVerify = true, bool writeWithVerify = true)
        {
            Stopwatch stopwatch;
            bool containsEEPROM = false;

            stopwatch = Stopwatch.StartNew();
            m_log.Debug(stopwatch.ElapsedMilliseconds + " - WriteFlashImage - Begin");
            m_log.Debug(stopwatch.ElapsedMilliseconds.ToString() + " - Write - InstrumentHandle: " + instrumentHandle.ToString());

            // The handle must already have been registered by Detect. The indexer throws for a
            // handle that is not in the dictionary.
            IFirmwareProtocol protocol = FirmwareProtocols[instrumentHandle];

            // The DSP is stopped before any block is written. Leaving it running is faster but
            // makes downloads unreliable.
            if (allowDSPStop)
            {
                m_log.Debug("Stop DSP");
                protocol.StopDSP();
            }

            try
            {
                // Change events are held back while the flash blocks are copied into the
                // definition, so listeners do not react to each block as it is half updated.
                firmwareDef.SuspendMemoryBlockDataChangedEvent();
                foreach (MemoryBlockDefinition mb in flashMemoryBlocks)
                {
                    m_log.Debug("WriteFlashImage - Writing Memory Block -> " + mb.MemoryName);
                    // The definition must already hold a block of the same MemoryType as each
                    // flash block. The copy and the address offset below both depend on that
                    // block.
                    MemoryBlockDefinition fwMb = firmwareDef.MemoryBlocks.Find(mb.MemoryType);
                    fwMb.CopyFrom(mb);

                    //cache whether memory contains EEPROM (esp. EEPROM2)
                    if (!containsEEPROM)
                    {
                        if (mb.MemoryName.Equals("EEPROM", StringComparison.OrdinalIgnoreCase) ||
                            mb.MemoryName.Equals("EEPROM2", StringComparison.OrdinalIgnoreCase))
                        {
                            containsEEPROM = true;
                        }
                    }

                    MemoryRange memRange = new MemoryRange();
                    memRange.MemoryTypeName = mb.MemoryName;
                    // The flash block's address is turned into an offset from the start of the
                    // matching firmware block. For example, a flash block based at 0x1200 inside a
                    // firmware block based at 0x1000 gives a StartAddress of 0x200. The length is
                    // counted in words, not bytes.
                    memRange.StartAddress = mb.BaseInstrumentAddress - fwMb.BaseInstrumentAddress;
                    memRange.Length = (uint)mb.BufferLengthInWords;

                    try
                    { 
                        m_log.Debug("WriteFlashImage - Starting FirmwareProtocol.Write");
                        protocol.Write(instrumentHandle, firmwareDef, memRange,
                        writeWithVerify);
                    }
                    catch (Exception ex)
                    {
                        m_log.Debug("WriteFlashImage - Exception while writing Memory Block -> " + mb.MemoryName, ex);

                        // check if instrument is still connected, just in case the USB cable was what caused the write
                        //   exception
                        try
                        {
                            protocol.GetStatus(instrumentHandle.ProgrammerChannel, InstrumentStatus.OPERATION_STATUS);
                            m_log.Debug("WriteFlashImage - Caught Exception but aid is still communicating!");
                        }
                        catch
                        {
                            // just testing if the aid is still connected so swallow any exception
                        }
                        // The bare throw rethrows the original exception with its stack trace
                        // intact. The remaining blocks are not written.
                        throw;
                    }
                }
            }
            finally
            {
                // This runs in a finally block, so the data-changed events resume even when a
                // block write throws. Without it the definition would stay silent after a failed
                // download.
                firmwareDef.ResumeMemoryBlockDataChangedEvent();
            }

            // The instrument is rebooted only when the image held an EEPROM or EEPROM2 block and
            // the caller allows a reboot. On every other path the DSP is restarted here, but only
            // if it was stopped above. The single '&' evaluates both flags, which makes no
            // difference because both are plain bools.
            if (containsEEPROM & allowInstrumentReboot)
            {
                //Verify EEPROM before rebooting the aid
                if (allowEepromVerify && !protocol.VerifyEEPROMisBootable(firmwareDef))
                {
                    throw new System.ApplicationException("Download caused EEPROM Corruption.\r\n Rebooting the instrument will fail!");
                }

                m_log.Debug("Rebooting the instrument");
                // Rebooting waits until the instrument is no longer busy, so the method returns
                // only after the instrument can take commands again.
                GetFirmwareCommands(instrumentHandle).RebootInstrumentAndWaitForNotBusy();
            }
            else
            {
                if (allowDSPStop)
                {
                    m_log.Debug("Start DSP");
                    protocol.StartDSP();
                }
            }

            m_log.Debug(stopwatch.ElapsedMilliseconds.ToString() + " - WriteFlashImage - End");
        }

        #region IProgrammer pass-through methods

        /// <summary>
        /// returns the serial number of the programmer
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            return m_Programmer.GetSerialNumber();
        }

        /// <summary>
        /// returns the firmware version of the programmer
        /// </summary>
        /// <returns></returns>
        public string GetFirmwareVersion()
        {
            return m_Programmer.GetFirmwareVersion();
        }

        /// <summary>
        /// returns the hardware version of the programmer
        /// </summary>
        /// <returns></returns>
        public string GetHardwareVersion()
        {
            return m_Programmer.GetHardwareVersion();
        }

        /// <summary>
        /// Pass-through to programmer interface for Wireless firmware specific commands.
        /// </summary>
        /// <returns>Programmer Wireless Commands interface.</returns>
        public IWirelessProgrammer GetWirelessCommands()
        {
            return m_Programmer.GetWirelessCommands();
        }
        /// <summary>
        /// Pass-through to programmer interface for extra debugging methods.
        /// </summary>
        /// <returns>Extra debugger commands in the Programmer interface.</returns>
        public IWirelessProgrammerDebug GetWirelessDebugCommands()
        {
            return m_Programmer.GetWirelessDebugCommands();
        }

        /// <summary>
        /// Get the transmit and receive data counts transfered by the active protocol driver
        /// </summary>
        /// <param name="txBytes">Total bytes transmitted via the active protocol driver</param>
        /// <param name="rxBytes">Total bytes received via the active protocol driver</param>
        /// <param name="resetCounts">Resets the transmit and receive data counts to 0</param>
        public void GetCommunicationStatistics(out ulong txBytes, out ulong rxBytes, bool resetCounts)
        {
            // When resetCounts is true, the counters go back to 0 after they are read.
            m_Programmer.GetCommunicationStatistics(out txBytes, out rxBytes, resetCounts);
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Sorted list of instrument handles and their corresponding Firmware Protocol class instances.
    /// </summary>
    public class FirmwareProtocolDictionary : SortedList<InstrumentHandle, IFirmwareProtocol>
    {         
        /// <summary>
        /// Constructor for FirmwareProtocolDictionary. Defines the IComparer used to sort the instrument handles.
        /// </summary>
        public FirmwareProtocolDictionary() : base(new FPDComparer())
        {
        }

        /// <summary>
        /// Simple instrument handle sorter.
        /// </summary>
        private class FPDComparer : IComparer<InstrumentHandle>
        {
            #region IComparer<InstrumentHandle> Members

            /// <summary>
            /// Compares two instrument handle objects.
            /// </summary>
            /// <param name="itemx">The instrument handle to compare to itemy.</param>
            /// <param name="itemy">The instrument handle to be compared to itemx.</param>
            /// <returns>0 if the handles are equal. Otherwise a consistent non-zero order based on programmer channel,
            /// firmware fields and programmer.</returns>
            public int Compare(InstrumentHandle itemx, InstrumentHandle itemy)
            {
                // A null handle sorts before any handle that is not null, and two nulls count as
                // equal.
                if (itemx == null)
                {
                    if (itemy == null)
                        return 0;
                    else
                        return -1;
                }

                if (itemy == null)
                    return 1;


                // A handle equals another only when every listed field matches. Any other pair
                // is ordered by channel, then the firmware fields, then the programmer's type and
                // properties, so a handle built again for the same programmer sorts the same way.
                if ((itemx.Programmer == itemy.Programmer) &&
                    (itemx.ProgrammerChannel == itemy.ProgrammerChannel) &&
                    (itemx.FirmwareConfig.FirmwareID == itemy.FirmwareConfig.FirmwareID) &&
                    (itemx.FirmwareConfig.FittingBreakingVersion== itemy.FirmwareConfig.FittingBreakingVersion) &&
                    (itemx.FirmwareConfig.FittingCompatibleVersion == itemy.FirmwareConfig.FittingCompatibleVersion) &&
                    (itemx.FirmwareConfig.PlatformID == itemy.FirmwareConfig.PlatformID) &&
                    (itemx.FirmwareConfig.PlatformVersion == itemy.FirmwareConfig.PlatformVersion))
                    return 0;

                int result = CompareField(itemx.ProgrammerChannel, itemy.ProgrammerChannel);
                if (result == 0)
                    result = CompareField(itemx.FirmwareConfig.FirmwareID, itemy.FirmwareConfig.FirmwareID);
                if (result == 0)
                    result = CompareField(itemx.FirmwareConfig.FittingBreakingVersion, itemy.FirmwareConfig.FittingBreakingVersion);
                if (result == 0)
                    result = CompareField(itemx.FirmwareConfig.FittingCompatibleVersion, itemy.FirmwareConfig.FittingCompatibleVersion);
                if (result == 0)
                    result = CompareField(itemx.FirmwareConfig.PlatformID, itemy.FirmwareConfig.PlatformID);
                if (result == 0)
                    result = CompareField(itemx.FirmwareConfig.PlatformVersion, itemy.FirmwareConfig.PlatformVersion);
                if (result == 0)
                    result = string.CompareOrdinal(itemx.Programmer?.ToString(), itemy.Programmer?.ToString());

                return result != 0 ? result : -1;
            }

            private static int CompareField<T>(T x, T y)
            {
                return Comparer<T>.Default.Compare(x, y);
            }

            #endregion

        }
    }
}
