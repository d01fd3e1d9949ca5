/*
 * Identifies one instrument by its firmware config, programmer handle and programmer channel, and
 * gives it value equality, a hash and field-numbered serialization so it can be passed to a remote
 * side. InstrumentHandle also lazily builds and caches one physical memory block collection, whose
 * kind is chosen by the data passed on the first call. InstrumentCommDef bundles a handle with a
 * protocol, firmware data, and the commands and measurements objects that protocol supplies for
 * the handle, and reports whether all of them are present. REMProgressEventArgs carries a progress
 * id together with the programmer channel it concerns.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Framework.Serialization;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using System.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Describes a unique instrument by its Firmware Config, communications type, communication channel
    /// </summary>
    public class InstrumentHandle : IGpbSerializable
    {
        private FirmwareConfig m_FirmwareConfig;
        private IFirmwareProtocol _firmwareProtocol;
        /// <summary>
        /// Protocol type name read by DeserializeField; Serialize and ComputeSize fall back to it
        /// when FirmwareProtocol is null, so the name survives a round trip through a stream.
        /// </summary>
        private string _firmwareProtocolTypeName;
        private ProgrammerHandle m_ProgrammerHandle;
        private ulong m_ProgrammerChannel;

        /// <summary>
        /// Cache shared by both GetLiveInstrumentMemoryBlocks overloads; whichever overload runs
        /// first fixes the collection kind for the life of this handle.
        /// </summary>
        private IPhysicalMemoryBlockCollection _iPhysicalMemoryBlockCollection;

        public IPhysicalMemoryBlockCollection GetLiveInstrumentMemoryBlocks(IMemoryBlockData memBlockData)
        {
            // Only the first call builds the collection; later calls return the cached one
            // whatever argument they get, so passing new-style data after old-style data still
            // yields the old collection.
            if (_iPhysicalMemoryBlockCollection == null)
            {
                if (memBlockData is MemoryBlockDefinition)
                {
                    _iPhysicalMemoryBlockCollection = new PhysicalMemoryBlockCollectionOld();
                }
                else
                {
                    // Any IMemoryBlockData that is not a MemoryBlockDefinition is cast to
                    // MemoryBlockBase to reach its FirmwareData.
                    _iPhysicalMemoryBlockCollection = new PhysicalMemoryBlockCollectionNew(((MemoryBlockBase)memBlockData).FirmwareData);
                }
            }

            return _iPhysicalMemoryBlockCollection;
        }

        public IPhysicalMemoryBlockCollection GetLiveInstrumentMemoryBlocks(IFirmwareData firmwareData)
        {
            if (_iPhysicalMemoryBlockCollection == null)
            {
                // A null firmwareData falls to the else branch; casting null yields null, so the
                // new collection is then built with null firmware data.
                if (firmwareData != null && firmwareData is FirmwareDefinition)
                {
                    _iPhysicalMemoryBlockCollection = new PhysicalMemoryBlockCollectionOld();
                }
                else
                {
                    _iPhysicalMemoryBlockCollection = new PhysicalMemoryBlockCollectionNew((FirmwareData)firmwareData);
                }
            }
            return _iPhysicalMemoryBlockCollection;
        }

        /// <summary>
        /// Gets or sets the FirmwareConfig for a unique instrument.
        /// </summary>
        public FirmwareConfig FirmwareConfig
        {
            get { return m_FirmwareConfig; }
            set { m_FirmwareConfig = value; }
        }

        public IFirmwareProtocol FirmwareProtocol
        {
            get { return _firmwareProtocol; }
            set { _firmwareProtocol = value; }
        }

        /// <summary>
        /// Gets or sets the communications channel for a unique instrument.
        /// </summary>
        public ProgrammerHandle Programmer
        {
            get { return m_ProgrammerHandle; }
            set { m_ProgrammerHandle = value; }
        }

        /// <summary>
        /// Gets or sets the programmer channel for a unique instrument.
        /// </summary>
        public ulong ProgrammerChannel
        {
            get { return m_ProgrammerChannel; }
            set { m_ProgrammerChannel = value; }
        }

        /// <summary>
        /// Provides a short, display friendly version of the unique instrument.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example: channel 3 renders as "<config> on <programmer short id> Channel[3]".
            // Invariant culture keeps the number format the same on every machine. FirmwareConfig
            // and Programmer must be set.
            return string.Format(CultureInfo.InvariantCulture, "{0} on {1} Channel[{2}]", FirmwareConfig.ToString(), Programmer.ShortIDString(), ProgrammerChannel.ToString(CultureInfo.InvariantCulture));
        }

        public override int GetHashCode()
        {
            // XOR of the programmer and config hashes with the channel times four; for channel 3
            // the last term is 12. Only the three members that Equals compares take part, so equal
            // handles hash alike when those members hash consistently.
            return Programmer.GetHashCode() ^ FirmwareConfig.GetHashCode() ^ ((int)ProgrammerChannel * 4);
        }

        public static bool AreContentsEqual(InstrumentHandle handle1, InstrumentHandle handle2)
        {
            return handle1.Equals(handle2);
        }


        /// <summary>
        /// Two nulls are equal, and null against non-null is not; otherwise Equals decides.
        /// Object.Equals does the null test because using == here would call this operator again.
        /// </summary>
        public static bool operator ==(InstrumentHandle obj1, InstrumentHandle obj2)
        {
            if (Object.Equals(obj1, null))
                return Object.Equals(obj2, null);
            return obj1.Equals(obj2);
        }
        public static bool operator !=(InstrumentHandle obj1, InstrumentHandle obj2)
        {
            return !(obj1 == obj2);
        }

        public override bool Equals(object instrumentHandle)
        {
            bool isEqual = false;

            // base.Equals is object's reference test, so the same instance counts as equal without
            // comparing members.
            if (Object.Equals(instrumentHandle, null))
                isEqual = false;
            else if (base.Equals(instrumentHandle))
                isEqual = true;
            else
            {
                // Value comparison: channel, firmware config and programmer must all match.
                // FirmwareConfig and Programmer on this handle must be non-null.
                InstrumentHandle handle = (InstrumentHandle)instrumentHandle;
                
                isEqual = ProgrammerChannel == handle.ProgrammerChannel &&
                                    FirmwareConfig.Equals(handle.FirmwareConfig) &&
                                    Programmer.Equals(handle.Programmer);
            }

            return isEqual;
        }

        #region serialization - handle remote device
        /// <summary>
        /// Field numbers 1 to 5 tag each value in the stream; Serialize, ComputeSize and
        /// DeserializeField must agree on them, and CurrentVersion is checked on read.
        /// </summary>
        private const int VersionField = 1;
        private const int CurrentVersion = 1;
        private const int FirmwareConfigField = 2;
        private const int FirmwareProtocolField = 3;
        private const int ProgrammerHandleField = 4;
        private const int ProgrammerChannelField = 5;

        /// <summary>
        /// Gets serialization size for a unique instrument.
        /// </summary>
        /// <returns></returns>
        public int ComputeSize()
        {
            int size = 0;
            // Each term mirrors one write in Serialize, with the same field number and value, so
            // the total equals what Serialize emits.
            size += CodedOutputStream.ComputeInt32Size(VersionField, CurrentVersion);
            size += CodedOutputStream.ComputeObjectSize(FirmwareConfigField, this.m_FirmwareConfig.Serializer);
            // Only the protocol's type name is written. A deserialized handle has a null
            // FirmwareProtocol, so the type name read from the stream is written back instead.
            size += CodedOutputStream.ComputeStringSize(FirmwareProtocolField, this.FirmwareProtocol != null ? this.FirmwareProtocol.GetType().FullName : _firmwareProtocolTypeName);
            size += CodedOutputStream.ComputeObjectSize(ProgrammerHandleField, m_ProgrammerHandle);
            // The ulong channel is cast to a 32-bit int for the wire.
            size += CodedOutputStream.ComputeInt32Size(ProgrammerChannelField, (int)m_ProgrammerChannel);
            return size;
        }

        /// <summary>
        /// Begins deserializing.
        /// </summary>
        /// <param name="stream"></param>
        public void BeginDeserialize(CodedInputStream stream)
        {
            // DeserializeField is handed to the stream as the per-field callback.
            stream.BeginDeserialize(this.DeserializeField);
        }

        /// <summary>
        /// Deserializes a unique instrument for each field.
        /// </summary>
        /// <param name="fieldNumber"></param>
        /// <param name="stream"></param>
        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            // A field number with no case here is skipped without error.
            switch (fieldNumber)
            {
                case VersionField:
                    int version = stream.ReadInt32();
                    // Any version other than 1 stops deserialization with
                    // VersionNotFoundException.
                    if (version != CurrentVersion)
                        throw new VersionNotFoundException("ProgrammerHandle.DeserializeField: Version Mismatch");
                    break;
                case FirmwareConfigField:
                    // An existing FirmwareConfig is reused and filled through its Serializer; one
                    // is created only when absent.
                    if (m_FirmwareConfig == null)
                        m_FirmwareConfig = new FirmwareConfig();
                    stream.ReadObject(m_FirmwareConfig.Serializer);
                    break;
                case FirmwareProtocolField:
                    // Only the type name is restored; FirmwareProtocol stays null after
                    // deserialization.
                    _firmwareProtocolTypeName = stream.ReadString();
                    break;
                case ProgrammerHandleField:
                    if (m_ProgrammerHandle == null)
                        m_ProgrammerHandle = new ProgrammerHandle(ProgrammerType.RemoteProgrammer);
                    stream.ReadObject(m_ProgrammerHandle);
                    break;
                case ProgrammerChannelField:
                    // Read back as int and cast to ulong, so a channel written as 7 returns as 7.
                    m_ProgrammerChannel = (ulong)stream.ReadInt32();
                    break;
            }
        }

        /// <summary>
        /// Ends deserializing.
        /// </summary>
        public void EndDeserialize()
        {
        }

        /// <summary>
        /// Serializes the unique instrument into a stream of data.
        /// </summary>
        /// <param name="stream"></param>
        public void Serialize(CodedOutputStream stream)
        {
            stream.WriteInt32(VersionField, CurrentVersion);
            // m_FirmwareConfig must be set before serializing, because its Serializer is
            // dereferenced.
            stream.WriteObject(FirmwareConfigField, this.m_FirmwareConfig.Serializer);
            stream.WriteString(FirmwareProtocolField, this.FirmwareProtocol != null ? this.FirmwareProtocol.GetType().FullName : _firmwareProtocolTypeName);
            stream.WriteObject(ProgrammerHandleField, m_ProgrammerHandle);
            stream.WriteInt32(ProgrammerChannelField, (int)m_ProgrammerChannel);
        }
        #endregion
    }

    /// <summary>
    /// Describes a list of unique instruments handle
    /// </summary>
    public class InstrumentHandles : List<InstrumentHandle>
    {
    }

    /// <summary>
    /// Instrument Comm Def contains all the communication definitions for a single instrument
    /// </summary>
    public class InstrumentCommDef
    {
        private InstrumentHandle m_InstrumentHandle;
        private IFirmwareData m_FirmwareData;
        private IFirmwareProtocol m_FirmwareProtocol;
        private IFirmwareCommands m_FirmwareCommands;
        private IFirmwareMeasurements m_FirmwareMeasurements;
        private Exception m_Exception;
        /// <summary>
        /// Starts empty; IsInstrumentValid treats an empty value as invalid, so it stays invalid
        /// unless the firmware config file entry supplies one.
        /// </summary>
        private string m_REMFirmware = string.Empty;
    
 
 
        /// <summary>
        /// Instrument Comm Def constructor
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="protocol"></param>
        /// <param name="firmwareDefinition"></param>
        public InstrumentCommDef(InstrumentHandle handle, IFirmwareProtocol protocol, IFirmwareData firmwareDefinition)
        {
            m_InstrumentHandle = handle;
            m_FirmwareProtocol = protocol;

            // Commands and measurements come from the protocol for this handle; with no protocol
            // both stay null and IsInstrumentValid returns false.
            if (m_FirmwareProtocol != null)
            {
                m_FirmwareCommands = m_FirmwareProtocol.GetFirmwareCommands(m_InstrumentHandle);
                m_FirmwareMeasurements = m_FirmwareProtocol.GetMeasurementsFirmware(m_InstrumentHandle);
            }

            m_FirmwareData = firmwareDefinition;
            // FirmwareSpecification is dereferenced whenever firmware data is given.
            if (m_FirmwareData != null && m_FirmwareData.FirmwareSpecification.FirmwareConfigFileEntry != null)
                m_REMFirmware = m_FirmwareData.FirmwareSpecification.FirmwareConfigFileEntry.REMFirmware;
        }

        #region Accessors
        /// <summary>
        /// Gets InstrumentHandle.
        /// </summary>
        public InstrumentHandle InstrumentHandle
        {
            get { return m_InstrumentHandle; }
        }

        /// <summary>
        /// Gets firmwareDefinition - kept this way for backwards compatibility
        /// </summary>
        public FirmwareDefinition FirmwareDefinition
        {
            get
            {
                // Null and new-style firmware data both throw FirmwareDefinitionException, since
                // the is-test is false for null.
                if (m_FirmwareData is FirmwareDefinition)
                    return (FirmwareDefinition)m_FirmwareData;
                else
                    throw new FirmwareDefinitionException("InstrumentCommDef: Use property FirmwareData with new firmware objects.");
            }
        }

        /// <summary>
        /// Gets FirmwareData - we should use this one moving forward
        /// </summary>
        public IFirmwareData FirmwareData
        {
            get { return m_FirmwareData; }
        }

        /// <summary>
        /// Gets FirmwareProtocol.
        /// </summary>
        public IFirmwareProtocol FirmwareProtocol
        {
            get { return m_FirmwareProtocol; }
        }

        /// <summary>
        /// Gets FirmwareCommands.
        /// </summary>
        public IFirmwareCommands FirmwareCommands
        {
            get { return m_FirmwareCommands; }
        }

        /// <summary>
        /// Gets FirmwareMesurements.
        /// </summary>
        public IFirmwareMeasurements FirmwareMeasurements
        {
            get { return m_FirmwareMeasurements; }
        }

        /// <summary>
        /// Gets or sets the Exception - a REM exception marks the REM response data as invalid
        /// </summary>
        public Exception Exception
        {
            get { return m_Exception; }
            set
            {
                m_Exception = value;
                // Only a REMException sets REMResponseQuality, to -2; clearing the exception or
                // setting another kind leaves the quality unchanged.
                if (m_Exception != null && m_Exception is REMException)
                    if (FirmwareData != null && FirmwareData.REMDataManager != null)
                        FirmwareData.REMDataManager.REMResponseQuality = -2;
            }
        }

        /// <summary>
        /// Gets REM Firmware - determines if the firmware was configured to allow REM processing
        /// </summary>
        public string REMFirmware
        {
            get { return m_REMFirmware; }
        }
        #endregion

        /// <summary>
        /// Indicates whether all communication definitions of the instrument are available and valid.
        /// </summary>
        /// <returns></returns>
        public bool IsInstrumentValid()
        {
            // Any stored exception, REM or not, makes the instrument invalid, as does any missing
            // part or an empty REMFirmware string.
            if (m_InstrumentHandle == null ||
                m_FirmwareData == null ||
                m_FirmwareProtocol == null ||
                m_FirmwareCommands == null ||
                m_FirmwareMeasurements == null ||
                m_Exception != null ||
                m_REMFirmware == String.Empty)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Immutable carrier of a REM progress id and the programmer channel it refers to.
    /// </summary>
    public class REMProgressEventArgs : EventArgs
    {
        private REMProgressID m_ProgressID;
        private ulong m_ProgrammerChannel;

        public REMProgressEventArgs(REMProgressID progressId, ulong programmerChannel)
        {
            m_ProgressID = progressId;
            m_ProgrammerChannel = programmerChannel;
        }

        public REMProgressID ProgressID
        {
            get
            {
                return m_ProgressID;
            }
        }

        public ulong ProgrammerChannel
        {
            get
            {
                return m_ProgrammerChannel;
            }
        }
    }
}
