using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Dormerex.Engineering.FirmwareCommunications;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Logging;

namespace Zenrovio.Dormerex.Engineering.InstrumentCommunications
{
    /// <summary>
    /// Specialized Firmware Programmer class for Instruments
    /// </summary>
    public class InstrumentProgrammer : FirmwareProgrammer
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentProgrammer"/> class that can connect to the specified type of programmer.
        /// </summary>
        /// <param name="programmer">The programmer.</param>
        public InstrumentProgrammer(IProgrammer programmer)
            : base(programmer)
        {
        }
        #endregion

        #region Public Methods

        #region Instantiation Methods
        /// <summary>
        /// Instantiates an Instrument Measurement class
        /// </summary>
        /// <param name="instrumentHandle">Instrument handle, used to confirm that the proper type of resources
        /// are being used for communication.</param>
        /// <param name="engInstrument">EngineeringInstrument object already in use.</param>
        /// <returns></returns>
        public InstrumentMeasurements GetInstrumentMeasurements(InstrumentHandle instrumentHandle, EngineeringInstrument engInstrument)
        {
            IFirmwareMeasurements iFirmwareMeasurements;
            InstrumentMeasurements inst;

            // Any handle or platform check happens inside GetFirmwareMeasurements; this wrapper
            // adds none of its own.
            iFirmwareMeasurements = GetFirmwareMeasurements(instrumentHandle);
            inst = new InstrumentMeasurements(iFirmwareMeasurements, engInstrument);
            return inst;
        }

        /// <summary>
        /// Instantiates an Instrument Command class
        /// </summary>
        /// <param name="instrumentHandle">Instrument handle, used to confirm that the proper type of resources
        /// are being used for communication.</param>
        /// <param name="engInstrument">EngineeringInstrument object already in use.</param>
        /// <returns></returns>
        public InstrumentCommands GetInstrumentCommand(InstrumentHandle instrumentHandle, EngineeringInstrument engInstrument)
        {
            InstrumentCommands instr = null;

            // Platform selects the sensitivity model: ROXO and TATRA1 through TATRA5 are the only
            // platforms supported here.
            if (instrumentHandle.FirmwareConfig.PlatformID == AllegroPlatform.ROXO)
                instr = new RoxoCommands(GetFirmwareCommands(instrumentHandle), engInstrument);
            else if (instrumentHandle.FirmwareConfig.PlatformID == AllegroPlatform.TATRA1 ||
                instrumentHandle.FirmwareConfig.PlatformID == AllegroPlatform.TATRA2 ||
                instrumentHandle.FirmwareConfig.PlatformID == AllegroPlatform.TATRA3 ||
                instrumentHandle.FirmwareConfig.PlatformID == AllegroPlatform.TATRA4 ||
                instrumentHandle.FirmwareConfig.PlatformID == AllegroPlatform.TATRA5)
            {
                instr = new TatraCommands(GetFirmwareCommands(instrumentHandle), engInstrument);
            }
            else
            {
                // Any other platform fails here instead of returning null, so callers never get a
                // null commands object from this method.
                throw new EngineeringException("There is no commands object defined for this instrument.");
            }
            return instr;
        }
        #endregion

        #region Identity
        /// <summary>
        /// Writes the Engineering Identity block to the HA.
        /// </summary>
        /// <param name="instrumentHandle">A unique identifier for an instrument.</param>
        /// <param name="firmwareData">Configuration information mapping Memory Types 
        /// to their ICMDA representations.</param>
        /// <param name="identity"><see cref="IEngineeringIdentityMda"/> information to be written to the instrument.</param>
        public void WriteIdentity(InstrumentHandle instrumentHandle, IFirmwareData firmwareData, IEngineeringIdentityMda identity)
        {
            MemoryTypeID memoryID;
            IMemoryBlockData memData;

            // ENGINEERING is tried first and IDENTITY is only the fallback; the memoryID that is
            // found must also be the one passed to Write below, or the buffer lands in one block
            // while another is sent.
            memoryID = MemoryTypeID.ENGINEERING;
            memData = firmwareData.MemoryBlockCollection.CreateOrFind(memoryID);

            // The Engineering block doesn't always exist, so let's see if the Identity exists
            if (memData == null)
            {
                memoryID = MemoryTypeID.IDENTITY;
                memData = firmwareData.MemoryBlockCollection.CreateOrFind(memoryID);

                if (memData == null)
                {
                    // Reaching here means neither block is defined for this firmware; the message
                    // names IDENTITY, the last one tried.
                    throw new EngineeringException("InstrumentProgrammer.WriteIdentity: Invalid memory: " + memoryID.ToString());
                }
            }

            // Put the MDA Buffer data into the memory block
            memData.Write(identity.GetBuffer(), 0);

            // Logging happens after the buffer is copied into memory but before the device write,
            // so a logged version does not prove the write succeeded.
            m_log.Info("WriteIdentity - Version of Identity to be written: " + identity.ReleaseVersion.ToString(CultureInfo.InvariantCulture));
            m_log.Debug("WriteIdentity - MDA buffer to be written: " + identity.GetBuffer().ToString());

            // Write the data to the Instrument
            Write(instrumentHandle, firmwareData, memoryID, true);
        }

