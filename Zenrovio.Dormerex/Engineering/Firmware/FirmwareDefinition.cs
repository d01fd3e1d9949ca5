using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The standard firmware data: one MemoryBlockDefinition per memory block of the
    /// specification, each keeping its data and the instrument's copy of it, with the parameter
    /// values kept in step. A parameter set since the last sync is written into its bits when
    /// its word is read (memory block updaters); data put into a block (a read from the
    /// instrument, a copy) is decoded back into the parameters of the words it changed.
    /// </summary>
    public class FirmwareDefinition : IFirmwareData, IGpbSerializable
    {
        private List<string> _validFirmwareFileMask;
        private ParameterValues _parameterValues;
        private readonly MemoryBlockCollection _memoryBlocks = new MemoryBlockCollection();
        // Blocks in the order they were made, parents first; transactions clone them in this order.
        private readonly List<MemoryBlockDefinition> _blockOrder = new List<MemoryBlockDefinition>();
        private readonly Dictionary<MemoryTypeID, List<IParamDefinition>> _registeredParameters = new Dictionary<MemoryTypeID, List<IParamDefinition>>();
        private readonly Dictionary<string, string> _ramEepromMap = new Dictionary<string, string>();
        // Set while parameters and memory are being synchronised, so that the writes and reads
        // this makes do not start another round.
        private bool _syncing;

        /// <summary>
        /// An empty definition for deserialization to fill.
        /// </summary>
        public FirmwareDefinition()
        {
            REMDataManager = new REMDataManager();
            AdvancedREMDataManager = new AdvancedREMDataManager();
            MSGData = new MSGDataManager();
        }

        /// <summary>
        /// Builds the definition of the configuration listed in the configurations file.
        /// </summary>
        public FirmwareDefinition(FirmwareConfig firmwareConfig)
            : this(Specification.FirmwareSpecificationCollection.GetFirmwareSpecification(FindEntry(firmwareConfig)))
        {
        }

        /// <summary>
        /// Builds the definition on a loaded specification, with its base definition file
        /// switched on.
        /// </summary>
        public FirmwareDefinition(IFirmwareSpecification firmwareSpecification)
            : this()
        {
            if (firmwareSpecification == null)
                throw new ArgumentNullException("firmwareSpecification");

            SetSpecification(firmwareSpecification);
            BuildMemoryBlocks();
        }

        private void SetSpecification(IFirmwareSpecification firmwareSpecification)
        {
            FirmwareSpecification = firmwareSpecification;
            FirmwareConfig = firmwareSpecification.FirmwareConfigFileEntry;
            _validFirmwareFileMask = new List<string> { Specification.FirmwareSpecification.FileNameToUseForKey(firmwareSpecification.FirmwareConfigFileEntry.ParameterDefinitionFile) };
            _parameterValues = new ParameterValues(this);
        }

        private static FirmwareConfigFileEntry FindEntry(FirmwareConfig firmwareConfig)
        {
            if (firmwareConfig == null)
                throw new ArgumentNullException("firmwareConfig");
            FirmwareConfigFileEntry entry = firmwareConfig.FirmwareConfigFileEntry;
            if (entry == null)
                throw new FirmwareDefinitionException("Failed to locate ConfigFileEntry for Firmware Configuration:  " + firmwareConfig, firmwareConfig);
            return entry;
        }

        #region IFirmwareData

        public IFirmwareSpecification FirmwareSpecification { get; private set; }

        public FirmwareConfig FirmwareConfig { get; set; }

        public string Description { get; set; }

        public IParameterValues ParameterValues
        {
            get { return _parameterValues; }
        }

        public IMemoryBlockDataCollection MemoryBlockCollection
        {
            get { return _memoryBlocks; }
        }

        public MSGDataManager MSGData { get; private set; }

        public IREMDataManager REMDataManager { get; private set; }

        public IAdvancedREMDataManager AdvancedREMDataManager { get; private set; }

        public double GetMinValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return Definition(memType, paramId, channel).MinValue;
        }

        public double GetMaxValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return Definition(memType, paramId, channel).MaxValue;
        }

        public double GetDefaultValue(ParamSetType paramSetType, ParamIdentifier paramId, int channel)
        {
            IParamDefinition definition = FirmwareSpecification.GetParamDefinition(paramSetType, paramId, channel, _validFirmwareFileMask);
            if (definition == null)
                throw new ParamDefNotFoundException(paramSetType, paramId, channel);
            return definition.Default;
        }

        public double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, double value)
        {
            return _parameterValues.SetParamValue(memType, paramId, channel, value);
        }

        public double GetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return _parameterValues.GetParamValue(memType, paramId, channel);
        }

        public bool ParamExists(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return GetParamDefinition(memType, paramId, channel) != null;
        }

        public bool MemoryBlockExists(MemoryTypeID memType)
        {
            return FindMemoryBlock(memType) != null;
        }

        public IParamDefinition GetParamDefinition(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return FirmwareSpecification.GetParamDefinition(memType, paramId, channel, _validFirmwareFileMask);
        }

        public IParameterCollection GetParameterCollection(MemoryTypeID memType)
        {
            return FirmwareSpecification.GetParameterCollection(memType, _validFirmwareFileMask);
        }

        public IMemoryBlockSpecification FindMemoryBlock(MemoryTypeID memType)
        {
            return FirmwareSpecification.FindMemoryBlock(memType, _validFirmwareFileMask);
        }

        public List<MemoryTypeID> GetMemoryTypes()
        {
            return FirmwareSpecification.GetMemoryTypes(_validFirmwareFileMask);
        }

        public List<IParamMap> MemoryParamMap
        {
            get { return FirmwareSpecification.GetMemoryParamMap(_validFirmwareFileMask); }
        }

        public bool SyncWithMemory { get; set; }

        private IParamDefinition Definition(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            IParamDefinition definition = GetParamDefinition(memType, paramId, channel);
            if (definition == null)
                throw new ParamDefNotFoundException(memType, paramId, channel);
            return definition;
        }

        #endregion

        #region Memory blocks

        /// <summary>
        /// The memory block definitions, keyed by memory type.
        /// </summary>
        public MemoryBlockCollection MemoryBlocks
        {
            get { return _memoryBlocks; }
        }

        /// <summary>
        /// RAM block names and the names of the EEPROM blocks they are stored in.
        /// </summary>
        public Dictionary<string, string> RamEepromMap
        {
            get { return _ramEepromMap; }
        }

        /// <summary>
        /// The blocks that hold memory of their own (the blocks the parameters are stored in), in
        /// id order; reading or writing them moves all the data of the definition, the windows onto
        /// them included.
        /// </summary>
        public MemoryTypeID[] GetParameterMemoryBlocks()
        {
            return _blockOrder.Where(b => b.Allocated).Select(b => b.MemoryType).OrderBy(t => t).ToArray();
        }

        /// <summary>
        /// The blocks a full read or write of the definition moves: those of GetParameterMemoryBlocks.
        /// </summary>
        public MemoryTypeID[] GetCriticalMemoryBlocks()
        {
            return GetParameterMemoryBlocks();
        }

        /// <summary>
        /// Makes the blocks and parameter links that the switched-on definition files add. A
        /// window whose parent is not defined (yet) is left out.
        /// </summary>
        private void BuildMemoryBlocks()
        {
            Specification.FirmwareSpecification specification = FirmwareSpecification as Specification.FirmwareSpecification;
            List<IMemoryBlockSpecification> pending = GetMemoryTypes()
                .Select(t => FirmwareSpecification.FindMemoryBlockNOMASK(t))
                .Where(s => s != null && _memoryBlocks.Find(s.MemoryType) == null)
                .ToList();

            bool added = true;
            while (pending.Count > 0 && added)
            {
                added = false;
                foreach (IMemoryBlockSpecification blockSpecification in pending.ToList())
                {
                    if (!blockSpecification.Allocated && _memoryBlocks.Find(blockSpecification.ParentMemoryType) == null)
                        continue;
                    AddBlock(blockSpecification);
                    pending.Remove(blockSpecification);
                    added = true;
                }
            }

            foreach (KeyValuePair<MemoryTypeID, MemoryTypeID> pair in FirmwareSpecification.RamEepromSpecification)
            {
                string ram = MemoryBlockDefinition.GetMemoryTypeName(pair.Key);
                string eeprom = MemoryBlockDefinition.GetMemoryTypeName(pair.Value);
                if (ram != null && eeprom != null)
                    _ramEepromMap[ram] = eeprom;
            }

            foreach (MemoryBlockDefinition block in _blockOrder)
            {
                LinkParameters(block);
            }
        }

        private void AddBlock(IMemoryBlockSpecification blockSpecification)
        {
            MemoryBlockDefinition block = new MemoryBlockDefinition();
            block.MemoryName = blockSpecification.MemoryName;
            block.Length = blockSpecification.Length;
            block.BitsPerWord = blockSpecification.BitsPerWord;
            block.IsBigEndian = blockSpecification.IsBigEndian;
            block.BaseInstrumentAddress = blockSpecification.BaseInstrumentAddress;
            block.DeviceAddress = blockSpecification.DeviceAddress;
            block.VirtualAddress = blockSpecification.VirtualAddress;
            block.Description = blockSpecification.Description;
            block.MemoryGroup = blockSpecification.MemoryGroup;
            _memoryBlocks.Add(block);
            // A top-level block (parent None) allocates its buffer here; a window links to its parent.
            block.ParentMemoryType = blockSpecification.Allocated ? MemoryTypeID.None : blockSpecification.ParentMemoryType;
            block.DefinitionModified = false;
            block.MemoryBlockDataChanged += (sender, e) => Block_MemoryBlockDataChanged(block, e);
            _blockOrder.Add(block);
        }

        private void LinkParameters(MemoryBlockDefinition block)
        {
            IParameterCollection parameters = GetParameterCollection(block.MemoryType);
            if (parameters == null)
                return;

            List<IParamDefinition> registered;
            if (!_registeredParameters.TryGetValue(block.MemoryType, out registered))
            {
                registered = new List<IParamDefinition>();
                _registeredParameters.Add(block.MemoryType, registered);
            }

            foreach (IParamDefinition definition in parameters.ParameterDefinitionList.Where(d => !registered.Contains(d)))
            {
                registered.Add(definition);
                ParameterUpdater updater = new ParameterUpdater(this, block, definition);
                foreach (uint address in WordsOf(block, definition))
                {
                    block.SetMemoryBlockUpdater(address, updater);
                }
            }
        }

        // Word addresses the parameter's bits occupy in its block.
        private static IEnumerable<uint> WordsOf(MemoryBlockDefinition block, IParamDefinition definition)
        {
            ParamDefinition bitField = definition as ParamDefinition;
            int bits = bitField == null ? block.BitsPerWord : bitField.BitOffset + bitField.NumberOfBits;
            int words = Math.Max(1, (bits + block.BitsPerWord - 1) / block.BitsPerWord);
            for (int i = 0; i < words; i++)
            {
                yield return definition.BlockAddressPlusOffset + (uint)i;
            }
        }

        // Data written into a block: the parameters on the words it changed take their value from it.
        private void Block_MemoryBlockDataChanged(MemoryBlockDefinition block, MemoryBlockDataChangedEventArgs e)
        {
            List<IParamDefinition> parameters;
            if (_syncing || !_registeredParameters.TryGetValue(block.MemoryType, out parameters))
                return;

            _syncing = true;
            try
            {
                foreach (IParamDefinition definition in parameters)
                {
                    if (WordsOf(block, definition).Any(address => e.IsInRange((int)address)))
                        _parameterValues.SetValueFromMemoryData(block.MemoryType, block, definition);
                }
            }
            finally
            {
                _syncing = false;
            }
        }

        /// <summary>
        /// Writes a parameter that was set since the last sync into its bits before its word is
        /// read.
        /// </summary>
        private sealed class ParameterUpdater : IMemoryBlockUpdater
        {
            private readonly FirmwareDefinition _owner;
            private readonly MemoryBlockDefinition _block;
            private readonly IParamDefinition _definition;

            public ParameterUpdater(FirmwareDefinition owner, MemoryBlockDefinition block, IParamDefinition definition)
            {
                _owner = owner;
                _block = block;
                _definition = definition;
            }

            public void UpdateMyMemory()
            {
                if (_owner._syncing)
                    return;
                _owner._syncing = true;
                try
                {
                    _owner._parameterValues.GetValueAndMemoryWrite(_block.MemoryType, _block, _definition);
                }
                finally
                {
                    _owner._syncing = false;
                }
            }
        }

        #endregion

        #region Data changed events

        /// <summary>
        /// Holds back the data changed events of every memory block, so that data copied into
        /// several blocks is not decoded while it is half written.
        /// </summary>
        public void SuspendMemoryBlockDataChangedEvent()
        {
            foreach (MemoryBlockDefinition block in _blockOrder)
            {
                block.SuspendMemoryBlockDataChangedEvent();
            }
        }

        /// <summary>
        /// Lets the blocks raise their data changed events again, and raises one covering each
        /// whole block, since the events held back are not queued.
        /// </summary>
        public void ResumeMemoryBlockDataChangedEvent()
        {
            foreach (MemoryBlockDefinition block in _blockOrder)
            {
                block.ResumeMemoryBlockDataChangedEvent();
            }
            foreach (MemoryBlockDefinition block in _blockOrder)
            {
                block.FireDataChangedEvent(0, block.BufferLengthInWords);
            }
        }

        #endregion

        #region Definition files

        /// <summary>
        /// Switches on a further definition file (loading it into the specification if needed)
        /// and builds what it adds. Returns false when the file cannot be found.
        /// </summary>
        internal bool AppendToFirmwareDefinition(string fileName, string path)
        {
            string key = Specification.FirmwareSpecification.FileNameToUseForKey(fileName);
            if (_validFirmwareFileMask.Contains(key))
                return true;
            Specification.FirmwareSpecification specification = FirmwareSpecification as Specification.FirmwareSpecification;
            if (specification == null || !specification.AppendToFirmwareDefinition(fileName, path))
                return false;
            _validFirmwareFileMask.Add(key);
            BuildMemoryBlocks();
            return true;
        }

        #endregion

        #region Transactions

        private MemoryBlockCollection CloneBlocks()
        {
            MemoryBlockCollection clone = new MemoryBlockCollection();
            foreach (MemoryBlockDefinition block in _blockOrder)
            {
                block.AddTransactionCloneToCollection(clone);
            }
            return clone;
        }

        private MemoryBlockDefinition FindBlock(MemoryTypeID memType)
        {
            MemoryBlockDefinition block = _memoryBlocks.Find(memType);
            if (block == null)
                throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
                    "FirmwareDefinition: Memory block id not found: {0}", memType));
            return block;
        }

        /// <summary>
        /// Takes the data of the RAM blocks (and, for the non-volatile targets, of the EEPROM blocks
        /// they are stored in) as a write transaction, and marks that data as now held by the
        /// instrument. The transaction keeps the state from before, so a failed write can be
        /// undone with RestoreInstrumentStateGivenFailedTransaction.
        /// </summary>
        public IMemoryWriteTransaction CaptureWriteTransaction(MemoryTypeID[] ramBlocksToCapture, WriteTransactionTarget transactionTarget, bool forceWrite)
        {
            foreach (MemoryTypeID memType in ramBlocksToCapture)
            {
                FindBlock(memType);
                MemoryTypeID eeprom;
                if (transactionTarget == WriteTransactionTarget.VolatileCopiedToNonVolatile &&
                    FirmwareSpecification.RamEepromSpecification.TryGetValue(memType, out eeprom) && _memoryBlocks.Find(eeprom) != null)
                {
                    // The EEPROM block will hold what the RAM block holds once the instrument
                    // commits it.
                    _memoryBlocks.Copy(memType, eeprom);
                }
            }

            MemoryBlockCollection transactionBlocks = CloneBlocks();

            List<MemoryTypeID> written = new List<MemoryTypeID>();
            foreach (MemoryTypeID memType in ramBlocksToCapture)
            {
                MemoryBlockDefinition block = FindBlock(memType);
                if (transactionTarget != WriteTransactionTarget.NonVolatile)
                {
                    block.UpdateInstrumentState(0, (int)block.Length, forceWrite);
                    written.Add(memType);
                }
                MemoryTypeID eeprom;
                if (transactionTarget != WriteTransactionTarget.Volatile &&
                    FirmwareSpecification.RamEepromSpecification.TryGetValue(memType, out eeprom))
                {
                    MemoryBlockDefinition eepromBlock = _memoryBlocks.Find(eeprom);
                    if (eepromBlock != null)
                    {
                        eepromBlock.UpdateInstrumentState(0, (int)eepromBlock.Length, forceWrite);
                        if (transactionTarget == WriteTransactionTarget.NonVolatile)
                            written.Add(eeprom);
                    }
                }
            }

            return new MemoryBlockWriteTransaction(written.ToArray(), transactionBlocks,
                RamEepromPairs(), transactionTarget == WriteTransactionTarget.VolatileCopiedToNonVolatile);
        }

        /// <summary>
        /// Puts back the instrument copies a failed write transaction had replaced.
        /// </summary>
        public void RestoreInstrumentStateGivenFailedTransaction(IMemoryWriteTransaction failedTransaction)
        {
            MemoryBlockCollection saved = failedTransaction.MemoryBlocks;
            if (saved == null)
                return;
            foreach (MemoryBlockDefinition savedBlock in saved.Where(b => b.Allocated))
            {
                MemoryBlockDefinition block = _memoryBlocks.Find(savedBlock.MemoryID);
                if (block == null || !block.Allocated || block.Length != savedBlock.Length)
                    continue;
                int length = (int)savedBlock.Length;
                byte[] instrumentData = new byte[length];
                savedBlock.GetInstrumentDataRange(0, ref instrumentData, 0, length);
                block.SetInstrumentDataRange(0, instrumentData, 0, length);
                block.SetInstrumentKnownRange(savedBlock.GetInstrumentKnownRange(0, length), 0, length);
            }
        }

        /// <summary>
        /// A copy of the blocks for the programmer to read the instrument into; ApplyReadTransaction
        /// takes the blocks read back from it.
        /// </summary>
        public IMemoryReadTransaction CreateReadTransaction(MemoryTypeID[] blocksToRead, bool updateEEPROMState)
        {
            foreach (MemoryTypeID memType in blocksToRead)
            {
                FindBlock(memType);
            }
            return new MemoryBlockReadTransaction(blocksToRead, CloneBlocks(), RamEepromPairs(), updateEEPROMState);
        }

        /// <summary>
        /// Takes over the blocks a read transaction read: their data becomes the data and the
        /// instrument copy of these blocks, every location now known; with UpdateEEPROMState the
        /// EEPROM block of each RAM block read is given the same.
        /// </summary>
        public void ApplyReadTransaction(IMemoryReadTransaction memoryReadTransaction)
        {
            foreach (string name in memoryReadTransaction.BlocksRead)
            {
                MemoryBlockDefinition source = memoryReadTransaction.MemoryBlocks.Find(name);
                MemoryBlockDefinition destination = _memoryBlocks.Find(name);
                if (source == null || destination == null)
                    throw new EngineeringException("FirmwareDefinition.ApplyReadTransaction: Memory block not found: " + name);

                int length = (int)Math.Min(source.Length, destination.Length);
                byte[] data = new byte[length];
                source.GetDataRangeWithoutUpdate(0, ref data, 0, length);
                destination.SetDataRange(0, data, 0, length, true);

                string eeprom;
                if (memoryReadTransaction.UpdateEEPROMState && memoryReadTransaction.RamEepromMap.TryGetValue(name, out eeprom) &&
                    _memoryBlocks.Find(eeprom) != null)
                {
                    _memoryBlocks.Copy(name, eeprom, true);
                }
            }
        }

        private Dictionary<MemoryTypeID, MemoryTypeID> RamEepromPairs()
        {
            return FirmwareSpecification.RamEepromSpecification
                .Where(p => _memoryBlocks.Find(p.Key) != null && _memoryBlocks.Find(p.Value) != null)
                .ToDictionary(p => p.Key, p => p.Value);
        }

        #endregion
            #region Serialization

        private const int VersionField = 1;
        private const int Version = 1;
        private const int FirmwareConfigField = 2;
        private const int DefinitionFileField = 3;
        private const int MemoryBlockField = 4;
        private const int ParameterValuesField = 5;

        // Blocks go before the parameter values, so that restoring the blocks cannot overwrite
        // values that were set but not yet written into them.
        public int ComputeSize()
        {
            int size = CodedOutputStream.ComputeInt32Size(VersionField, Version)
                + CodedOutputStream.ComputeObjectSize(FirmwareConfigField, FirmwareConfig.Serializer);
            foreach (string key in _validFirmwareFileMask)
                size += CodedOutputStream.ComputeStringSize(DefinitionFileField, key);
            foreach (MemoryBlockDefinition block in _blockOrder.Where(b => b.Allocated))
                size += CodedOutputStream.ComputeObjectSize(MemoryBlockField, new BlockState(this, block));
            return size + CodedOutputStream.ComputeObjectSize(ParameterValuesField, _parameterValues);
        }

        public void Serialize(CodedOutputStream stream)
        {
            stream.WriteInt32(VersionField, Version);
            stream.WriteObject(FirmwareConfigField, FirmwareConfig.Serializer);
            foreach (string key in _validFirmwareFileMask)
                stream.WriteString(DefinitionFileField, key);
            foreach (MemoryBlockDefinition block in _blockOrder.Where(b => b.Allocated))
                stream.WriteObject(MemoryBlockField, new BlockState(this, block));
            stream.WriteObject(ParameterValuesField, _parameterValues);
        }

        public void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(DeserializeField);
        }

        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case VersionField:
                    if (stream.ReadInt32() != Version)
                        throw new System.Data.VersionNotFoundException("FirmwareDefinition.DeserializeField: Version Mismatch");
                    break;
                case FirmwareConfigField:
                    FirmwareConfig config = new FirmwareConfig();
                    stream.ReadObject(config.Serializer);
                    if (FirmwareSpecification == null)
                    {
                        SetSpecification(Specification.FirmwareSpecificationCollection.GetFirmwareSpecification(FindEntry(config)));
                        _validFirmwareFileMask.Clear();
                    }
                    break;
                case DefinitionFileField:
                    string key = stream.ReadString();
                    if (!_validFirmwareFileMask.Contains(key))
                        _validFirmwareFileMask.Add(key);
                    break;
                case MemoryBlockField:
                    EnsureBuilt();
                    stream.ReadObject(new BlockState(this, null));
                    break;
                case ParameterValuesField:
                    EnsureBuilt();
                    stream.ReadObject<IGpbSerializable>(_parameterValues);
                    break;
                default:
                    throw new EngineeringException("FirmwareDefinition: DeSerialization error.");
            }
        }

        public void EndDeserialize()
        {
            EnsureBuilt();
        }

        // A definition read back switches on the files it was saved with; the blocks are made
        // once the first of them is restored.
        private void EnsureBuilt()
        {
            if (_blockOrder.Count == 0 && FirmwareSpecification != null)
            {
                if (_validFirmwareFileMask.Count == 0)
                    _validFirmwareFileMask.Add(Specification.FirmwareSpecification.FileNameToUseForKey(FirmwareSpecification.FirmwareConfigFileEntry.ParameterDefinitionFile));
                Specification.FirmwareSpecification specification = FirmwareSpecification as Specification.FirmwareSpecification;
                if (specification != null)
                {
                    foreach (string key in _validFirmwareFileMask)
                        specification.AppendToFirmwareDefinition(key, null);
                }
                BuildMemoryBlocks();
            }
        }

        /// <summary>
        /// One top-level block: its data, the instrument's copy of it and which bytes of that copy
        /// are known.
        /// </summary>
        private sealed class BlockState : IGpbSerializable
        {
            private const int MemoryTypeField = 1;
            private const int DataField = 2;
            private const int InstrumentDataField = 3;
            private const int KnownField = 4;

            private readonly FirmwareDefinition _owner;
            private MemoryBlockDefinition _block;

            public BlockState(FirmwareDefinition owner, MemoryBlockDefinition block)
            {
                _owner = owner;
                _block = block;
            }

            private byte[] Data()
            {
                byte[] data = new byte[_block.Length];
                _block.GetDataRange(0, ref data, 0, data.Length);
                return data;
            }

            private byte[] InstrumentData()
            {
                byte[] data = new byte[_block.Length];
                _block.GetInstrumentDataRange(0, ref data, 0, data.Length);
                return data;
            }

            private byte[] Known()
            {
                System.Collections.BitArray known = _block.GetInstrumentKnownRange(0, (int)_block.Length);
                byte[] bytes = new byte[(known.Length + 7) / 8];
                known.CopyTo(bytes, 0);
                return bytes;
            }

            public int ComputeSize()
            {
                return CodedOutputStream.ComputeInt32Size(MemoryTypeField, _block.MemoryID)
                    + CodedOutputStream.ComputeBytesSize(DataField, Data())
                    + CodedOutputStream.ComputeBytesSize(InstrumentDataField, InstrumentData())
                    + CodedOutputStream.ComputeBytesSize(KnownField, Known());
            }

            public void Serialize(CodedOutputStream stream)
            {
                stream.WriteInt32(MemoryTypeField, _block.MemoryID);
                stream.WriteBytes(DataField, Data());
                stream.WriteBytes(InstrumentDataField, InstrumentData());
                stream.WriteBytes(KnownField, Known());
            }

            public void BeginDeserialize(CodedInputStream stream)
            {
                stream.BeginDeserialize(DeserializeField);
            }

            public void DeserializeField(int fieldNumber, CodedInputStream stream)
            {
                if (fieldNumber == MemoryTypeField)
                {
                    _block = _owner._memoryBlocks.Find(stream.ReadInt32());
                    if (_block == null)
                        throw new EngineeringException("FirmwareDefinition: DeSerialization error, unknown memory block.");
                    return;
                }
                if (_block == null)
                    throw new EngineeringException("FirmwareDefinition: DeSerialization error, block data before its type.");

                byte[] bytes = stream.ReadBytes();
                int length = Math.Min(bytes.Length, (int)_block.Length);
                switch (fieldNumber)
                {
                    case DataField:
                        // Restoring data is not a change of the parameters, which are restored after.
                        _owner._syncing = true;
                        try
                        {
                            _block.SetDataRange(0, bytes, 0, length, false);
                        }
                        finally
                        {
                            _owner._syncing = false;
                        }
                        break;
                    case InstrumentDataField:
                        _block.SetInstrumentDataRange(0, bytes, 0, length);
                        break;
                    case KnownField:
                        _block.SetInstrumentKnownRange(new System.Collections.BitArray(bytes), 0, (int)_block.Length);
                        break;
                    default:
                        throw new EngineeringException("FirmwareDefinition: DeSerialization error.");
                }
            }

            public void EndDeserialize()
            {
            }
        }

        #endregion
    }
}
