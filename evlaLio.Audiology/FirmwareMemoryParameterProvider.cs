/*
 * Chooses a register provider from the instrument's firmware platform and layers memory-footprint
 * operations on top of it. A footprint is loaded in two steps: a parent preset's parameters,
 * converted to the destination memory type, are written into the instrument, and then the
 * footprint is laid over that destination. The converted parent strings are cached per parent
 * memory type in two dictionaries, one for the custom memory and one for the RAM-active memory.
 * FindParentIndex reuses the custom-memory cache to match a serialization against each preset. The
 * register, streaming and notification members pass straight through to the provider picked in the
 * constructor.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using evlaLio.Common;

namespace evlaLio.Audiology
{
    public class FirmwareMemoryParameterProvider : IInstrumentRegisterProvider
    {
        /// <summary>
        /// Preset index of the custom memory. GetMemoryType maps 4 to PresetZZ_Default, and
        /// FindParentIndex skips this index when it searches for a parent.
        /// </summary>
        public static readonly int CustomMemoryIndex = 4;

        private IInstrumentRegisterProvider _instrumentRegisterProvider;

        private IAudiologyInstrument _audInst;

        /// <summary>
        /// Parent serializations already converted to the custom memory type, keyed by the parent's
        /// memory type. Each entry is filled on first use and then reused for the provider's
        /// lifetime, because nothing in this class removes entries.
        /// </summary>
        private Dictionary<MemoryTypeID, string> _cachedParentStrings;

        /// <summary>
        /// Works like _cachedParentStrings but holds strings converted to Preset6_RAMActive. It is
        /// kept separate because the same parent gives a different string for each target memory.
        /// </summary>
        private Dictionary<MemoryTypeID, string> _cachedParentStringsForRamActive;

        public FirmwareMemoryParameterProvider(IAudiologyInstrument instrument)
        {
            // The cast throws InvalidCastException for any instrument that is not an
            // HIAInstrument. Platforms numbered below TeslaFirmware get the Tatra provider and all
            // others get the Tesla provider, and that choice fixes the behaviour of every
            // forwarding member below.
            if (((Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument)instrument).FirmwareConfig.PlatformID < Constants.TeslaFirmware)
            {
                _instrumentRegisterProvider = new TatraInstrumentRegisterProvider();
            }
            else
            {
                _instrumentRegisterProvider = new TeslaInstrumentRegisterProvider();
            }
            _audInst = instrument;
            _cachedParentStrings = new Dictionary<MemoryTypeID, string>();
            _cachedParentStringsForRamActive = new Dictionary<MemoryTypeID, string>();
        }

        /// <summary>
        /// Encodes the contents of a memory into a compact string format.
        /// </summary>
        /// <param name="presetMemoryIndex"></param>
        /// <returns></returns>
        public string GetMemoryFootprint(int presetMemoryIndex)
        {
            // The register parameter map and channel count come from the provider chosen in the
            // constructor, so the footprint follows that platform's layout.
            return MemoryFootprint.Serialize(_audInst, GetMemoryType(presetMemoryIndex), this.RegisterParameters, MaxChannels);
        }

        /// <summary>
        /// Loads a footprint into the custom memory on top of its parent memory.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="parentIndex"></param>
        public void LoadFootprintInCustomMemory(string footprint, int parentIndex)
        {
            MemoryTypeID parentMemoryType = GetMemoryType(parentIndex);
            string parentMemorySerialization = string.Empty;
            EngineeringInstrument instrument = (EngineeringInstrument)(Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument)_audInst;
            // The parent is serialized and converted only the first time it is used. Later loads
            // with the same parent reuse the cached string, even if the parent memory has changed
            // on the instrument in the meantime.
            if (!_cachedParentStrings.ContainsKey(parentMemoryType))
            {
                _cachedParentStrings[parentMemoryType] = SerializeMemoryAndConvertToCustom(parentMemoryType);
            }
            parentMemorySerialization = _cachedParentStrings[parentMemoryType];
            // Writing the parent values first gives the custom memory a full baseline, and the
            // footprint applied afterwards overrides it. If these two steps were swapped, the
            // custom memory would end up equal to the parent.
            instrument.DeserializeParameters(parentMemorySerialization);
            MemoryFootprint.DeserializeFootprintAndLoadUpMemory(_audInst, GetMemoryType(CustomMemoryIndex), footprint);
        }

        private string SerializeMemoryAndConvertToCustom(MemoryTypeID memoryType)
        {
            string parentSerialization = ((EngineeringInstrument)(Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument)_audInst).SerializeParametersByMemoryType(memoryType);
            // The parent string is converted to the custom memory type, which lets
            // LoadFootprintInCustomMemory deserialize it as the custom memory's baseline and lets
            // FindParentIndex compare it with a converted footprint.
            return EngineeringInstrument.ConvertSerializationToMemoryType(GetMemoryType(CustomMemoryIndex), parentSerialization);
        }

        /// <summary>
        /// Loads a footprint into the register memory for auto streaming.
        /// </summary>
        /// <param name="footprint"></param>
        public void LoadFootprintInRegisterMemoryForAutoStream(string footprint)
        {
            // No parent baseline is written here. The footprint goes straight into the platform's
            // register memory through its parameter map, and then the provider adds its calculated
            // parameters.
            MemoryFootprint.DeserializeFootprintAndLoadRegisterMemory(_audInst, this.RegisterParameters, this.RegisterMemoryType, footprint);
            LoadCalculatedParametersInRegisterMemoryForAutoStream(_audInst);
        }

        private string SerializeMemoryAndConvertToRAMActive(MemoryTypeID memoryType)
        {
            string parentSerialization = ((EngineeringInstrument)(Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument)_audInst).SerializeParametersByMemoryType(memoryType);
            return EngineeringInstrument.ConvertSerializationToMemoryType(MemoryTypeID.Preset6_RAMActive, parentSerialization);
        }

        public void LoadFootprintInRAMActiveMemory(string footprint, int parentIndex)
        {
            MemoryTypeID parentMemoryType = GetMemoryType(parentIndex);
            string parentMemorySerialization = string.Empty;
            EngineeringInstrument instrument = (EngineeringInstrument)(Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument)_audInst;
            // This uses the same lazy caching and baseline-then-footprint order as
            // LoadFootprintInCustomMemory, but the target is always Preset6_RAMActive and it has
            // its own cache.
            if (!_cachedParentStringsForRamActive.ContainsKey(parentMemoryType))
            {
                _cachedParentStringsForRamActive[parentMemoryType] = SerializeMemoryAndConvertToRAMActive(parentMemoryType);
            }
            parentMemorySerialization = _cachedParentStringsForRamActive[parentMemoryType];
            instrument.DeserializeParameters(parentMemorySerialization);
            MemoryFootprint.DeserializeFootprintAndLoadUpMemory(_audInst, MemoryTypeID.Preset6_RAMActive, footprint);
        }

        public string GetCustomMemorySerializationForUndo()
        {
            // Returns the custom memory's current state so that a caller can hand it back to
            // RestorePreviousCustomMemory later.
            return ((EngineeringInstrument)(Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument)_audInst).SerializeParametersByMemoryType(GetMemoryType(CustomMemoryIndex));
        }

        /// <summary>
        /// Deserializes the string as given and expects the output of
        /// GetCustomMemorySerializationForUndo. Nothing here checks which memory the string belongs
        /// to.
        /// </summary>
        public void RestorePreviousCustomMemory(string serializedParameters)
        {
            ((EngineeringInstrument)(Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument)_audInst).DeserializeParameters(serializedParameters);
        }

        public int FindParentIndex(string footprint)
        {
            // The argument is treated as a full serialization and converted to the custom memory
            // type. That puts it in the same form as the cached parent strings, so a plain string
            // comparison can be used.
            string customMemorySerializedSubset = EngineeringInstrument.ConvertSerializationToMemoryType(GetMemoryType(CustomMemoryIndex), footprint);

            // Checks preset indexes 0 to 5, skipping the custom index, and fills the cache for
            // each index it visits. The first exact match wins: if indexes 0 and 1 differ and 2
            // matches, it returns 2 and never serializes indexes 3 and 5. If nothing matches, it
            // returns -1.
            for (int i = 0; i < 6; i++)
            {
                if (i != CustomMemoryIndex)
                {
                    MemoryTypeID memoryTypeID = GetMemoryType(i);

                    if (!_cachedParentStrings.ContainsKey(memoryTypeID))
                    {
                        _cachedParentStrings[memoryTypeID] = SerializeMemoryAndConvertToCustom(memoryTypeID);
                    }
                    string cachedParentSubset = _cachedParentStrings[memoryTypeID];

                    if (cachedParentSubset == customMemorySerializedSubset)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        public static MemoryTypeID GetMemoryType(int presetMemoryIndex)
        {
            // The mapping is not in numeric order: index 4 is PresetZZ_Default and index 5 is
            // Preset5_Default. Any other value, including a negative one, gives NotDefined.
            switch (presetMemoryIndex)
            {
                case 0:
                    return MemoryTypeID.Preset1_Default;
                case 1:
                    return MemoryTypeID.Preset2_Default;
                case 2:
                    return MemoryTypeID.Preset3_Default;
                case 3:
                    return MemoryTypeID.Preset4_Default;
                case 4:
                    return MemoryTypeID.PresetZZ_Default;
                case 5:
                    return MemoryTypeID.Preset5_Default;
                default:
                    return MemoryTypeID.NotDefined;
            }
        }

        /// <summary>
        /// From here on, every member forwards to the provider chosen in the constructor.
        /// </summary>
        public void LoadCalculatedParametersInRegisterMemoryForAutoStream(IAudiologyInstrument audInst)
        {
            _instrumentRegisterProvider.LoadCalculatedParametersInRegisterMemoryForAutoStream(audInst);
        }

        public int MaxChannels { get { return _instrumentRegisterProvider.MaxChannels; } }

        public MemoryTypeID RegisterMemoryType { get { return _instrumentRegisterProvider.RegisterMemoryType; } }

        public IEnumerable<RegisterMemoryParameterMap> RegisterParameters { get { return _instrumentRegisterProvider.RegisterParameters; } }

        public void EnableStreamParameters(IAudiologyInstrument audInst, double enable)
        {
            _instrumentRegisterProvider.EnableStreamParameters(audInst, enable);
        }

        public AutoStreamState AutoStreamEnabledState(IAudiologyInstrument audInst)
        {
            return _instrumentRegisterProvider.AutoStreamEnabledState(audInst);
        }

        public double PowerOnGainPercentage(IAudiologyInstrument audInst, int maxGattVolume)
        {
            return _instrumentRegisterProvider.PowerOnGainPercentage(audInst, maxGattVolume);
        }

        public void EnableANCSNotifications(IAudiologyInstrument audInst, bool enable)
        {
            _instrumentRegisterProvider.EnableANCSNotifications(audInst, enable);
        }

        public bool IsANCSNotificationsEnabled(IAudiologyInstrument audInst)
        {
            return _instrumentRegisterProvider.IsANCSNotificationsEnabled(audInst);
        }

        public string GetMemoryFootprintFromParameterComparison(IAudiologyInstrument audInst, int presetMemoryIndex, int parentMemoryIndex)
        {
            return _instrumentRegisterProvider.GetMemoryFootprintFromParameterComparison(audInst, presetMemoryIndex, parentMemoryIndex);
        }
    }
}