        /// <summary>
        /// Writes the Identity block to the HA.
        /// </summary>
        /// <param name="instrumentHandle">A unique identifier for an instrument.</param>
        /// <param name="instrument">Engineering Instrument object initialized with the desired data.</param>
        public void WriteIdentity(InstrumentHandle instrumentHandle, EngineeringInstrument instrument)
        {
            // Always throws; callers must use the IFirmwareData overload.
            throw new NotImplementedException("This overload will not be usable until EngineeringInstrumentBuilder.Construct() is fully refactored to use the new IdentityMda.");
        }

        /// <summary>
        /// Writes the Identity and Default Settings block to the instrument.
        /// </summary>
        /// <param name="instrumentHandle">A unique identifier for an instrument.</param>
        /// <param name="firmwareDefinition">Configuration information mapping Memory Types 
        /// to their ICMDA representations.</param>
        /// <param name="iEIIdentity">An <see cref="IEngineeringIdentityMda"/> object initialized 
        /// with information to be written to the instrument.</param>
        public void WriteIdentityAndDefaultSettings(InstrumentHandle instrumentHandle, IFirmwareData firmwareDefinition, IEngineeringIdentityMda iEIIdentity)
        {
            // Write to the Identity Block
            WriteIdentity(instrumentHandle, firmwareDefinition, iEIIdentity);
        }

        /// <summary>
        /// Reads the identity from the Instrument with the specified firmwareData.
        /// </summary>
        /// <param name="instrumentHandle">The unique identifier for an instrument.</param>
        /// <param name="firmwareDefinition">The firmware data.</param>
        public IEngineeringIdentityMda ReadIdentity(InstrumentHandle instrumentHandle, IFirmwareData firmwareDefinition)
        {
            // The short overload reads all blocks with CRC checking on.
            return ReadIdentity(instrumentHandle, firmwareDefinition, true);
        }

