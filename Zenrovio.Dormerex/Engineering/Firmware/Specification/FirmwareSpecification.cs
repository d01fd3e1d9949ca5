using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Engineering.Firmware.Specification
{
    /// <summary>
    /// The memory blocks and parameters of one firmware configuration, read from its definition
    /// files. A definition file is XML:
    /// <code>
    /// &lt;FirmwareDefinition&gt;
    ///   &lt;MemoryBlock Name="RAM_Memory1" Length="64" BitsPerWord="16" BigEndian="true"
    ///                Eeprom="EEPROM_Memory1" Parent="" BaseAddress="0" Group="" DeviceAddress="64"
    ///                VirtualAddress="0" Description="" /&gt;
    ///   &lt;Parameter Name="Gain" Memory="RAM_Memory1" Address="4" BitOffset="0" Bits="8"
    ///              Signed="true" Step="0.5" Offset="0" Min="-20" Max="20" Default="0"
    ///              ReadOnly="false" Dependents="" Channel="0" Channels="1" AddressStep="1" /&gt;
    /// &lt;/FirmwareDefinition&gt;
    /// </code>
    /// Names map to MemoryTypeID and ParamIdentifier members (and ParamIdentifierAcoustic members,
    /// whose ids the acoustic parameters are held under); other names get ids of their own.
    /// Channels repeats a parameter for that many channels from Channel on, AddressStep words
    /// apart. Eeprom names the block a RAM block is stored in. Every block and parameter
    /// remembers the key of its file, so that firmware data can hide files it has not switched on.
    /// </summary>
    public class FirmwareSpecification : IFirmwareSpecification
    {
        private readonly object _lock = new object();
        private readonly FirmwareConfigFileEntry _configFileEntry;
        private readonly string _definitionFolder;
        private readonly List<MemoryBlockSpecification> _blocks = new List<MemoryBlockSpecification>();
        private readonly Dictionary<MemoryTypeID, MemoryBlockSpecification> _blocksByType = new Dictionary<MemoryTypeID, MemoryBlockSpecification>();
        private readonly Dictionary<MemoryTypeID, List<ParamDefinition>> _parametersByMemory = new Dictionary<MemoryTypeID, List<ParamDefinition>>();
        private readonly Dictionary<ParameterKey, ParamDefinition> _parameters = new Dictionary<ParameterKey, ParamDefinition>();
        private readonly HashSet<string> _loadedKeys = new HashSet<string>();
        private readonly IMemoryBlockMap _ramEepromSpecification = new MemoryBlockMap();
        private readonly ParamTranslatorFactory _paramTranslatorFactory = new ParamTranslatorFactory();
        private readonly MaxStableGainCalculations _maxStableGainCalculations = new MaxStableGainCalculations();

        /// <summary>
        /// Loads the entry's parameter definition file from the engineering SDK configuration
        /// folder.
        /// </summary>
        public FirmwareSpecification(FirmwareConfigFileEntry configFileEntry)
            : this(configFileEntry, null)
        {
        }

        /// <summary>
        /// Loads the entry's parameter definition file from the given folder (the engineering
        /// SDK configuration folder when null); later appended files are looked for there too.
        /// </summary>
        public FirmwareSpecification(FirmwareConfigFileEntry configFileEntry, string definitionFolder)
        {
            _configFileEntry = configFileEntry;
            _definitionFolder = definitionFolder;
            if (configFileEntry == null || string.IsNullOrEmpty(configFileEntry.ParameterDefinitionFile))
                throw new FirmwareDefinitionException("FirmwareSpecification: no parameter definition file for the firmware configuration.", configFileEntry);
            if (!AppendToFirmwareDefinition(configFileEntry.ParameterDefinitionFile, definitionFolder))
                throw new FirmwareDefinitionException("FirmwareSpecification: parameter definition file not found: " + configFileEntry.ParameterDefinitionFile, configFileEntry);
        }

        /// <summary>
        /// The key of a definition file: its file name without folders, in upper case, so that a
        /// name and a path to the same file give one key.
        /// </summary>
        public static string FileNameToUseForKey(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;
            return Path.GetFileName(fileName.Replace('\\', '/')).ToUpperInvariant();
        }

        public FirmwareConfigFileEntry FirmwareConfigFileEntry
        {
            get { return _configFileEntry; }
        }

        public IMemoryBlockMap RamEepromSpecification
        {
            get { return _ramEepromSpecification; }
        }

        public ParamTranslatorFactory ParamTranslatorFactory
        {
            get { return _paramTranslatorFactory; }
        }

        public MaxStableGainCalculations MaxStableGainCalculations
        {
            get { return _maxStableGainCalculations; }
        }

        #region Loading

        /// <summary>
        /// Loads a further definition file (from path, else the folder given at construction,
        /// else the engineering SDK configuration folder). Returns true when it is loaded or was
        /// already, false when the file does not exist.
        /// </summary>
        internal bool AppendToFirmwareDefinition(string fileName, string path = null)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;

            string key = FileNameToUseForKey(fileName);
            string folder = path ?? _definitionFolder;
            string file = string.IsNullOrEmpty(folder) ? FirmwareConfigLoader.GetFWDefFile(fileName) : Path.Combine(folder, fileName);

            lock (_lock)
            {
                if (_loadedKeys.Contains(key))
                    return true;
                if (!File.Exists(file))
                {
                    // Keys are upper case, so a file named by its key is looked for by key.
                    string directory = Path.GetDirectoryName(file);
                    file = Directory.Exists(directory)
                        ? Directory.EnumerateFiles(directory).FirstOrDefault(f => FileNameToUseForKey(f) == key)
                        : null;
                    if (file == null)
                        return false;
                }

                XElement root = XDocument.Load(file).Root;
                foreach (XElement element in root.Elements("MemoryBlock"))
                {
                    AddBlock(ReadBlock(element, key), (string)element.Attribute("Eeprom"));
                }
                foreach (XElement element in root.Elements("Parameter"))
                {
                    foreach (ParamDefinition definition in ReadParameters(element, key))
                    {
                        AddParameter(definition);
                    }
                }
                _loadedKeys.Add(key);
                return true;
            }
        }

        private static MemoryBlockSpecification ReadBlock(XElement element, string key)
        {
            string name = RequiredAttribute(element, "Name");
            MemoryBlockSpecification block = new MemoryBlockSpecification();
            block.MemoryName = name;
            block.MemoryType = (MemoryTypeID)MemoryTypeIDStrings.Instance.AddStringIfNeeded(name);
            block.Length = ReadUInt(element, "Length", 0);
            block.BitsPerWord = (int)ReadUInt(element, "BitsPerWord", 16);
            block.IsBigEndian = ReadBool(element, "BigEndian", true);
            block.BaseInstrumentAddress = ReadUInt(element, "BaseAddress", 0);
            block.DeviceAddress = ReadUInt(element, "DeviceAddress", 64);
            block.VirtualAddress = ReadUInt(element, "VirtualAddress", 0);
            block.Description = (string)element.Attribute("Description") ?? string.Empty;
            string group = (string)element.Attribute("Group");
            block.MemoryGroup = string.IsNullOrEmpty(group) ? MemoryGroupID.None : (MemoryGroupID)MemoryGroupIDStrings.Instance.AddStringIfNeeded(group);
            string parent = (string)element.Attribute("Parent");
            block.ParentMemoryType = string.IsNullOrEmpty(parent) ? MemoryTypeID.NotDefined : (MemoryTypeID)MemoryTypeIDStrings.Instance.AddStringIfNeeded(parent);
            block.SourceKey = key;
            return block;
        }

        private static IEnumerable<ParamDefinition> ReadParameters(XElement element, string key)
        {
            string name = RequiredAttribute(element, "Name");
            string memory = RequiredAttribute(element, "Memory");
            ParamIdentifier paramId = (ParamIdentifier)ParameterIdForName(name);
            MemoryTypeID memType = (MemoryTypeID)MemoryTypeIDStrings.Instance.AddStringIfNeeded(memory);
            uint firstChannel = ReadUInt(element, "Channel", 0);
            uint channels = ReadUInt(element, "Channels", 1);
            uint addressStep = ReadUInt(element, "AddressStep", 1);
            uint address = ReadUInt(element, "Address", 0);

            string dependentNames = (string)element.Attribute("Dependents");
            int[] dependents = string.IsNullOrEmpty(dependentNames) ? null :
                dependentNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(n => ParamDefinition.GetParameterIdForName(n.Trim())).ToArray();

            for (uint i = 0; i < channels; i++)
            {
                ParamDefinition definition = new ParamDefinition();
                definition.ParameterIdentifier = paramId;
                definition.ParameterName = name;
                definition.MemoryType = memType;
                definition.Channel = firstChannel + i;
                definition.BlockAddressPlusOffset = address + i * addressStep;
                definition.BitOffset = (int)ReadUInt(element, "BitOffset", 0);
                definition.NumberOfBits = (int)ReadUInt(element, "Bits", 16);
                definition.Signed = ReadBool(element, "Signed", false);
                definition.StepSize = ReadDouble(element, "Step", 1.0);
                definition.Offset = ReadDouble(element, "Offset", 0.0);
                definition.MinValue = ReadDouble(element, "Min", 0.0);
                definition.MaxValue = ReadDouble(element, "Max", 0.0);
                definition.Default = ReadDouble(element, "Default", definition.MinValue);
                definition.ReadOnly = ReadBool(element, "ReadOnly", false);
                definition.Dependents = dependents;
                definition.SourceKey = key;
                yield return definition;
            }
        }

        // An acoustic parameter is held in the firmware parameter of the same id (see
        // AcousticParameterTranslator), so a name of ParamIdentifierAcoustic that ParamIdentifier
        // lacks stands for that id.
        private static int ParameterIdForName(string name)
        {
            ParamIdentifierAcoustic acoustic;
            if (!Enum.IsDefined(typeof(ParamIdentifier), name) && Enum.TryParse(name, false, out acoustic) && Enum.IsDefined(typeof(ParamIdentifierAcoustic), acoustic))
                return (int)acoustic;
            return ParamDefinition.GetParameterIdForName(name);
        }

        // A block defined again by a later file replaces the earlier definition.
        private void AddBlock(MemoryBlockSpecification block, string eepromName)
        {
            MemoryBlockSpecification previous;
            if (_blocksByType.TryGetValue(block.MemoryType, out previous))
                _blocks.Remove(previous);
            _blocks.Add(block);
            _blocksByType[block.MemoryType] = block;
            if (!string.IsNullOrEmpty(eepromName))
                _ramEepromSpecification[block.MemoryType] = (MemoryTypeID)MemoryTypeIDStrings.Instance.AddStringIfNeeded(eepromName);
        }

        private void AddParameter(ParamDefinition definition)
        {
            ParameterKey key = new ParameterKey(definition.MemoryType, definition.ParameterIdentifier, definition.Channel);
            List<ParamDefinition> list;
            if (!_parametersByMemory.TryGetValue(definition.MemoryType, out list))
            {
                list = new List<ParamDefinition>();
                _parametersByMemory.Add(definition.MemoryType, list);
            }
            ParamDefinition previous;
            if (_parameters.TryGetValue(key, out previous))
                list.Remove(previous);
            list.Add(definition);
            _parameters[key] = definition;
        }

        private static string RequiredAttribute(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            if (string.IsNullOrEmpty(value))
                throw new FirmwareDefinitionException(string.Format(CultureInfo.InvariantCulture, "Firmware definition: {0} without {1}.", element.Name, name));
            return value;
        }

        private static uint ReadUInt(XElement element, string name, uint defaultValue)
        {
            string value = (string)element.Attribute(name);
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return uint.Parse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return uint.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static double ReadDouble(XElement element, string name, double defaultValue)
        {
            string value = (string)element.Attribute(name);
            return string.IsNullOrEmpty(value) ? defaultValue : double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static bool ReadBool(XElement element, string name, bool defaultValue)
        {
            string value = (string)element.Attribute(name);
            return string.IsNullOrEmpty(value) ? defaultValue : bool.Parse(value);
        }

        #endregion

        #region Lookups

        // A null mask hides nothing.
        private static bool Visible(string sourceKey, List<string> mask)
        {
            return mask == null || mask.Contains(sourceKey);
        }

        public IParamDefinition GetParamDefinition(MemoryTypeID memType, ParamIdentifier paramId, int channel, List<string> mask)
        {
            ParamDefinition definition = Find(memType, paramId, channel);
            return (definition != null && Visible(definition.SourceKey, mask)) ? definition : null;
        }

        /// <summary>
        /// ALL finds the parameter in whichever memory block holds it first, in definition order.
        /// </summary>
        public IParamDefinition GetParamDefinition(ParamSetType paramSetType, ParamIdentifier paramId, int channel, List<string> mask)
        {
            lock (_lock)
            {
                foreach (MemoryBlockSpecification block in _blocks)
                {
                    IParamDefinition definition = GetParamDefinition(block.MemoryType, paramId, channel, mask);
                    if (definition != null)
                        return definition;
                }
                return null;
            }
        }

        public IParamDefinition GetParamDefinitionNOMASK(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return Find(memType, paramId, channel);
        }

        private ParamDefinition Find(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            if (channel < 0)
                return null;
            ParamDefinition definition;
            lock (_lock)
            {
                _parameters.TryGetValue(new ParameterKey(memType, paramId, (uint)channel), out definition);
            }
            return definition;
        }

        /// <summary>
        /// Null when no visible parameter lives in the block.
        /// </summary>
        public IParameterCollection GetParameterCollection(MemoryTypeID memType, List<string> mask)
        {
            lock (_lock)
            {
                List<ParamDefinition> list;
                if (!_parametersByMemory.TryGetValue(memType, out list))
                    return null;
                List<IParamDefinition> visible = list.Where(p => Visible(p.SourceKey, mask)).Cast<IParamDefinition>().ToList();
                return visible.Count == 0 ? null : new ParameterCollection(memType, visible);
            }
        }

        public IMemoryBlockSpecification FindMemoryBlock(MemoryTypeID memType, List<string> mask)
        {
            MemoryBlockSpecification block = (MemoryBlockSpecification)FindMemoryBlockNOMASK(memType);
            return (block != null && Visible(block.SourceKey, mask)) ? block : null;
        }

        public IMemoryBlockSpecification FindMemoryBlockNOMASK(MemoryTypeID memType)
        {
            MemoryBlockSpecification block;
            lock (_lock)
            {
                _blocksByType.TryGetValue(memType, out block);
            }
            return block;
        }

        public List<MemoryTypeID> GetMemoryTypes(List<string> mask)
        {
            lock (_lock)
            {
                return _blocks.Where(b => Visible(b.SourceKey, mask)).Select(b => b.MemoryType).ToList();
            }
        }

        public List<IParamMap> GetMemoryParamMap(List<string> mask)
        {
            lock (_lock)
            {
                return _blocks.Where(b => _parametersByMemory.ContainsKey(b.MemoryType))
                    .SelectMany(b => _parametersByMemory[b.MemoryType])
                    .Where(p => Visible(p.SourceKey, mask))
                    .Cast<IParamMap>().ToList();
            }
        }

        public double GetParameterStepSize(MemoryTypeID memType, ParamIdentifier paramId, int channel = 0)
        {
            ParamDefinition definition = Find(memType, paramId, channel);
            if (definition == null)
                throw new ParamDefNotFoundException(memType, paramId, channel);
            return definition.StepSize == 0 ? 1.0 : definition.StepSize;
        }

        /// <summary>
        /// The parameters of the blocks that are windows onto memType whose bits lie (at least
        /// partly) in the given byte range of memType, grouped by the window they belong to.
        /// </summary>
        internal Dictionary<MemoryTypeID, List<ParameterKey>> ReturnParameterKeysFor(MemoryTypeID memType, int byteOffset, int length, List<string> mask)
        {
            Dictionary<MemoryTypeID, List<ParameterKey>> result = new Dictionary<MemoryTypeID, List<ParameterKey>>();
            MemoryBlockSpecification parent = (MemoryBlockSpecification)FindMemoryBlockNOMASK(memType);
            if (parent == null)
                return result;

            lock (_lock)
            {
                foreach (MemoryBlockSpecification child in _blocks.Where(b => b.ParentMemoryType == memType && Visible(b.SourceKey, mask)))
                {
                    List<ParamDefinition> parameters;
                    if (!_parametersByMemory.TryGetValue(child.MemoryType, out parameters))
                        continue;

                    // Same placement as a window: the child's base converted by the parent, plus
                    // the child's own byte offset.
                    long childStart = parent.CalcByteAddress(child.BaseInstrumentAddress);
                    foreach (ParamDefinition parameter in parameters.Where(p => Visible(p.SourceKey, mask)))
                    {
                        int words = (parameter.BitOffset + parameter.NumberOfBits + child.BitsPerWord - 1) / child.BitsPerWord;
                        long start = childStart + (parameter.BlockAddressPlusOffset * child.BitsPerWord) / 8;
                        long end = childStart + ((parameter.BlockAddressPlusOffset + words) * child.BitsPerWord + 7) / 8;
                        if (start < byteOffset + length && end > byteOffset)
                        {
                            List<ParameterKey> keys;
                            if (!result.TryGetValue(child.MemoryType, out keys))
                            {
                                keys = new List<ParameterKey>();
                                result.Add(child.MemoryType, keys);
                            }
                            keys.Add(new ParameterKey(parameter.MemoryType, parameter.ParameterIdentifier, parameter.Channel));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// All block layouts, parents before the windows onto them when the files define them so.
        /// </summary>
        internal IEnumerable<MemoryBlockSpecification> MemoryBlocks(List<string> mask)
        {
            lock (_lock)
            {
                return _blocks.Where(b => Visible(b.SourceKey, mask)).ToList();
            }
        }

        #endregion
    }
}
