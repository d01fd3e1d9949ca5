using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.IO;
using Zenrovio.Dormerex.HardwareProgrammer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Abstract base protocol class for all protocol implementations.
    /// </summary>
    public abstract class FirmwareProtocolBase : IFirmwareProtocol, IRemoteableFirmwareProtocol
    {
        #region Variables

        protected IProgrammer m_Programmer;
        protected IProtocolDriver m_ProtocolDriver;
        protected int m_ProtocolIdentifier;

        #endregion Variables

        #region Properties

        /// <summary>
        /// The driver is fetched from the programmer on first use and then cached, so a driver
        /// swapped on the programmer later is not picked up by this instance.
        /// </summary>
        protected IProtocolDriver ProtocolDriver
        {
            get
            {
                // Keep a pointer to the last known good ProtocolDriver.
                if (m_ProtocolDriver != null)
                {
                    return m_ProtocolDriver;
                }

                // Throws ProgrammerHandleException through the Programmer property when
                // SetProgrammer was never called or was given null.
                m_ProtocolDriver = Programmer.GetActiveProtocolDriver();

                // A null result is not cached, so the next access asks the programmer again
                // instead of keeping a null driver.
                if (m_ProtocolDriver == null)
                {
                    throw new ProtocolDriverHandleException("FirmwareProtocolBase: ProtocolDriver is null!");
                }

                return m_ProtocolDriver;
            }
        }

        protected InstrumentHandle InstrumentHandle { get; set; }

        /// <summary>
        /// There is no lazy lookup here: the programmer must have been supplied through
        /// SetProgrammer, otherwise every access throws.
        /// </summary>
        protected IProgrammer Programmer
        {
            get
            {
                // Keep a pointer to the last known good Programmer.
                if (m_Programmer != null)
                {
                    return m_Programmer;
                }
                else
                {
                    throw new ProgrammerHandleException("FirmwareProtocolBase: Programmer is null!");
                }
            }
        }

        /// <summary>
        /// This is Maximum packet size. 12-bit data + Header word + Header Checksum word
        /// </summary>
        protected virtual uint MaxBufferLengthInBytes
        {
            // The base reports zero for every size; derived protocols override these with their
            // own packet layout, and callers dividing by them must not rely on the base values.
            get { return 0; }
        }
        /// <summary>
        /// This is Maximum packet size. 12-bit data + Header word + Header Checksum word
        /// </summary>
        protected virtual uint MaxBufferLengthInWords
        {
            get { return 0; }
        }

        /// <summary>
        /// This is Header packet size.
        /// </summary>
        protected virtual uint MaxHeaderLengthInBytes
        {
            get { return 0; }
        }
        /// <summary>
        /// This is Header packet size.
        /// </summary>
        protected virtual uint MaxHeaderLengthInWords
        {
            get { return 0; }
        }

        /// <summary>
        /// This is length of data packet not including header. 12-bit data + Data Checksum word
        /// </summary>
        protected virtual uint MaxMessageLengthInBytes
        {
            get { return 0; }
        }
        /// <summary>
        /// This is length of data packet not including header. 12-bit data + Data Checksum word
        /// </summary>
        protected virtual uint MaxMessageLengthInWords
        {
            get { return 0; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the valid firmware commands.
        /// </summary>
        /// <returns></returns>
        protected virtual FirmwareCommand[] GetValidCommands()
        {
            // This class is abstract (base for all firmware implementations);
            // this call should never occur. Return a 0 length list.
            return new FirmwareCommand[] { };
        }

        /// <summary>
        /// Gets the valid firmware status flags.
        /// </summary>
        /// <returns></returns>
        protected virtual FirmwareStatusFlag[] GetValidStatusFlags()
        {
            // This class is abstract (base for all firmware implementations);
            // this call should never occur. Return a 0 length list.
            return new FirmwareStatusFlag[] { };
        }

        /// <summary>
        /// Evaluates the write strategy.
        /// </summary>
        /// <param name="memDef">The memory def.</param>
        /// <param name="liveMemoryBanks">The live memory banks.</param>
        /// <returns></returns>
        /// <exception cref="Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryBlockDefinitionNullException">memDef reference is null in EvaluateWriteStrategy.</exception>
        protected virtual WriteStrategy EvaluateWriteStrategy(IMemoryBlockData memDef, IPhysicalMemoryBlockCollection liveMemoryBanks)
        {
            // SmallestRange is the answer whenever the checks below do not pick another strategy,
            // including when no range is modified.
            WriteStrategy writeStrategy = WriteStrategy.SmallestRange;

            if (memDef != null)
            {
                // The live banks report which ranges differ from memDef; the strategy is then
                // chosen from their count, total length and spread.
                List<MemoryRange> list = liveMemoryBanks.FindModifiedRanges(memDef);

                int bufferLengthInWords = memDef.MemoryBlockSpecification.BufferLengthInWords;
                int modifiedRangeDataCount = 0;
                // Start value for the minimum search; a range starting above this would leave the
                // minimum unchanged.
                int modifiedMinAddress = 65000;
                int modifiedMaxAddress = 0;

                foreach (MemoryRange range in list)
                {
                    // Lengths are summed as words, so this total is compared against the block's
                    // buffer length in words.
                    modifiedRangeDataCount += (int)range.Length;

                    if ((int)range.StartAddress < modifiedMinAddress)
                    {
                        modifiedMinAddress = (int)range.StartAddress;
                    }

                    // Last address covered by the range, inclusive. A range starting at 10 with
                    // length 4 ends at 13.
                    int maxRangeAddress = (int)(range.StartAddress + range.Length) - 1;

                    if (maxRangeAddress > modifiedMaxAddress)
                    {
                        modifiedMaxAddress = maxRangeAddress;
                    }
                }

                // If 50% of memory block is unmodified, and there are more than one modified ranges
                // see if specific locations or all modified ranges method is better (prior to Oslo they had to be within a single buffer)
                if ((modifiedRangeDataCount < bufferLengthInWords / 2) && (list.Count > 1))
                {
                    // If you have 5, 12-bit values that need to be written - it is more efficient to write the modified range, instead of the 5, 12-bit values.
                    if (list.Count * 5 + modifiedRangeDataCount > modifiedRangeDataCount * 2)
                    {
                        writeStrategy = WriteStrategy.SpecificLocations;
                    }
                    else
                    {
                        writeStrategy = WriteStrategy.AllModifiedRanges;
                    }
                }
            }
            else
            {
                // A null memDef throws rather than silently falling back to a default strategy.
                throw new MemoryBlockDefinitionNullException("memDef reference is null in EvaluateWriteStrategy.");
            }

            return writeStrategy;
        }

        /// <summary>
        /// Gets the memory block data for logging.
        /// </summary>
        /// <param name="targetBlock">The target block.</param>
        /// <returns></returns>
        protected static string GetMemoryBlockDataForLogging(IMemoryBlockData targetBlock)
        {
            // The whole block is copied out, so the log string holds every byte of the block, not
            // just modified ones.
            byte[] buffer = new byte[targetBlock.Length];

            targetBlock.GetDataRange(0, ref buffer, 0, buffer.Length);

            return GetByteArrayDataForLogging(buffer);
        }

        /// <summary>
        /// Gets the byte array data for logging.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        protected static string GetByteArrayDataForLogging(byte[] data)
        {
            // Each byte becomes two uppercase hex digits joined by commas, for example {0x0A,
            // 0xFF} gives "0A,FF". An empty array gives an empty string.
            return string.Join(",", data.Select(b => string.Format(CultureInfo.InvariantCulture, "{0:X2}", b)).ToArray());
        }

        /// <summary>
        /// Downloads and executes verify code.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="instrumentHandle">The instrument handle.</param>
        /// <param name="fwDef">The fw def.</param>
        /// <returns></returns>
        protected virtual int DownloadAndExecuteVerifyModule(ILog log, InstrumentHandle instrumentHandle, IFirmwareData fwDef)
        {
            // Downloads the verify object file into the instrument, runs it and returns the single
            // result word it leaves in XRAM.
            int i;

            if (log.IsDebugEnabled)
            {
                log.Debug("DownloadVerifyModule - ENTER");
            }

            // Protocols whose firmware configuration names no verify firmware cannot run this; the
            // check comes before any file is opened or the DSP is stopped.
            if (fwDef.FirmwareSpecification.FirmwareConfigFileEntry.VerifyFirmware == null)
            {
                throw new ArgumentNullException("Verify EEPROM not supported");
            }

            // Open object file for verify code.

            RCoreObjectFile ofileVerify = new RCoreObjectFile(FirmwareConfigLoader.GetFWDefFile(fwDef.FirmwareSpecification.FirmwareConfigFileEntry.VerifyFirmware));
            log.Debug("DownloadVerifyModule - FileName = " + ofileVerify.FilePath);

            // Load file into memory.
            ofileVerify.Load();

            // Stop the DSP.
            if (log.IsInfoEnabled)
            {
                log.Info("DownloadVerifyModule - Stop the DSP");
            }
            // The DSP is stopped before its code memory is overwritten, and this method never
            // restarts it.
            StopDSP();

            // Write code blocks into the dsp.
            if (log.IsDebugEnabled)
            {
                log.Debug("DownloadVerifyModule - Download the code");
            }
            for (i = 0; i < ofileVerify.RangeCollection.Count; i++)
            {
                var range = ofileVerify.RangeCollection[i];
                // Each range is staged into the matching memory block of fwDef first, then that
                // range is written from the block to the instrument.
                var targetBlock = fwDef.MemoryBlockCollection.CreateOrFind(range.MemoryTypeID);
                uint curAddress = range.StartAddress;

                if (log.IsInfoEnabled)
                {
                    log.Info("DownloadVerifyModule - Download Address -> " + range.StartAddress + " Length -> " + range.LengthInWords);
                }

                // Words are placed at consecutive addresses starting at the range start, one data
                // word per address.
                for (int j = 0; j < range.LengthInWords; j++)
                {
                    targetBlock.Data(curAddress, range.Data[j]);
                    curAddress++;
                }

                // Each range is written and verified on its own before the next is staged.
                Write(instrumentHandle, fwDef, range.Range, true);
            }

            if (log.IsInfoEnabled)
            {
                log.Info("DownloadVerifyModule - Succeeded.");
            }

            // The verify routine is started at the object file's entry point, and the result is
            // only read back once the instrument stops being busy.
            ExecuteSubProgram(ofileVerify.SubProgramEntryPoint);
            WaitForNotBusy();
            MemoryRange memRange = new MemoryRange();
            // The mask leaves 0x15 unchanged, so the result is read from XRAM address 0x15, one
            // word long.
            memRange.StartAddress = 0xFFFF & 0x15;
            memRange.Length = 0x1;
            memRange.MemoryTypeName = "XRAM";
            Read(instrumentHandle, fwDef, memRange, false);
            // The read above refreshed the XRAM block in fwDef; the result is taken from that
            // local copy.
            IMemoryBlockData data = fwDef.MemoryBlockCollection.CreateOrFind(MemoryTypeID.MTI_DATASPACE_XRAM);


            return (int)data.Data(memRange.StartAddress);
        }
        #endregion Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareProtocolBase"/> class.
        /// </summary>
        public FirmwareProtocolBase()
        {
        }

        #region IFirmwareProtocol Members

        /// <summary>
        /// Gets or sets the protocol identifier.
        /// </summary>
        /// <value>The protocol identifier.</value>
        public virtual int ProtocolIdentifier
        {
            get { return m_ProtocolIdentifier; }
            set { m_ProtocolIdentifier = value; }
        }

        /// <summary>
        /// Sets the programmer.
        /// </summary>
        /// <param name="programmer">The programmer.</param>
        public virtual void SetProgrammer(IProgrammer programmer)
        {
            m_Programmer = programmer;
        }

        /// <summary>
        /// Initializes the protocol so that it can communicate with the device via the specified programmer.
        /// </summary>
        /// <param name="programmerChannel">The channel number identified when binding the programmer.</param>
        /// <returns></returns>
        public abstract InstrumentHandle Identify(ulong programmerChannel);

        /// <summary>
        /// Gets the firmware commands.
        /// </summary>
        /// <returns></returns>
        public abstract IFirmwareCommands GetFirmwareCommands(InstrumentHandle instrumentHandle);

        /// <summary>
        /// Gets the measurements firmware.
        /// </summary>
        /// <returns></returns>
        public abstract IFirmwareMeasurements GetMeasurementsFirmware(InstrumentHandle instrumentHandle);

        /// <summary> 
        /// Gets the valid, programmable memory block identifier for this firmware type.
        /// </summary>
        /// <returns></returns>
        public virtual MemoryTypeID GetIdentificationMemoryBlockId()
        {
            return MemoryTypeID.MTI_DATASPACE_YRAM;
        }

        /// <summary>
        /// Determines whether the specified instrument command is valid.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <returns></returns>
        public virtual bool IsValidCommand(InstrumentCommand commandType)
        {
            return false;
        }

        /// <summary>
        /// Occurs when read progress is reported.
        /// </summary>
        public event EventHandler<ReadProgressEventArgs> ReadProgress;

        /// <summary>
        /// Fires the read progress event.
        /// </summary>
        /// <param name="args">The <see cref="ReadProgressEventArgs"/> instance containing the event data.</param>
        protected void FireReadProgressEvent(ReadProgressEventArgs args)
        {
            // The delegate is tested then invoked; with no subscribers nothing is raised.
            if (ReadProgress != null)
            {
                ReadProgress(this, args);
            }
        }

        /// <summary>
        /// Verifies the checksum of a memory range.
        /// </summary>
        /// <returns></returns>
        public virtual bool VerifyMemoryRangeChecksum(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, MemoryRange range, bool throwOnChecksumFailure = true)
        {
            return false;
        }

        /// <summary>
        /// Verifies the memory checksum.
        /// </summary>
        /// <returns></returns>
        public virtual bool VerifyMemoryChecksum(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, MemoryTypeID memoryTypeID, byte[] bufferBytes, int countWordsToIgnoreAtEnd = 0)
        {
            return false;
        }

        /// <summary>
        /// Verifies the EEPROM is bootable.
        /// </summary>
        /// <returns></returns>
        public virtual bool VerifyEEPROMisBootable(IFirmwareData fwDef, uint bootloaderAddr)
        {
            return false;
        }

        /// <summary>
        /// Verifies the EEPROM is bootable.
        /// </summary>
        /// <returns></returns>
        public virtual bool VerifyEEPROMisBootable(IFirmwareData fwDef, uint command, out uint verifyStatus)
        {
            verifyStatus = 0;
            return false;
        }

        /// <summary>
        /// Verifies the EEPROM is bootable.
        /// </summary>
        /// <returns></returns>
        public virtual bool VerifyEEPROMisBootable(IFirmwareData fwDef, uint bootloaderAddr, uint pagedCodeAddr, out uint verifyStatus)
        {
            verifyStatus = 0;
            return false;
        }

        /// <summary>
        /// Verifies the memory block checksum.
        /// </summary>
        /// <returns></returns>
        public virtual bool VerifyMemoryBlockChecksum(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, MemoryTypeID memtype, bool throwOnChecksumFailure = true)
        {
            return false;
        }

        /// <summary>
        /// Writes the specified memory ranges.
        /// </summary>
        public virtual void Write(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, MemoryRange[] memoryRanges, bool verify, bool forceWrite)
        {
        }

        /// <summary>
        /// Gets a value that determines if the protocol optimizes to write less code.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if optimized; otherwise, <c>false</c>.
        /// </value>
        public bool Optimize { get; set; }

        /// <summary>
        /// Gets a value indicating whether the command is supported.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>
        /// 	<c>true</c> if the command is supported; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsCommandSupported(FirmwareCommand command)
        {
            var supported = false;

            // Linear search over the protocol's list; with the base's empty list every command
            // reports unsupported.
            foreach (FirmwareCommand validCommand in GetValidCommands())
            {
                if (validCommand == command)
                {
                    supported = true;
                    break;
                }
            }

            return supported;
        }

        /// <summary>
        /// Gets a value indicating whether the status is supported.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>
        /// 	<c>true</c> if the status is supported; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsStatusSupported(FirmwareStatusFlag status)
        {
            var supported = false;

            // Same search as for commands; the base list is empty, so every status reports
            // unsupported.
            foreach (FirmwareStatusFlag validStatus in GetValidStatusFlags())
            {
                if (validStatus == status)
                {
                    supported = true;
                    break;
                }
            }

            return supported;
        }

        /// <summary>
        /// Checks the status of the instrument. Used to determine readiness for communication.
        /// </summary>
        /// <param name="programmerChannel">The programmer channel.</param>
        /// <param name="statusType">Type of the status.</param>
        /// <returns>
        /// 	<c>true</c> if the instrument is busy (not ready); otherwise, <c>false</c>.
        /// </returns>
        public abstract bool GetStatus(ulong programmerChannel, InstrumentStatus statusType);

        /// <summary>
        /// Gets the last known status of the instrument.
        /// </summary>
        /// <param name="statusType">Type of the status.</param>
        /// <returns></returns>
        public abstract bool GetLastStatus(InstrumentStatus statusType);

        /// <summary>
        /// Waits until the instrument is no longer busy.
        /// </summary>
        /// <returns></returns>
        protected abstract bool WaitForNotBusy();

        /// <summary>
        /// Reads the firmware definition memory.
        /// </summary>
        public abstract void Read(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, bool WithVerify);

        /// <summary>
        /// Reads the specified memory type of the firmware definition.
        /// </summary>
        public abstract void Read(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, string memtype, bool WithVerify);

        /// <summary>
        /// Reads the specified memory type into the memory blocks.
        /// </summary>
        public abstract void Read(InstrumentHandle instrumentHandle, MemoryBlockCollection memoryBlocks, string memtype, bool WithVerify);

        /// <summary>
        /// Applies the data to the memory block.
        /// </summary>
        public abstract void ApplyData(InstrumentHandle instrumentHandle, IMemoryBlockData memoryBlockData, PhysicalMemoryBlockCollectionNew liveMemoryBlocks, byte[] data);

        /// <summary>
        /// Writes the firmware definition memory.
        /// </summary>
        public abstract void Write(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, bool commit, bool verify);

        /// <summary>
        /// Writes the specified memory type of the firmware definition.
        /// </summary>
        public abstract void Write(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, string memtype, bool commit, bool verify);

        /// <summary>
        /// Writes the specified memory type from the memory collection.
        /// </summary>
        public abstract void Write(InstrumentHandle instrumentHandle, MemoryBlockCollection memCollection, MemoryTypeID memtype, Dictionary<string, string> ramEepromMap, bool commit, bool verify, bool forceWrite);

        /// <summary>
        /// Writes the specified memory type from the memory collection.
        /// </summary>
        public abstract void Write(InstrumentHandle instrumentHandle, MemoryBlockCollection memCollection, string memtype, Dictionary<string, string> ramEepromMap, bool commit, bool verify, bool forceWrite);

        /// <summary>
        /// Starts the DSP.
        /// </summary>
        public abstract void StartDSP();

        /// <summary>
        /// Stops the DSP.
        /// </summary>
        public abstract void StopDSP();

        /// <summary>
        /// Verifies the EEPROM is bootable.
        /// </summary>
        public abstract bool VerifyEEPROMisBootable(IFirmwareData fwDef);

        /// <summary>
        /// Executes the sub program.
        /// </summary>
        public abstract void ExecuteSubProgram(uint subProgramEntryPoint);

        /// <summary>
        /// Executes the sub program without waiting for a response.
        /// </summary>
        public abstract void ExecuteSubProgramWithoutResponse(uint subProgramEntryPoint);

        /// <summary>
        /// Gets the FBC initialization firmware.
        /// </summary>
        public abstract IFBCInitializationOrchestrator GetFBCInitializationFirmware();

        /// <summary>
        /// Gets the REM orchestrator.
        /// </summary>
        public abstract IREMOrchestrator GetREMOrchestrator();

        /// <summary>
        /// Reads the specified memory type.
        /// </summary>
        public abstract void Read(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryTypeID memtype, bool WithVerify);

        /// <summary>
        /// Reads the specified memory range.
        /// </summary>
        public abstract void Read(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryRange memRange, bool WithVerify);

        /// <summary>
        /// Reads the specified read transaction.
        /// </summary>
        public abstract void Read(InstrumentHandle instrumentHandle, IMemoryReadTransaction readTransaction, bool WithVerify);

        /// <summary>
        /// Reads the specified memory block.
        /// </summary>
        public abstract void Read(InstrumentHandle instrumentHandle, IMemoryBlockData memBlockData, IPhysicalMemoryBlockCollection liveInstrumentMemoryBanks, bool WithVerify);

        /// <summary>
        /// Reads the specified memory type into the memory blocks.
        /// </summary>
        public abstract void Read(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memoryBlocks, MemoryTypeID memtype, bool WithVerify);

        /// <summary>
        /// Writes the specified memory type.
        /// </summary>
        public abstract void Write(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryTypeID memtype, bool commit, bool verify, bool forceWrite = false);

        /// <summary>
        /// Writes the specified memory range.
        /// </summary>
        public abstract void Write(InstrumentHandle instrumentHandle, IFirmwareData firmwareDef, MemoryRange memRange, bool verify);

        /// <summary>
        /// Writes the specified memory type from the memory collection.
        /// </summary>
        public abstract void Write(InstrumentHandle instrumentHandle, IMemoryBlockDataCollection memCollection, IPhysicalMemoryBlockCollection liveMemoryBanks, MemoryTypeID memtype, IMemoryBlockMap ramEepromMap, bool commit, bool verify, bool forceWrite);

        /// <summary>
        /// Refreshes the active configuration.
        /// </summary>
        public virtual void RefreshActive()
        {
            // NOT USED
        }

        /// <summary>
        /// Activates the specified preset.
        /// </summary>
        /// <param name="memory">The memory.</param>
        public virtual void ActivatePreset(int memory)
        {
            // NOT USED
        }

        #region Remote Support Members

        // Used to provide early abort of the FBC Initialization to minimize COM port communications
        //   with the instrument after the instrument is removed during FBC Initialization
        public virtual void AbortFBCInitialization()
        {
            // NOT USED
        }

        /// <summary>
        /// Determines whether [is sine generator enabled].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is sine generator enabled] [the specified channel]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsSineGeneratorEnabled()
        {
            return false;
        }

        /// <summary>
        /// Enables the sine generator.
        /// </summary>
        /// <param name="turnOn">if set to <c>true</c> [turn on].</param>
        public virtual void EnableSineGenerator(bool turnOn)
        {
            // NOT USED
        }

        /// <summary>
        /// Triggers the pulsed sine generator.
        /// </summary>
        public virtual void TriggerPulsedSineGenerator()
        {
            // NOT USED
        }

        /// <summary>
        /// Triggers the burst tone sequence. Synchronous call that waits for completion of the tone or timeout before returning to caller.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="sequenceArgument">The sequence argument.</param>
        public virtual void TriggerBurstToneSequence(ToneSequenceType type, int? sequenceArgument = null)
        {
            // NOT USED
        }

        /// <summary>
        /// Enables the noise generator.
        /// </summary>
        /// <param name="turnOn">if set to <c>true</c> [turn on].</param>
        public virtual void EnableNoiseGenerator(bool turnOn)
        {
            // NOT USED
        }

        /// <summary>
        /// Sets the volume control gain.
        /// </summary>
        /// <param name="gainLevel">The gain level.</param>
        public virtual void SetVolumeControlGain(double gainLevel)
        {
            // NOT USED
        }

        /// <summary>
        /// Enables the adaptive features.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public virtual void EnableAdaptiveFeatures(bool enable)
        {
            // NOT USED
        }

        /// <summary>
        /// Mutes the output.
        /// </summary>
        /// <param name="muteOn">if set to <c>true</c> [mute on].</param>
        public virtual void MuteOutput(bool muteOn)
        {
            // NOT USED
        }

        /// <summary>
        /// Reads the status flag.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public virtual bool ReadStatusFlag(FirmwareStatusFlag status)
        {
            return false;
        }

        /// <summary>
        /// Reads the last status flag.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public virtual bool ReadLastStatusFlag(FirmwareStatusFlag status)
        {
            return false;
        }

        /// <summary>
        /// Reboots the instrument.
        /// </summary>
        public virtual void RebootInstrument()
        {
            // NOT USED
        }

        /// <summary>
        /// Rebots the instrument and wait for not busy.
        /// </summary>
        public virtual void RebootInstrumentAndWaitForNotBusy()
        {
            // NOT USED
        }

        /// <summary>
        /// Restores the fitting settings.
        /// </summary>
        public virtual void RestoreFittingSettings()
        {
            // NOT USED
        }

        /// <summary>
        /// Saves the fitting settings.
        /// </summary>
        public virtual void SaveFittingSettings()
        {
            // NOT USED
        }

        /// <summary>
        /// Calls the sub program.
        /// </summary>
        public virtual void CallSubProgram(uint programAddress)
        {
            // NOT USED
        }

        /// <summary>
        /// Enables the data log.
        /// </summary>
        /// <param name="bTurnOn">if set to <c>true</c> [b turn on].</param>
        public virtual void EnableDataLog(bool bTurnOn)
        {
            // NOT USED
        }

        /// <summary>
        /// Resets the data log.
        /// </summary>
        public virtual void ResetDataLog()
        {
            // NOT USED
        }

        /// <summary>
        /// Reset FBC goes to FBC=HIGH, TRANSENB=LOW to put feedback integrator back to 0.
        /// </summary>
        public virtual void ResetFBCInitialization()
        {
            // NOT USED
        }

        /// <summary>
        /// Burns the RAM block.
        /// </summary>
        /// <param name="memoryType">Type of the memory.</param>
        public virtual void BurnRAMBlock(MemoryTypeID memoryType)
        {
            // NOT USED
        }

        /// <summary>
        /// Reads the EEPROM block.
        /// </summary>
        /// <param name="memoryType">Type of the memory.</param>
        public virtual void ReadEEPROMBlock(MemoryTypeID memoryType)
        {
            // NOT USED
        }

        /// <summary>
        /// Initializes the FeedbackCanceler.
        /// </summary>
        public virtual void InitializeFeedbackCanceller()
        {
            // NOT USED
        }

        /// <summary>
        /// Enables and disables the user interface.
        /// </summary>
        /// <param name="bEnable">if set to <c>true</c> [b enable].</param>
        public virtual void EnableUserInterface(bool bEnable)
        {
            // NOT USED
        }

        /// <summary>
        /// Waits for not busy.
        /// </summary>
        /// <param name="waitTime">The wait time.</param>
        /// <param name="pollingInterval">The polling interval.</param>
        public virtual void WaitForNotBusy(TimeSpan waitTime, TimeSpan pollingInterval)
        {
            // NOT USED
        }

        /// <summary>
        /// Gets the command execution duration (Time to wait after sending the command).
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public virtual TimeSpan CommandExecutionDuration(FirmwareCommand command)
        {
            // A zero duration means no wait after sending a command unless a derived protocol
            // overrides it.
            return new TimeSpan();
        }

        /// <summary>
        /// Toneses the generator command factory.
        /// </summary>
        /// <returns></returns>
        public virtual IToneGeneratorCommandData ToneGeneratorCommandFactory()
        {
            return null;
        }

        /// <summary>
        /// Starts the tone sequence.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        public virtual void StartToneSequence(IToneGeneratorCommandData commandData)
        {
        }

        /// <summary>
        /// Stops the tone sequence.
        /// </summary>
        public virtual void StopToneSequence()
        {
        }

        /// <summary>
        /// Initializes the self diagnostics.
        /// </summary>
        public virtual void InitializeSelfDiagnostics()
        {
            // NOT USED
        }

        /// <summary>
        /// Tests the self diagnostics.
        /// </summary>
        public virtual void TestSelfDiagnostics()
        {
            // NOT USED
        }

        /// <summary>
        /// Plays the event indicator demo.
        /// </summary>
        /// <param name="type">The type.</param>
        public virtual void PlayEventIndicatorDemo(ToneSequenceType type)
        {
            // NOT USED
        }

        #endregion Remote Support Members

        #region Data Logging Support Members

        /// <summary>
        /// Determines whether the measurement is supported.
        /// </summary>
        /// <param name="measurement">The measurement.</param>
        /// <returns>
        ///   <c>true</c> if the measurement is supported; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsMeasurementSupported(FirmwareMeasurement measurement)
        {
            // The base claims every measurement is supported even though its measurement getters
            // all return null.
            return true;
        }

        public virtual IMeasurementData GetBroadbandInputPower()
        {
            return null;
        }

        public virtual IMeasurementData GetChannelLevels()
        {
            return null;
        }

        public virtual IMeasurementData GetChannelNoiseManagementGains()
        {
            return null;
        }

        /// <summary>
        /// Gets the dynamic directional mode.
        /// </summary>
        /// <returns></returns>
        public virtual IMeasurementData GetDynamicDirectionalMode()
        {
            return null;
        }

        /// <summary>
        /// Gets the expansion active flags.
        /// </summary>
        /// <returns></returns>
        public virtual IMeasurementData GetExpansionActiveFlags()
        {
            return null;
        }

        /// <summary>
        /// Gets the environment detect flags.
        /// </summary>
        /// <returns></returns>
        public virtual IMeasurementData GetEnvironmentDetectFlags()
        {
            return null;
        }

        /// <summary>
        /// Gets the input spectrum.
        /// </summary>
        /// <returns></returns>
        public virtual IMeasurementData GetInputSpectrum()
        {
            return null;
        }

        public virtual IMeasurementData GetGainVector()
        {
            return null;
        }

        public virtual IMeasurementData GetVCGain()
        {
            return null;
        }

        /// <summary>
        /// Gets the output levels.
        /// </summary>
        /// <returns></returns>
        public virtual IMeasurementData GetOutputLevels()
        {
            return null;
        }

        /// <summary>
        /// Toggles the real time data.
        /// </summary>
        /// <param name="turnOn">if set to <c>true</c> [turn on].</param>
        public virtual void ToggleRealTimeData(bool turnOn)
        {
            // NOT USED
        }

        /// <summary>
        /// Gets the digital real time data.
        /// </summary>
        /// <returns></returns>
        public virtual double[] GetDigitalRealTimeData()
        {
            return new double[] { };
        }

        public virtual IMeasurementData GetWirelessStats()
        {
            return null;
        }

        #endregion Data Logging Support Members

        /// <summary>
        /// Starts the resistiveID.
        /// </summary>
        public virtual void StartResistiveID()
        {
            // NOT USED
        }

        /// <summary>
        /// Gets the resistiveIDCounts.
        /// </summary>
        /// <returns>Returns structure with results of Resistive ID.</returns>
        public virtual int[] GetResistiveIDCounts()
        {
            // NOT USED
            return null;
        }

        /// <summary>
        /// Powers off the instrument.
        /// </summary>
        public virtual void PowerOff()
        {
            // Unlike the other unsupported members, which do nothing, this one throws so callers
            // notice the call had no effect.
            throw new NotSupportedException("This is supported with Oslo firmware and newer protocols only");
        }
        #endregion

        #region Shared

        /// <summary>
        /// Gets the length of the range in bytes based on # of words and the number of bits per word.
        /// </summary>
        /// <param name="lengthInWords">The length in words.</param>
        /// <param name="bitsPerWord">The bits per word.</param>
        /// <returns></returns>
        protected static int GetRangeLengthInBytes(uint lengthInWords, int bitsPerWord)
        {
            // Total bits are rounded up to whole bytes: 10 words of 12 bits give 15.
            return (int)((lengthInWords * bitsPerWord + 7) / 8);
        }

        #endregion  // Shared
    }
}