        /// <summary>
        /// Reads the identity from the Instrument with the specified firmwareData.
        /// </summary>
        /// <param name="instrumentHandle">Supplies necessary information about the platform in ROM.</param>
        /// <param name="firmwareData">Supplies mapping data for Memory IDs</param>
        /// <param name="readAllMDABlocks">Set to read all Identity [Critical] blocks instead of just the pointed to one.</param>
        public IEngineeringIdentityMda ReadIdentity(InstrumentHandle instrumentHandle, IFirmwareData firmwareData, bool readAllMDABlocks)
        {
            MemoryTypeID memoryID;
            IMemoryBlockData memoryBlockData;
            // CRC checking is only turned on for the full read; the critical-only read runs
            // without it.
            bool checkCRC = false;

            // By default, read all Identity blocks
            if (readAllMDABlocks)
            {
                memoryID = MemoryTypeID.ENGINEERING;
                checkCRC = true;
            }
            else
            {
                memoryID = MemoryTypeID.CRITICAL_ENGINEERING;
            }
            memoryBlockData = firmwareData.MemoryBlockCollection.CreateOrFind(memoryID);

            // The Engineering block doesn't always exist, so let's see if the Identity exists
            if (memoryBlockData == null)
            {
                // The fallback keeps the same scope as the first choice: full read falls back to
                // IDENTITY, critical read to CRITICAL_IDENTITY.
                if (readAllMDABlocks) memoryID = MemoryTypeID.IDENTITY;
                else memoryID = MemoryTypeID.CRITICAL_IDENTITY;

                memoryBlockData = firmwareData.MemoryBlockCollection.CreateOrFind(memoryID);
                if (memoryBlockData == null)
                {
                    throw new EngineeringException("InstrumentProgrammer.ReadIdentity(1): Invalid memory: " + memoryID.ToString());
                }
            }

            // Restore the factory settings to read the user fitting identity back
            GetFirmwareCommands(instrumentHandle).RestoreFittingSettings();

            // Read all blocks necessary to determine which Identity block should be used (with or without CRCs)
            Read(instrumentHandle, firmwareData, memoryID, checkCRC);

            // Now look at the right block in memory
            memoryID = MemoryTypeID.CRITICAL_ENGINEERING;
            memoryBlockData = firmwareData.MemoryBlockCollection.CreateOrFind(memoryID);

            // The Engineering block doesn't always exist, so let's see if the Identity exists
            if (memoryBlockData == null)
            {
                memoryID = MemoryTypeID.CRITICAL_IDENTITY;
                memoryBlockData = firmwareData.MemoryBlockCollection.CreateOrFind(memoryID);
                if (memoryBlockData == null)
                {
                    throw new EngineeringException("InstrumentProgrammer.ReadIdentity(2): Invalid memory: " + memoryID.ToString());
                }
            }

            Type mdaClassType;

            // Create the appropriate MDA based on firmware support
            if (instrumentHandle.FirmwareConfig.SupportsEngineeringIdentityV16())
            {
                mdaClassType = typeof(EngineeringIdentityMdaV16);
            }
            else
            {
                mdaClassType = typeof(ManufacturableEngineeringIdentityMdaV1);
            }

            IEngineeringIdentityMda identity = EngineeringIdentityMdaBase.CreateFromBufferOrType(memoryBlockData, mdaClassType);

            // These log lines dereference identity before the null check below, so a null result
            // throws NullReferenceException here first.
            m_log.Info("ReadIdentity - Version of Identity read: " + identity.ReleaseVersion.ToString(CultureInfo.InvariantCulture));
            m_log.Debug("ReadIdentity - MDA buffer read: " + identity.GetBuffer().ToString());

            if (identity == null)
            {
                throw new EngineeringException("InstrumentProgrammer.ReadIdentity: could not create the Identity class.\n");
            }

            return identity;
        }

        #endregion

        #region ReadInstrument
        /// <summary>
        /// Reads the instrument configuration from the HIA and builds the instrument.
        /// </summary>
        /// <param name="instrumentHandle">Utilized to connect to the firmware specific object to
        /// transfer the information.</param>
        /// <param name="engineeringInstrument">EngineeringInstrument to read data into.</param>
        [Obsolete("This method not supported by new firmware objects: Critical Memory blocks no longer used")]
        public void ReadInstrument(out InstrumentHandle instrumentHandle, out EngineeringInstrument engineeringInstrument)
        {
            // Both outputs stay null when Detect finds no instruments.
            instrumentHandle = null;
            engineeringInstrument = null;

            // We are just going to read the first one we find
            List<InstrumentHandle> Handles = Detect();
            // Only the first detected instrument is used; the break below ends the loop after one
            // pass.
            foreach (InstrumentHandle I in Handles)
            {
                instrumentHandle = I;

                FirmwareDefinition firmwareDefinition = FirmwareDefinitionBuilder.CreateFirmwareDefinition(ConsumerApplicationType.EngineeringNew, instrumentHandle.FirmwareConfig);
                IEngineeringIdentityMda identity = this.ReadIdentity(instrumentHandle, firmwareDefinition);
                // The instrument is built from the identity before the full Read, so Construct
                // only sees identity data at this point.
                engineeringInstrument = EngineeringInstrumentBuilder.Construct(firmwareDefinition, identity, false);

                // Needed to get calibration data, etc. for the Instrument
                Read(instrumentHandle, firmwareDefinition);
                break;
            }
        }

        /// <summary>
        /// Reads the instrument's firmware from the HIA and builds the instrument.
        /// </summary>
        /// <param name="instrumentHandle">Utilized to connect to the firmware specific object to
        /// transfer the information.</param>
        /// <param name="firmwareDef">Definition of the instrument and memory to read from it.</param>
        [Obsolete("This method not supported by new firmware objects: Critical Memory blocks no longer used")]
        public void ReadInstrument(InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef)
        {
            // Needed to get calibration data, etc. for the Instrument
            Read(instrumentHandle, firmwareDef);
        }
        #endregion
        #endregion

        #region Private Members
        /// <summary>
        /// Logging object
        /// </summary>
        private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(InstrumentProgrammer));
        #endregion
    }
}
