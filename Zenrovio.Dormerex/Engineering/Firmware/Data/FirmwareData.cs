using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Framework;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// Holds one firmware configuration's specification, parameter values and memory blocks; every
    /// lookup is filtered through the list of definition file keys currently switched on.
    /// </summary>
    public class FirmwareData : IFirmwareData, IGpbSerializable
    {
        private IREMDataManager _REMDataManager;
        private IAdvancedREMDataManager _advancedREMDataManager;
        /// <summary>
        /// Keys of the definition files currently in effect; the first entry is always the base
        /// parameter definition file, later entries are appended sets such as private or monitor
        /// definitions.
        /// </summary>
        private List<string> _validFirmwareFileMask;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareData"/> class.
        /// </summary>
        /// <param name="firmwareConfig">The firmware configuration.</param>
        public FirmwareData(FirmwareConfig firmwareConfig)
        {
            // The config is replaced by its resolved file entry, so FirmwareConfig ends up holding
            // the entry rather than the object passed in.
            FirmwareConfigFileEntry configFileEntry = FirmwareSpecificationCollection.LoadConfigFileEntry(firmwareConfig);
            FirmwareConfig = configFileEntry;
            
            if (FirmwareConfig == null)
            {
                throw new FirmwareDefinitionException("Failed to locate ConfigFileEntry for Firmware Configuration:  " + firmwareConfig.ToString(), firmwareConfig);
            }
            FirmwareSpecification = FirmwareSpecificationCollection.GetFirmwareSpecification(configFileEntry);
            // The mask starts with only the base definition file, so appended parameters stay
            // invisible until AppendToFirmwareDefinition adds their key.
            _validFirmwareFileMask = new List<string> { Specification.FirmwareSpecification.FileNameToUseForKey(configFileEntry.ParameterDefinitionFile) };
            _REMDataManager = REMDataManagerFactory.CreateREMDataManager(FirmwareConfig);
            _advancedREMDataManager = AdvancedREMDataManagerFactory.CreateREMDataManager(FirmwareConfig);
            // Values and blocks are created last because both receive this instance and may read
            // the specification and mask set above.
            ParameterValues = new ParameterValues(this);
            MemoryBlockCollection = new MemoryBlockDataCollection(this);
            MSGData = new MSGDataManager();
        }

        /// <summary>
        /// Intitializes an instance of FirmwareData with a pre-existing firmware specification.
        /// </summary>
        /// <param name="firmwareSpecification">The firmware specification to use.</param>
        public FirmwareData(IFirmwareSpecification firmwareSpecification)
        {
            // Only the specification is set here; the mask, managers, values and blocks stay null,
            // so lookups that pass the mask or use ParameterValues depend on them being filled in
            // later.
            FirmwareSpecification = firmwareSpecification;
        }

        /// <summary>
        /// Needed for serialization
        /// </summary>
        public FirmwareData()
        {
        }

        #region Properties
        public IFirmwareSpecification FirmwareSpecification { get; set; }
        public FirmwareConfig FirmwareConfig { get; set; }
        public IParameterValues ParameterValues { get; set; }
        public IMemoryBlockDataCollection MemoryBlockCollection { get; set; }
        #endregion

        #region IFirmwareData Members

        public MSGDataManager MSGData { get; set; }
               
        public IREMDataManager REMDataManager
        {
            get { return _REMDataManager; }
        }

        public IAdvancedREMDataManager AdvancedREMDataManager
        {
            get { return _advancedREMDataManager; }
        }
        /// <summary>
        /// provides access to the minimum value allowed for the memory type, parameter id, and channel identifier.
        /// </summary>
        /// <param name="memType">identifies the memory type (ie. NVM, I2C1, etc...)</param>
        /// <param name="paramId">identifies the parameter id</param>
        /// <param name="channel">identifies the memory channel (or 0 for global parameters)</param>
        /// <returns></returns>
        public double GetMinValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {            
            // Lookups outside the current mask return null, which here becomes a
            // ParamDefNotFoundException rather than a default.
            IParamDefinition paramDentition = this.FirmwareSpecification.GetParamDefinition(memType, paramId, channel, _validFirmwareFileMask);

            if (paramDentition != null)
            {
                return paramDentition.MinValue;
            }

            else
            {
                throw new ParamDefNotFoundException(memType, paramId, channel);
            }
        }

        /// <summary>
        /// provides access to the maximum value allowed for the memory type, parameter id, and channel identifier.
        /// </summary>
        /// <param name="memType">identifies the memory type (ie. NVM, I2C1, etc...)</param>
        /// <param name="paramId">identifies the parameter id</param>
        /// <param name="channel">identifies the memory channel (or 0 for global parameters)</param>
        /// <returns>maximum value</returns>
        public double GetMaxValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            IParamDefinition paramDentition = this.FirmwareSpecification.GetParamDefinition(memType, paramId, channel, _validFirmwareFileMask);

            if (paramDentition != null)
            {
                return paramDentition.MaxValue;
            }

            else
            {
                throw new ParamDefNotFoundException(memType, paramId, channel);
            }
        }

        /// <summary>
        /// provides access to the default value regardless of what the current value for a memory type, parameter id,
        /// and channel identifier will be
        /// </summary>
        /// <param name="paramSetType"></param>
        /// <param name="paramId"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double GetDefaultValue(ParamSetType paramSetType, ParamIdentifier paramId, int channel)
        {
            // Defaults are looked up by parameter set type rather than memory type, so the
            // not-found exception carries the set type.
            IParamDefinition paramDentition = this.FirmwareSpecification.GetParamDefinition(paramSetType, paramId, channel, _validFirmwareFileMask);

            if (paramDentition != null)
            {
                return paramDentition.Default;
            }

            else
            {
                throw new ParamDefNotFoundException(paramSetType, paramId, channel);
            }

        }
        /// <summary>
        /// sets the parameter to the supplied value
        /// ie.  hfOut = +6dB
        /// </summary>
        /// <param name="memType">identifies the memory type (ie. NVM, I2C1, etc...)</param>
        /// <param name="paramId">identifies the parameter id</param>
        /// <param name="channel">identifies the memory channel (or 0 for global parameters)</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, double value)
        {
            return ParameterValues.SetParamValue(memType, paramId, channel, value);
        }

        /// <summary>
        /// gets the paramater value for the memory type, parameter id, and channel identifier
        /// ie. hfOut = +6dB
        /// </summary>
        /// <param name="memType">identifies the memory type (ie. NVM, I2C1, etc...)</param>
        /// <param name="paramId">identifies the parameter id</param>
        /// <param name="channel">identifies the memory channel (or 0 for global parameters)</param>
        /// <returns></returns>
        public double GetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return ParameterValues.GetParamValue(memType, paramId, channel);
        }

        /// <summary>
        /// determines whether a parameter exists for the specified memory type, parameter id, and channel.
        /// </summary>
        /// <param name="memType">identifies the memory type (ie. NVM, I2C1, etc...)</param>
        /// <param name="paramId">identifies the parameter id</param>
        /// <param name="channel">identifies the memory channel (or 0 for global parameters)</param>
        /// <returns></returns>
        public bool ParamExists(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            // Returns false, rather than throwing, for parameters hidden by the mask as well as
            // for unknown ones.
            return (FirmwareSpecification.GetParamDefinition(memType, paramId, channel, _validFirmwareFileMask) != null);
        }
        /// <summary>
        /// determines whether a block exists for the specified memory type.
        /// </summary>
        /// <param name="memType">identifies the memory type (ie. NVM, I2C1, etc...)</param>
        /// <returns></returns>
        public bool MemoryBlockExists(MemoryTypeID memType)
        {
            return (FindMemoryBlock(memType) != null);
        }

        /// <summary>
        /// Provides access to the IParamDefinition interface given the memory type, parameter id
        /// and channel.  This interface contains information about the parameter.
        /// </summary>
        /// <param name="memType">Memory Type associated with the parameter</param>
        /// <param name="paramId">parameter id</param>
        /// <param name="channel">Channel associated with parameter.  Very often 0 is used for global parameters</param>
        /// <returns>IParamDefinition Parameter Definition: includes min, max, current etc...</returns>
        public IParamDefinition GetParamDefinition(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return FirmwareSpecification.GetParamDefinition(memType, paramId, channel, _validFirmwareFileMask);
        }

        /// <summary>
        /// provides the interface to all of the parameters associated with a specified memory type.
        /// </summary>
        /// <param name="memType"></param>
        /// <returns>the IParameterCollection interface for the specified memory type.</returns>
        public IParameterCollection GetParameterCollection(MemoryTypeID memType)
        {
            return FirmwareSpecification.GetParameterCollection(memType, _validFirmwareFileMask);
        }
        /// <summary>
        /// identifies the memory block specification based upon the specified memory type
        /// </summary>
        /// <param name="memType">memory type to find</param>
        /// <returns>IMemoryBlockSpecification</returns>
        public IMemoryBlockSpecification FindMemoryBlock(MemoryTypeID memType)
        {
            return FirmwareSpecification.FindMemoryBlock(memType, _validFirmwareFileMask);
        }

        /// <summary>
        /// provides a list of all memory type ids for this firmware definition.
        /// </summary>
        /// <returns></returns>
        public List<MemoryTypeID> GetMemoryTypes()
        {
            return FirmwareSpecification.GetMemoryTypes(_validFirmwareFileMask);
        }

        /// <summary>
        /// Provides access to the Memory Parameter Map available for this Firmware Configuration.
        /// </summary>
        public List<IParamMap> MemoryParamMap
        {
            get
            {
                return FirmwareSpecification.GetMemoryParamMap(_validFirmwareFileMask);
            }
        }

        /// <summary>
        /// causes the firmware memory block data and instrument state to be synchronized.  Useful for updating the GUI to access the instrument data.
        /// </summary>
        public bool SyncWithMemory { get; set; }

        #endregion

        #region Internal
        /// <summary>
        /// Returns true when the file's key is already in the mask, without loading it again; the
        /// key is added only after the specification accepts the file, so a failed load leaves the
        /// mask unchanged.
        /// </summary>
        internal bool AppendToFirmwareDefinition(string fileName, string path = null)
        {
            string newMaskEntry = Specification.FirmwareSpecification.FileNameToUseForKey(fileName);
            if (_validFirmwareFileMask.Contains(newMaskEntry))
                return true;
            // Assumes the specification is the concrete FirmwareSpecification; any other
            // implementation makes this cast throw.
            if (((Specification.FirmwareSpecification)FirmwareSpecification).AppendToFirmwareDefinition(fileName, path))
            {
                _validFirmwareFileMask.Add(newMaskEntry);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only hides the definition by dropping its key; the specification keeps what was loaded,
        /// so appending the same file again only restores the key.
        /// </summary>
        internal void RemoveFirmwareDefinition(string fileName)
        {
            string maskEntry = Specification.FirmwareSpecification.FileNameToUseForKey(fileName);
            _validFirmwareFileMask.Remove(maskEntry);
        }
        #endregion

        /// <summary>
        /// Extrapolates parameter definition keys from a group of memory bytes by memory type.
        /// </summary>
        /// <param name="memType">Memory type to query.</param>
        /// <param name="byteOffset">Byte offset in memory.</param>
        /// <param name="length">Length of data to check.</param>
        /// <returns>Dictionary where the key is the specified memory type and the value is a list of ParameterKeys.</returns>
        public Dictionary<MemoryTypeID, List<ParameterKey>> ReturnParameterKeysFor(MemoryTypeID memType, int byteOffset, int length)
        {
            return ((Specification.FirmwareSpecification)FirmwareSpecification).ReturnParameterKeysFor(memType, byteOffset, length, _validFirmwareFileMask);
        }

        /// <summary>
        /// Equality compares config, values and blocks; the mask is not compared, so two instances
        /// with different appended sets can be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is FirmwareData))
                return false;
            FirmwareData otherData = (FirmwareData)obj;

            if (!FirmwareConfig.Equals(otherData.FirmwareConfig))
                return false;
            if (!ParameterValues.Equals(otherData.ParameterValues))
                return false;
            if (!MemoryBlockCollection.Equals(otherData.MemoryBlockCollection))
                return false;
            return true;
        }

        /// <summary>
        /// Hash comes from the reference, so equal instances can have different hashes; keep these
        /// out of hashed collections keyed by value.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region Serialization
        const int VersionField = 1;
        const int Version = 1;
        const int FirmwareConfigField = 2;
        const int ParameterValuesField = 3;
        const int MemoryBlockCollectionField = 4;
        const int AppendedDefinitionsField = 5;

        /// <summary>
        /// Must add the same fields in the same order as Serialize, or the declared size will not
        /// match the bytes written.
        /// </summary>
        public int ComputeSize()
        {
            int size = 0;
            size += CodedOutputStream.ComputeInt32Size(VersionField, Version);
            size += CodedOutputStream.ComputeObjectSize(FirmwareConfigField, FirmwareConfig.Serializer);
            // Every mask key is written as its own field 5 entry, including the base file, so one
            // entry per key is stored.
            foreach (string fileName in _validFirmwareFileMask)
                size += CodedOutputStream.ComputeStringSize(AppendedDefinitionsField, fileName);
            size += CodedOutputStream.ComputeObjectSize(ParameterValuesField, (IGpbSerializable)ParameterValues);
            size += CodedOutputStream.ComputeObjectSize(MemoryBlockCollectionField, (IGpbSerializable)MemoryBlockCollection);

            return size;
        }

        public void Serialize(CodedOutputStream stream)
        {
            stream.WriteInt32(VersionField, Version);
            stream.WriteObject(FirmwareConfigField, FirmwareConfig.Serializer);
            // Definition keys are written before parameter values and blocks, so when read back in
            // stream order the mask is rebuilt before those are deserialized.
            foreach (string fileName in _validFirmwareFileMask)
                stream.WriteString(AppendedDefinitionsField, fileName);
            stream.WriteObject(ParameterValuesField, (IGpbSerializable)ParameterValues);
            stream.WriteObject(MemoryBlockCollectionField, (IGpbSerializable)MemoryBlockCollection);
        }

        public void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(((IGpbSerializable)this).DeserializeField);
        }

        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case VersionField:
                    // Only version 1 is accepted; any other stored version aborts the read.
                    if (stream.ReadInt32() != Version)
                        throw new VersionNotFoundException("FirmwareData.DeserializeField: Version Mismatch");
                    break;
                case FirmwareConfigField:
                    FirmwareConfig deserializedFirmwareConfig = new FirmwareConfig();
                    stream.ReadObject<IGpbSerializable>(deserializedFirmwareConfig.Serializer);
                    FirmwareConfig = deserializedFirmwareConfig;

                    // Instances built by the parameterless constructor have no specification, so
                    // it is resolved again from the stored config.
                    if (FirmwareSpecification == null)
                    {
                        // Without a firmware specification the stored database version cannot be relied upon;
                        //  reset it so the config file entry is looked up again.
                        FirmwareConfig.FirmwareDatabaseVersion = -1;

                        FirmwareConfigFileEntry configFileEntry = FirmwareSpecificationCollection.LoadConfigFileEntry(FirmwareConfig);
                        FirmwareConfig = configFileEntry;

                        // The message and exception use the config as read from the stream.
                        if (FirmwareConfig == null)
                        {
                            throw new FirmwareDefinitionException("Failed to locate ConfigFileEntry for Firmware Configuration:  " + deserializedFirmwareConfig.ToString(), deserializedFirmwareConfig);
                        }
                        FirmwareSpecification = FirmwareSpecificationCollection.GetFirmwareSpecification(configFileEntry);
                    }
                    _REMDataManager = REMDataManagerFactory.CreateREMDataManager(FirmwareConfig);
                    _advancedREMDataManager = AdvancedREMDataManagerFactory.CreateREMDataManager(FirmwareConfig);
                    if (MSGData == null)
                        MSGData = new MSGDataManager();
                    break;
                case AppendedDefinitionsField:
                    // The parameterless constructor leaves the mask null, so the first stored key
                    // creates the list and later keys extend it.
                    if (_validFirmwareFileMask == null)
                        _validFirmwareFileMask = new List<string>() { stream.ReadString() };
                    else
                        _validFirmwareFileMask.Add(stream.ReadString());
                    break;
                case ParameterValuesField:
                    // Fresh containers are bound to this instance so they can reach the
                    // specification and mask resolved by the fields read earlier.
                    ParameterValues = stream.ReadObject<ParameterValues>(new ParameterValues(this));
                    break;
                case MemoryBlockCollectionField:
                    MemoryBlockCollection = stream.ReadObject<MemoryBlockDataCollection>(new MemoryBlockDataCollection(this));
                    break;
                default:
                    // Unknown field numbers fail the whole read instead of being skipped.
                    throw new EngineeringException("FirmwareData: DeSerialization error.");
            }
        }

        public void EndDeserialize()
        {

        }

        #region ActivatorFactory
        /// <summary>
        /// Lets the serializer create an empty instance; only a call without arguments is
        /// supported.
        /// </summary>
        [ActivatorFactory(true)]
        private class ActivatorFactory : IActivatorFactory
        {
            public Type TargetType
            {
                get { return typeof(FirmwareData); }
            }
            public object CreateInstance(params object[] args)
            {
                if (args == null || args.Length == 0)
                    return new FirmwareData();

                throw new TargetParameterCountException();
            }
        }
        #endregion

        #endregion
    }
}
