/*
 * Adapts the shared HIA instrument to one hardware platform. Every parameter read or write goes
 * through translation hooks before reaching the base class. These hooks rename some subjective
 * parameters, reject parameters listed as unavailable for a memory block, and redirect logical
 * memory blocks to the physical block the firmware uses, including picking the active wireless
 * block from an index read at run time. Serialization runs one fixed sequence of section calls
 * against an XML, binary or object serializer. Deserialization picks an XML, compatible-firmware
 * or binary reader from the data's first byte and the two firmware configurations, then reads its
 * own fixed sequence. Test mode, manufacturing defaults, beep-tone synchronisation across
 * memories, data-log construction and calibration queries all sit on the same parameter accessors,
 * and gain movements recorded during an adjustment transaction are held in two fields until the
 * transaction ends.
 */
using Zenrovio.Framework;
using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.FeatureNotification;
using Zenrovio.Dormerex.Audiology.Feature;
using Zenrovio.Dormerex.Audiology.Feature.Diagnostics;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices;
using Zenrovio.Dormerex.Audiology.Instrument.ProviderInterfaces;
using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Feature;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Serialization;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Tatra instrument implementation
    /// </summary>
    /// <remarks>This class manages setting and retrieving data from an
    /// instrument built for the Tatra100 platform.</remarks>
    public class TatraInstrument : HIAInstrument
    {
        #region Enum

        /// <summary>
        /// Bit flags that select which beep-tone settings SyncMemoryChangeAndTelephoneBeepTones
        /// rewrites. Callers combine them; for example BeepTonesLevel | MemoryChangeBeepTones (2 |
        /// 4 = 6) syncs only the memory-change level and leaves enable and frequency untouched.
        /// </summary>
        [Flags]
        internal enum BeepToneParamsToSync
        {
            BeepTonesEnabled = 1,
            BeepTonesLevel = 2,
            MemoryChangeBeepTones = 4,
            TelephoneBeepTones = 8,
            BeepTonesFrequency = 16,
            /// <summary>
            /// 0xff sets all five named bits (1 through 16) plus three unnamed higher bits, so
            /// every flag test in the sync code passes for All.
            /// </summary>
            All = 0xff,
        }

        #endregion

        /// <summary>
        /// Holds the log built by ConstructDataLog or adopted by AttachDataLogToInstrument;
        /// GetDataLog hands it back and it stays null until one of those two has run.
        /// </summary>
        protected IDataLog m_dataLog;

        #region Constructors

        /// <summary>
        /// Protected constructor for basic construction.
        /// </summary>
        /// <param name="definition">Audiology instrument definition.</param>
        protected internal TatraInstrument(
            AudiologyInstrumentDefinition definition) : base(definition)
        {
            // Zero crossover frequencies at this level; OnSetCrossoversToDefaults is also empty
            // here, so this class itself defines no crossover defaults.
            this.m_maximumCrossoverFreqs = 0;

            // The service is registered as a lambda, so a TatraE2EMemoryEnvironmentSyncService is
            // constructed whenever the factory invokes it rather than here in the constructor.
            this.instrumentServiceFactory.Add<IE2EMemoryEnvironmentSyncService>(
                () => new TatraE2EMemoryEnvironmentSyncService());
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the feature builder interface.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public ITatraFeatureBuilder FeatureBuilder { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Base resources are released first, then the feature builder; FeatureBuilder is only
        /// disposed when one was assigned, so an instrument built without a builder disposes
        /// cleanly.
        /// </summary>
        protected override void ChildDispose()
        {
            base.ChildDispose();
            if (FeatureBuilder != null)
            {
                FeatureBuilder.Dispose();
            }
        }

        /// <summary>
        /// True only when parameter 9049 of block 551 exists and reads exactly 1.0, and the style
        /// is not one of the overridden cases below; a missing parameter or any other stored value
        /// gives false.
        /// </summary>
        public override bool RechargeableBatteryInserted
        {
            get
            {
                bool isBatteryInserted = false;
                if (m_engineeringInstrument.FirmwareData.ParamExists((MemoryTypeID)551, (ParamIdentifier)9049, 0))
                {
                    isBatteryInserted = GetParamValue((MemoryTypeID)551, (ParamIdentifier)9049, 0) == 1.0;

                    // A BTE13S is forced to false unless its circuit supports one of the three
                    // BTE103 circuit features, in which case the stored flag stands.
                    if (Definition.AudiologyInstrumentConfig.Style == Style.BTE13S && (!Definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.BTE103S)
                        && !Definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.BTE103P)
                        && !Definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.BTE103SP)))
                    {
                        //Need to view a 13S's MDA differently only in case
                        //of AlpR1_1 Definition, that has a BTE103S circuit def
                        isBatteryInserted = false;
                    }
                    else if (Definition.AudiologyInstrumentConfig.Style == Style.RITE41
                        || Definition.AudiologyInstrumentConfig.Style == Style.RITE42
                        || Definition.AudiologyInstrumentConfig.Style == Style.MedBoneMMT)
                    {
                        //Need to view a Koala's MDA differently
                        //Need to view a MedBone's MDA differently
                        isBatteryInserted = false;
                    }

                    if (m_engineeringInstrument.FirmwareData.ParamExists((MemoryTypeID)521, (ParamIdentifier)16, 0))
                    {
                        //Reserved to be used to determine Battery Use in Lyon and later instruments.
                        GetParamValue((MemoryTypeID)521, (ParamIdentifier)16, 0);
                    }
                }
                return isBatteryInserted;
            }
        }

        /// <summary>
        /// Uses the same style overrides as RechargeableBatteryInserted, but on BatteryState.
        /// BatteryVoltage starts as NaN and is filled only when both BatteryState and
        /// BatteryVoltage exist in their blocks, so firmware without BatteryState reports NaN even
        /// if a voltage is stored.
        /// </summary>
        public override bool HighVoltageDetect(
            out double BatteryVoltage)
        {
            bool isHighVoltageBatteryInserted = false;
            // NaN rather than 0 marks "no reading", so callers can tell a missing voltage from a
            // measured one.
            BatteryVoltage = double.NaN;

            if (m_engineeringInstrument.FirmwareData.ParamExists((MemoryTypeID)551, ParamIdentifier.BatteryState, 0))
            {
                isHighVoltageBatteryInserted = GetParamValue((MemoryTypeID)551, ParamIdentifier.BatteryState, 0) == 1.0;

                if (Definition.AudiologyInstrumentConfig.Style == Style.BTE13S && (!Definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.BTE103S)
                    && !Definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.BTE103P)
                    && !Definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.BTE103SP)))
                {
                    //Need to view a 13S's MDA differently only in case
                    //of AlpR1_1 Definition, that has a BTE103S circuit def
                    isHighVoltageBatteryInserted = false;
                }
                else if (Definition.AudiologyInstrumentConfig.Style == Style.RITE41
                    || Definition.AudiologyInstrumentConfig.Style == Style.RITE42
                    || Definition.AudiologyInstrumentConfig.Style == Style.MedBoneMMT)
                {
                    //Need to view a Koala's MDA differently
                    //Need to view a MedBone's MDA differently
                    isHighVoltageBatteryInserted = false;
                }

                // The voltage is read whatever the style overrides decided, so a RITE41 can report
                // a voltage while returning false.
                if (m_engineeringInstrument.FirmwareData.ParamExists((MemoryTypeID)521, ParamIdentifier.BatteryVoltage, 0))
                {
                    //These are layered features that Produce different voltages dynamically.
                    //Reserved to be used to determine batteryVoltage in All instruments.
                    BatteryVoltage = GetParamValue((MemoryTypeID)521, ParamIdentifier.BatteryVoltage, 0);
                }
            }
            return isHighVoltageBatteryInserted;
        }


        /// <summary>
        /// Backed by ChangeableBatteryFlag in block 551. The getter is true only for exactly 1.0,
        /// and both accessors do nothing when the parameter is absent, so a set on firmware without
        /// it is dropped without error.
        /// </summary>
        public override bool RechargeableBatteryHasBeenUsed
        {
            get
            {
                bool batteryHasBeenUsed = false;

                if (m_engineeringInstrument.FirmwareData.ParamExists((MemoryTypeID)551, ParamIdentifier.ChangeableBatteryFlag, 0))
                {
                    batteryHasBeenUsed = GetParamValue((MemoryTypeID)551, ParamIdentifier.ChangeableBatteryFlag, 0) == 1.0;
                }
                return batteryHasBeenUsed;
            }
            set
            {
                if (m_engineeringInstrument.FirmwareData.ParamExists((MemoryTypeID)551, ParamIdentifier.ChangeableBatteryFlag, 0))
                {
                    // The boolean is stored as 1.0 or 0.0, matching the exact 1.0 comparison in
                    // the getter.
                    double actualValueToSave = value ? 1.0 : 0.0;
                    SetParamValue((MemoryTypeID)551, ParamIdentifier.ChangeableBatteryFlag, actualValueToSave);
                }
            }
        }

        #region Serialization

        /// <summary>
        /// Platform ID 5 selects the first FFU post-processor file; every other platform ID falls
        /// through to the second, so a new platform ID gets the second file unless this test
        /// changes.
        /// </summary>
        protected override string GetFFUPostProcessingFilename()
        {
            if (this.EngineeringInstrument.FirmwareData.FirmwareConfig.PlatformID == 5)
                return Path.Combine(SDKAppSettings.GetProgramDataDataUnitsPath(), @"FFU-Tatra1\Current\Tatra1FFUPostProcessor.xml");
            else
                return Path.Combine(SDKAppSettings.GetProgramDataDataUnitsPath(), @"FFU-Tatra2\Current\Tatra2FFUPostProcessor.xml");
        }

        /// <summary>
        /// Builds the helper that serializers and deserializers use for the wireless blocks. The
        /// RAM_CM3EEPROMInformation block-index parameter passed here is the same one GetMemoryType
        /// reads to choose between the two wireless information blocks. It is virtual, so a
        /// subclass can point at other blocks.
        /// </summary>
        protected virtual SerializationHelper GetSerializationHelper()
        {
            return new SerializationHelper(
                MemoryTypeID.RAM_CM3EEPROMInformation,
                ParamIdentifier.CM3_BTWirelessConfigurationBlockIndex,
                MemoryTypeID.EEPROM_WirelessInformation1,
                MemoryTypeID.EEPROM_WirelessInformation2);
        }

        /// <summary>
        /// Only an engineering instrument backed by a concrete FirmwareData gets the compact binary
        /// form (type 1). Any other firmware data source uses the base undo format, and
        /// ReserializeForUndo later tells the two apart by the first byte.
        /// </summary>
        public override byte[] SerializeForUndo()
        {
            if (this.m_engineeringInstrument.FirmwareData is FirmwareData)
            {
                return SerializeGPB((SerializationType)1);
            }
            else
            {
                return base.SerializeForUndo();
            }
        }

        /// <summary>
        /// Reserialize the Undo serialized for current instrument
        /// </summary>
        /// <param name="serializedData">Undo serialized object</param>
        /// <returns>Re-Undo Serialized object</returns>
        public override byte[] ReserializeForUndo(byte[] serializedData)
        {
            // A first byte other than '<' marks the binary form written by SerializeForUndo; XML
            // undo data begins with '<' and is left to the base.
            if (Encoding.ASCII.GetString(serializedData, 0, 1) != "<")
            {
                return Reserialize(serializedData, (SerializationType)1);
            }
            else
            {
                return base.ReserializeForUndo(serializedData);
            }
        }

        /// <summary>
        /// Rebuilds a binary blob against this instrument: the deserializer first swaps in memory
        /// or model sections where they are valid, then writes everything back out in the same
        /// serialization type.
        /// </summary>
        private byte[] Reserialize(byte[] serializedData, SerializationType serializationType)
        {
            FastTatraInstrumentDeserializer deserializer = new FastTatraInstrumentDeserializer(this, this.GetSerializationHelper(), serializedData, serializationType);
            deserializer.ReplaceMemorysOrModelIfValid();
            return deserializer.Reserialize();
        }

        public override object Clone()
        {
            // An instrument backed by a FirmwareDefinition uses the base clone. Otherwise the copy
            // is made by a binary round trip in type 0 through
            // AudiologyInstrumentBuilder.Deserialize.
            if (this.EngineeringInstrument.FirmwareData is FirmwareDefinition)
            {
                //this is not an ad hoc instrument built by firmware
                return base.Clone();
            }
            else
            {
                //if ad hoc instrument was built for firmware
                return AudiologyInstrumentBuilder.Deserialize(this.SerializeGPB((SerializationType)0));
            }
        }

        /// <summary>
        /// Binary path: the serializer is filled by the shared section sequence in
        /// PopulateSerializer, then emits its bytes in one call.
        /// </summary>
        private byte[] SerializeGPB(SerializationType serializationType)
        {
            FastTatraInstrumentSerializer serializer = new FastTatraInstrumentSerializer(this, serializationType);
            this.PopulateSerializer(serializer, serializationType);
            return serializer.SerializePopulatedData();
        }

        /// <summary>
        /// Maps the undo flag onto serialization types: false gives type 0, and true gives type 1,
        /// which also strips the undo-excluded parameters in Serialize(SerializationType).
        /// </summary>
        protected override string Serialize(bool serializingFromUndo)
        {
            if (!serializingFromUndo)
            {
                return Serialize((SerializationType)0);
            }
            else
            {
                return Serialize((SerializationType)1);
            }
        }

        public override string Serialize(Instrument.SerializationType serializationType)
        {
            // The XML serializer gets the same wireless-block helper as the other serializers, so
            // all three formats resolve wireless blocks the same way.
            XmlTatraInstrumentSerializer serializer = new XmlTatraInstrumentSerializer(this, this.GetSerializationHelper());
            this.PopulateSerializer(serializer, serializationType);
            string serializedData = serializer.Xml;
            // For undo (type 1), the AudioSyncThresholdRatio and BtAppFeatureConfigurationPolicy
            // elements are cut from the XML, so the undo data carries no values for them.
            if (serializationType == (SerializationType)1)
            {
                return RemoveParametersToBeExcludedDuringAnUndo(serializedData);
            }
            return serializedData;
        }

        /// <summary>
        /// The object form always uses type 1, so its fitting MDA and model sections carry the undo
        /// flag.
        /// </summary>
        public override object SerializeAsObject()
        {
            ObjectTatraInstrumentSerializer serializer = new ObjectTatraInstrumentSerializer(this, this.GetSerializationHelper());
            this.PopulateSerializer(serializer, (SerializationType)1);
            return serializer.SerializationObject;
        }

        /// <summary>
        /// The whole read runs inside one adjustment change transaction. Because skipAidIsKingData
        /// is true, firmware version, identity MDA and self diagnostics are not read from the
        /// object.
        /// </summary>
        public override void DeserializeObject(object serializedObject)
        {
            TatraSerializationObject xmlObject = serializedObject as TatraSerializationObject;
            ObjectTatraInstrumentDeserializer deserializer = new ObjectTatraInstrumentDeserializer(this, this.GetSerializationHelper(), xmlObject);
            using (this.BeginAdjustmentChangeTransaction())
            {
                OnDeserializeInto(deserializer, skipAidIsKingData: true);
            }
        }

        /// <summary>
        /// This is the single section order shared by the XML, binary and object serializers.
        /// DeserializeDataWithNoMDAsInto reads sections in its own order, so a new section has to
        /// be added in both places. Optional sections are written only when the definition supports
        /// the feature, the adjustment exists, or the memory block is valid to serialize.
        /// </summary>
        private void PopulateSerializer(ITatraInstrumentSerializer serializer, SerializationType serializationType)
        {
            serializer.SerializeInstrumentBuilderInputs();
            serializer.SerializeAudiologyIdentity();
            serializer.SerializeFirmwareConfig();
            serializer.SerializeFirmwareVersion();
            // Type 1 (undo) reaches the fitting MDA section and the model section as a boolean
            // flag; no other section varies with the type.
            serializer.SerializeFittingMda(serializationType == (SerializationType)1);
            serializer.SerializeMicAndRecvrCalibExtensionData();
            // Wireless and Bluetooth sections depend on definition features, so an instrument
            // without them produces data with those sections absent.
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.SurfWireless))
            {
                serializer.SerializeSurfWirelessConfiguration();
            }
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
            {
                serializer.SerializeBluetoothBlocks();
            }
            serializer.SerializeReceiverLinearity();
            serializer.SerializeFirmwareFeatureVersions();
            // Each memory block is written only when IsMemoryBlockValidToSerialize allows it, so
            // the serialized data can hold any subset of the six memories.
            if (IsMemoryBlockValidToSerialize(SerializationMemoryBlock.Memory1))
            {
                serializer.SerializeMemory1();
            }
            if (IsMemoryBlockValidToSerialize(SerializationMemoryBlock.Memory2))
            {
                serializer.SerializeMemory2();
            }
            if (IsMemoryBlockValidToSerialize(SerializationMemoryBlock.Memory3))
            {
                serializer.SerializeMemory3();
            }
            if (IsMemoryBlockValidToSerialize(SerializationMemoryBlock.Memory4))
            {
                serializer.SerializeMemory4();
            }
            // Memory5 has an extra condition: a memory must also exist at index 4, which the other
            // memory blocks do not check.
            if (IsMemoryBlockValidToSerialize(SerializationMemoryBlock.Memory5) && this.GetMemory(4) != null)
            {
                serializer.SerializeMemory5();
            }
            if (IsMemoryBlockValidToSerialize(SerializationMemoryBlock.Memory6))
            {
                serializer.SerializeMemory6();
            }
            // Self-learning state through linked memories and the data log are always written,
            // with no feature checks.
            serializer.SerializeSelfLearningStates();
            serializer.SerializeGlobalParameters_Digital();
            serializer.SerializeGlobalParameters_Acoustic();
            serializer.SerializeEngineeringIdentity();
            serializer.SerializeLinkedMemories();
            serializer.SerializeDataLog();
            // Model test generation also emits the data-log parameters, which every other
            // serialization type leaves out.
            if (serializationType == SerializationType.XmlForModelTestGeneration)
            {
                //this forces datalog parameters to be serialized during Biamp generation
                serializer.SerializeDataLogParameters();
            }
            // The model is written after the data log and before the optional feature sections
            // that follow.
            serializer.SerializeModel(serializationType == (SerializationType)1);
            // The reminder interval is written only when a ReminderDateInterval adjustment exists.
            if (this.Adjustments["ReminderDateInterval"] != null)
            {
                serializer.SerializeReminderInterval();
            }
            if (Definition.SupportsAudiologyFeature((AudiologyFeature)8))
            {
                serializer.SerializeSelfDiagnostics();
            }
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.AutoAcc4Point0))
            {
                serializer.SerializeAutoAcclimatizationLog();
            }
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.OCL_For2_4))
            {
                serializer.SerializeOCLMaxThreshold();
            }
            if (Definition.SupportsAudiologyFeature((AudiologyFeature)124))
            {
                serializer.SerializeIndicatorBlocks();
            }
        }

        /// <summary>
        /// Patches XML that was serialized elsewhere. Any of SectionMemory1 to SectionMemory4 that
        /// is missing is filled from this instrument's RAM_Shared block or its mirrors. A
        /// SectionModel whose content contains NotReadyToSerialize is replaced by a fresh model
        /// serialization. Sections already present are left as they are.
        /// </summary>
        protected override string Reserialize(string serializedData)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the input are not fetched
            // while parsing.
            doc.XmlResolver = null;
            doc.InnerXml = serializedData;
            // Expects a root InstrumentSerialization element holding a SerializationData element;
            // the memory and model sections are looked up under the latter.
            XmlNode instrument = doc.SelectSingleNode("InstrumentSerialization");
            XmlNode sectionSerializationData = instrument.SelectSingleNode("SerializationData");
            // Memory section N pairs with RAM_Shared for 1 and RAM_SharedMirrorN for 2 to 4, the
            // same blocks GetMemoryType maps EEPROM_Memory1 to 4 to.
            ReserializeMemoryIfNecessary(doc, sectionSerializationData, "SectionMemory1", SerializationMemoryBlock.Memory1, MemoryTypeID.RAM_Shared);
            ReserializeMemoryIfNecessary(doc, sectionSerializationData, "SectionMemory2", SerializationMemoryBlock.Memory2, MemoryTypeID.RAM_SharedMirror2);
            ReserializeMemoryIfNecessary(doc, sectionSerializationData, "SectionMemory3", SerializationMemoryBlock.Memory3, MemoryTypeID.RAM_SharedMirror3);
            ReserializeMemoryIfNecessary(doc, sectionSerializationData, "SectionMemory4", SerializationMemoryBlock.Memory4, MemoryTypeID.RAM_SharedMirror4);
            XmlNode sectionModelData = sectionSerializationData.SelectSingleNode("SectionModel");
            // The model is replaced only when the placeholder text is present and the model block
            // is valid; a complete model section is never regenerated.
            if (sectionModelData != null && sectionModelData.InnerXml.Contains("NotReadyToSerialize") &&
                IsMemoryBlockValidToSerialize(SerializationMemoryBlock.Model))
            {
                sectionModelData.InnerXml = base.Model.Serialize(true);
            }
            return doc.InnerXml;
        }


        /// <summary>
        /// Adds the section only when it is absent and the block is valid to serialize. The new
        /// element holds the engineering instrument's own parameter XML for the given memory type.
        /// </summary>
        private void ReserializeMemoryIfNecessary(XmlDocument doc, XmlNode elementSerializationData, string nodeName, SerializationMemoryBlock memoryBlock, MemoryTypeID memoryTypeID)
        {
            var instrument = EngineeringInstrument;
            if (elementSerializationData.SelectSingleNode(nodeName) == null && IsMemoryBlockValidToSerialize(memoryBlock))
            {
                XmlElement element = doc.CreateElement(nodeName);
                elementSerializationData.AppendChild(element);
                element.InnerXml = instrument.SerializeParametersByMemoryType(memoryTypeID);
            }
        }

        /// <summary>
        /// Cuts every listed parameter element from the XML in turn; an empty list returns the
        /// input unchanged.
        /// </summary>
        private string RemoveParametersToBeExcludedDuringADeserializationExclusionTransaction(string serializedData, IAudiologyInstrument sourceInstrument, IList<ParamIdentifier> paramsToExclude)
        {
            foreach (ParamIdentifier paramIdentifier in paramsToExclude)
            {
                serializedData = RemoveParameterString(GetXMLTagForRegexRemoval(paramIdentifier), serializedData);
            }

            return serializedData;
        }

        private string RemoveParametersToBeExcludedDuringAnUndo(string serializedData)
        {
            serializedData = RemoveParameterString(GetXMLTagForRegexRemoval(ParamIdentifier.AudioSyncThresholdRatio), serializedData);
            serializedData = RemoveParameterString(GetXMLTagForRegexRemoval(ParamIdentifier.BtAppFeatureConfigurationPolicy), serializedData);

            return serializedData;
        }

        /// <summary>
        /// Builds the opening of a parameter element from the enum name; for example
        /// AudioSyncThresholdRatio gives &lt;Parameter ID="AudioSyncThresholdRatio". The closing
        /// quote keeps one name from matching a longer name that shares its prefix.
        /// </summary>
        private string GetXMLTagForRegexRemoval(ParamIdentifier paramToRemove)
        {
            return String.Format(CultureInfo.InvariantCulture,
                             @"<Parameter ID=""{0}""", paramToRemove);
        }

        /// <summary>
        /// Removes each match of the prefix followed by the shortest run of characters up to the
        /// first '/&gt;'. Singleline lets that run cross line breaks. This relies on the parameter
        /// element being self-closing, and the prefix is used as regex text, so it must contain no
        /// regex metacharacters.
        /// </summary>
        private static string RemoveParameterString(string searchParam, string serializedData)
        {
            string reRemovalString = searchParam + @".*?/>";
            return Regex.Replace(serializedData,
                                 reRemovalString,
                                 String.Empty,
                                 RegexOptions.Singleline);
        }

        /// <summary>
        /// The receiver-linearity calibration data is left untouched here for both string input and
        /// container input.
        /// </summary>
        protected override void DeserializeCalReceiverLinearityData(string serializedData, bool skipAidIsKingData)
        {
            //Tatra ignore this
        }

        protected override void DeserializeCalReceiverLinearityData(IContainerForFastSerialization serializedData, bool skipAidIsKingData)
        {
            //Tatra ignore this
        }

        /// <summary>
        /// The public entry for container data reads everything, including the firmware version and
        /// self diagnostics that the skip flag would otherwise leave out.
        /// </summary>
        public override void DeserializeDataWithNoMDAsInto(IContainerForFastSerialization serializedData)
        {
            this.DeserializeDataWithNoMDAsInto(serializedData, false);
        }

        protected override void DeserializeDataWithNoMDAsInto(IContainerForFastSerialization serializedData, bool skipAidIsKingData)
        {
            // Container input is always read with the binary-for-clone fast deserializer, whatever
            // type the data was written with.
            this.DeserializeDataWithNoMDAsInto(new FastTatraInstrumentDeserializer(this, this.GetSerializationHelper(), serializedData, SerializationType.BinaryForClone), skipAidIsKingData);
        }

        protected override void DeserializeDataWithNoMDAsInto(string serializedData, bool skipAidIsKingData)
        {
            // The instrument's own firmware config is compared with the one embedded in the data.
            // When they differ but are compatible, the compatible-firmware reader translates the
            // data. Identical or incompatible configs both use the plain XML reader.
            IFirmwareConfiguration trustedFirmwareConfig = new HiaFirmwareConfiguration(this.m_engineeringInstrument.FirmwareData.FirmwareConfig);
            IFirmwareConfiguration untrustedFirmwareConfig = this.m_instrumentBuilder.DeserializeFirmwareConfig(serializedData);
            if (!trustedFirmwareConfig.Equals(untrustedFirmwareConfig) && trustedFirmwareConfig.IsCompatibleWith(untrustedFirmwareConfig))
            {
                DeserializeDataWithNoMDAsInto(new CompatibleFirmwareTatraInstrumentDeserializer(this, serializedData), skipAidIsKingData);
            }
            else
            {
                DeserializeDataWithNoMDAsInto(new XmlTatraInstrumentDeserializer(this, this.GetSerializationHelper(), serializedData), skipAidIsKingData);
            }
        }


        /// <summary>
        /// Reads the non-MDA sections in a fixed order: global digital parameters come before the
        /// memories, and the model comes after the data log and diagnostics. With skipAidIsKingData
        /// true, the firmware version and self diagnostics are skipped, so the connected aid keeps
        /// its own values. Bluetooth blocks are read only when the definition supports Bluetooth.
        /// </summary>
        private void DeserializeDataWithNoMDAsInto(ITatraInstrumentDeserializer deserializer, bool skipAidIsKingData)
        {
            if (!skipAidIsKingData)
            {
                deserializer.DeserializeFirmwareVersion();
            }
            deserializer.DeserializeMicAndRecvrCalibExtensionData();
            deserializer.DeserializeFirmwareFeatureVersions();
            // Unlike the serializer side, the surf wireless, reminder, auto-acclimatization, OCL
            // and indicator sections are requested without feature checks, so the reader has to
            // cope with sections that are absent.
            deserializer.DeserializeSurfWirelessConfiguration();
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
            {
                deserializer.DeserializeBluetoothMemoryBlocks();
            }
            deserializer.DeserializeReceiverLinearity();
            deserializer.DeserializeGlobalParameters_Digital();
            deserializer.DeserializeMemory1();
            deserializer.DeserializeMemory2();
            deserializer.DeserializeMemory3();
            deserializer.DeserializeMemory4();
            deserializer.DeserializeMemory5();
            deserializer.DeserializeMemory6();
            deserializer.DeserializeSelfLearningStates();
            deserializer.DeserializeEngineeringIdentity();
            deserializer.DeserializeDataLog();
            deserializer.DeserializeDataLogParameters();
            if (!skipAidIsKingData)
            {
                deserializer.DeserializeSelfDiagnostics();
            }
            // The model is read after the memories and global parameters it depends on.
            deserializer.DeserializeModel();
            deserializer.DeserializeReminderDate();
            deserializer.DeserializeAutoAcclimatizationLog();
            deserializer.DeserializeOCLMaxThreshold();
            deserializer.DeserializeIndicatorBlocks();
        }

        /// <summary>
        /// Chooses a reader from the first byte. Anything other than '&lt;' is the binary undo form
        /// (type 1). A '&lt;' means ASCII-decoded XML, which may first have parameters stripped and
        /// then goes to the compatible-firmware or plain XML reader by the same config test as
        /// DeserializeDataWithNoMDAsInto.
        /// </summary>
        protected override void OnDeserializeInto(byte[] serializedData, bool skipAidIsKingData)
        {
            ITatraInstrumentDeserializer deserializer;
            if (Encoding.ASCII.GetString(serializedData, 0, 1) != "<")
            {
                deserializer = new FastTatraInstrumentDeserializer(this, this.GetSerializationHelper(), serializedData, (SerializationType)1);
            }
            else
            {
                string serializedString = Encoding.ASCII.GetString(serializedData);

                // Inside a parameter exclusion transaction, a preset exclusion list is used when
                // one was supplied. Otherwise the list comes from the copy-fitting aspects after
                // they snapshot the source instrument.
                if (this.m_countCurrentlyInExcludeParametersFromDeserializationTransaction > 0)
                {
                    IList<ParamIdentifier> paramsToExclude = this.m_paramsToExcludeFromDeserializationDuringTransaction;

                    if (paramsToExclude == null)
                    {
                        // The snapshot has to be taken before GetExcludedParameters, because the
                        // aspects work out their exclusions from the source state they captured.
                        CopyFittingMementoAspect copyAspect = GetCopyFittingAspect(this.m_sourceInstrumentForDeserializationParameterExclusion);
                        copyAspect.TakePreCopySnapshot(this.m_sourceInstrumentForDeserializationParameterExclusion);
                        paramsToExclude = copyAspect.GetExcludedParameters();
                    }
                    serializedString = RemoveParametersToBeExcludedDuringADeserializationExclusionTransaction(serializedString, this.m_sourceInstrumentForDeserializationParameterExclusion, paramsToExclude);
                }

                IFirmwareConfiguration trustedFirmwareConfig = new HiaFirmwareConfiguration(this.m_engineeringInstrument.FirmwareData.FirmwareConfig);
                IFirmwareConfiguration untrustedFirmwareConfig = this.m_instrumentBuilder.DeserializeFirmwareConfig(serializedString);
                if (!trustedFirmwareConfig.Equals(this.m_instrumentBuilder.DeserializeFirmwareConfig(serializedString)) && trustedFirmwareConfig.IsCompatibleWith(untrustedFirmwareConfig))
                {
                    deserializer = new CompatibleFirmwareTatraInstrumentDeserializer(this, serializedString);
                }
                else
                {
                    deserializer = new XmlTatraInstrumentDeserializer(this, this.GetSerializationHelper(), serializedString);
                }
            }

            OnDeserializeInto(deserializer, skipAidIsKingData);
        }


        /// <summary>
        /// The order matters. The fitting MDA is read first, then the identity MDA unless skipped,
        /// then all the data sections. Adjustments are then reflected from the new parameters
        /// before linked memories are read. Adaptation is only marked pending here, and a model
        /// changed event is fired for every memory at the end.
        /// </summary>
        private void OnDeserializeInto(ITatraInstrumentDeserializer deserializer, bool skipAidIsKingData)
        {
            deserializer.DeserializeFittingMDA();
            if (!skipAidIsKingData)
            {
                IAudiologyIdentityMdaV1 identityMDA = deserializer.DeserializeIdentityMDA();
                SetIdentityMDA(identityMDA);
            }
            DeserializeDataWithNoMDAsInto(deserializer, skipAidIsKingData);
            // Instrument-level events are checked, and allMemories is false; this reflection must
            // finish before DeserializeLinkedMemories runs.
            HIAInstrumentBuilder.ReflectInstrumentAndMemoryAdjustments(this, checkForInstrumentEventsAlso: true, allMemories: false);
            deserializer.DeserializeLinkedMemories();

            //mark for adaption that will occur later.
            EngineeringInstrument.ParamValues.AdaptiveParameterTranslator.MarkAsAdaptationPending();

            // Cause the projections to fire a model changed event
            foreach (IMemory memory in this.Memories)
            {
                ((HIAModelAdapter)(Model.ModelAdapter)).ManuallyFireModelChangedEvent(memory.MemoryIndex);
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the patient name for the instrument
        /// </summary>
        public override string PatientName
        {
            get
            {
                return base.PatientName;
            }

            // With Bluetooth, the first word of the name plus a pairing suffix is written as 20
            // bytes to BtSubjectData before the base setter stores the full name. Example: "John
            // Smith" with IsPairAddressValid true gives "John" plus " Hearing Aids", 17 bytes,
            // zero padded. "Alexandrina" (11 characters) plus 13 exceeds 19, so the suffix
            // shortens to " H/As" and the result is 16 bytes.
            set
            {
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
                {
                    const char stringBreakDelimiter = ' ';
                    const int maxSubjectBufferSize = 19;  //  0-18
                    const int maxPairBufferSize = 20;     //  0-19
                    int bytesUsed = 0;
                    bool completed = false;

                    // Only the text before the first space survives; Trim removes leading and
                    // trailing spaces first, and a null name becomes empty.
                    var subjectData = (value ?? string.Empty).Trim().Split(stringBreakDelimiter).First();  //Extract subject data
                    var utf8Encoder = Encoding.UTF8.GetEncoder();   //To get character encoding
                    int charsUsed = 0;

                    var subjectStringAsCharArray = subjectData.ToCharArray();
                    byte[] subjectBytes = new byte[maxSubjectBufferSize];

                    //get encoded Subject subject Data w/o Pair data
                    utf8Encoder.Convert(subjectStringAsCharArray, 0, subjectStringAsCharArray.Length, subjectBytes, 0, subjectBytes.Length, true, out bytesUsed, out charsUsed, out completed);

                    // if we are paired, append pair default name to subject data
                    string pairModifier = string.Format(CultureInfo.CurrentCulture, " Hearing Aid{0}", IsPairAddressValid() ? "s" : string.Empty);

                    if (charsUsed + pairModifier.Length > maxSubjectBufferSize)  //if width of subjectName + pair modifier > 19
                    {
                        pairModifier = string.Format(CultureInfo.CurrentCulture, " H/A{0}", IsPairAddressValid() ? "s" : string.Empty);     // shorten string
                    }

                    byte[] nameBytes = new byte[maxSubjectBufferSize];
                    byte[] pairBytes = new byte[maxSubjectBufferSize];
                    int pairBytesUsed = 0;
                    var pairModifierAsCharArray = pairModifier.ToCharArray();

                    // The characters-used output of the encoder lands in pairBytesUsed, so the
                    // suffix length is counted in characters.
                    utf8Encoder.Convert(pairModifierAsCharArray, 0, pairModifierAsCharArray.Length, pairBytes, 0, pairBytes.Length, true,    //get udef pair name
                        out bytesUsed, out pairBytesUsed, out completed);

                    // This second check uses the suffix that may already have been shortened. When
                    // the pair still does not fit, the subject is re-encoded into a buffer of 19
                    // minus the suffix length. Example: an 18-character word with " H/As" (5)
                    // gives 23, so the subject is cut to 14 characters and the total is exactly
                    // 19.
                    if (charsUsed + pairBytesUsed > maxSubjectBufferSize)  //if width of subjectName + pair modifier > 19
                    {
                        subjectBytes = new byte[maxSubjectBufferSize - pairBytesUsed];
                        charsUsed = 0;
                        utf8Encoder.Convert(subjectStringAsCharArray, 0, subjectStringAsCharArray.Length, subjectBytes, 0, subjectBytes.Length, true, out bytesUsed, out charsUsed, out completed);

                        //shorten subject name
                    }

                    Buffer.BlockCopy(subjectBytes, 0, nameBytes, 0, charsUsed);    // copy subject into 
                    // When the subject is empty (null or blank name), the suffix is copied from
                    // offset 1, dropping its leading space; a blank name on a paired aid stores
                    // "Hearing Aids".
                    Buffer.BlockCopy(pairBytes, charsUsed == 0 ? 1 : 0, nameBytes, charsUsed, pairBytesUsed);   // ignore first character to account for space from split

                    // Writes 20 slots although nameBytes holds 19, so slot 19 is always 0.
                    for (int i = 0; i < maxPairBufferSize; ++i)
                    {
                        byte currentNameByte = (i < nameBytes.Length) ? nameBytes[i] : (byte)0;

                        SetParamValue(MemoryTypeID.EEPROM_WirelessInformation1, ParamIdentifier.BtSubjectData, i, currentNameByte, false);
                    }

                    // The change notification is raised once, after the whole 20-slot loop rather
                    // than for each byte.
                    FireParameterDataChanged();
                }

                // The base stores the full, untruncated name whether or not Bluetooth data was
                // written.
                base.PatientName = value;
            }
        }

        public override Side Side
        {
            get
            {
                return base.Side;
            }
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")] // Parameter 'value' is always valid
            set
            {
                // Only Left and Right are accepted; any other enum value throws before anything is
                // written.
                if (((value != Side.Left) && (value != Side.Right)))
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                        "Invalid Side value: {0}", value),
                        "value");
                }
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
                {
                    // Bluetooth firmware stores 0 for Left and 1 for Right in BtSideData.
                    SetParamValue(MemoryTypeID.EEPROM_WirelessInformation1, ParamIdentifier.BtSideData, 0,
                        (value == Side.Left) ? 0 : 1.0);
                    FireParameterDataChanged();
                }
                base.Side = value;
            }
        }

        /// <summary>
        /// With Bluetooth, the pairing address lives in 20 slots of BtPairingAddress. The getter
        /// decodes them as UTF-8 and trims trailing NULs; the setter writes the UTF-8 bytes,
        /// truncated at 20 and zero padded. Example: "AB12" writes 4 bytes then 16 zeros and reads
        /// back as "AB12". Without Bluetooth, both accessors use the base.
        /// </summary>
        public override string PairAddress
        {
            get
            {
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
                {
                    //Read 20 char bytes
                    var nameBytes = new byte[20];
                    for (var i = 0; i < 20; i++)
                    {
                        var nameByte = GetParamValue(MemoryTypeID.EEPROM_WirelessInformation1, ParamIdentifier.BtPairingAddress, i);
                        // Convert.ToByte rounds the stored double and throws if it falls outside 0
                        // to 255.
                        nameBytes[i] = Convert.ToByte(nameByte);

                    }
                    return Encoding.UTF8.GetString(nameBytes).TrimEnd('\0');
                }
                else
                {
                    return base.PairAddress;
                }

            }
            set
            {
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
                {
                    //Write 20 char bytes
                    var buffer = Encoding.UTF8.GetBytes(value);
                    for (var i = 0; i < 20; i++)
                    {
                        // Slots past the end of the encoded text are written as 0; this clears a
                        // longer address that was stored earlier.
                        var byteToSave = i < buffer.Length ? buffer[i] : (byte)0;
                        SetParamValue(MemoryTypeID.EEPROM_WirelessInformation1, ParamIdentifier.BtPairingAddress, i, byteToSave, false);
                    }
                    FireParameterDataChanged();
                }
                else
                {
                    base.PairAddress = value;
                }
            }

        }

        public override double BulkDelay
        {
            get
            {
                // Reads channel 0 of AdidTotalWorstCaseDelay in block 83 through the mapped
                // accessor, so the block redirect and availability check apply.
                return GetParamValue((MemoryTypeID)83, ParamIdentifier.AdidTotalWorstCaseDelay, 0);
            }
        }

        /// <summary>
        /// The source depends on features, checked in this order: with Bluetooth, 20 bytes of
        /// SubjectAddressData decoded like PairAddress; otherwise the identity MDA serial number
        /// when the NBES serial feature is supported; otherwise the base value.
        /// </summary>
        public override string InstrumentAddress
        {
            get
            {
                string address = string.Empty;
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
                {
                    //Read 20 char bytes
                    var nameBytes = new byte[20];
                    for (var i = 0; i < 20; i++)
                    {
                        var nameByte = GetParamValue(MemoryTypeID.EEPROM_WirelessInformation1, ParamIdentifier.SubjectAddressData, i);
                        nameBytes[i] = Convert.ToByte(nameByte);
                    }
                    address = Encoding.UTF8.GetString(nameBytes).TrimEnd('\0');
                }
                else if (Definition.SupportsAudiologyFeature(AudiologyFeature.NBESAudioUserProfileSerial))
                {
                    address = ((IAudiologyIdentityMdaV1)this.IdentityMDA).SerialNumber;
                }
                else
                {
                    address = base.InstrumentAddress;
                }

                return address;
            }
        }

        // Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the firmware definition
        public override double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, double value)
        {
            // Every accessor below follows one pipeline. For EEPROM_MecoMemory, the identifier may
            // first be renamed by SubjectiveSpaceParameterTranslation. ParamAvailable can then
            // reject it. Only after that are the block (GetMemoryType) and the identifier
            // (GetParamID) mapped for the base call. A rejected parameter returns 0 and writes
            // nothing. Example: a write to EEPROM_Memory1 lands in RAM_Shared.
            ParamIdentifier actualParamID =
                memoryTypeID == MemoryTypeID.EEPROM_MecoMemory ? SubjectiveSpaceParameterTranslation(paramID) : paramID;
            if (ParamAvailable(memoryTypeID, actualParamID))
            {
                return base.SetParamValue(GetMemoryType(memoryTypeID, actualParamID), GetParamID(actualParamID),
                                          value);
            }
            return 0;
        }

        // Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the firmware definition
        public override double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex, double value, bool clipIfValueOutOfBounds = false)
        {
            ParamIdentifier actualParamID =
                memoryTypeID == MemoryTypeID.EEPROM_MecoMemory ? SubjectiveSpaceParameterTranslation(paramID) : paramID;
            if (ParamAvailable(memoryTypeID, actualParamID))
            {
                // The caller's clipIfValueOutOfBounds is not passed on; the base always receives
                // false from this overload.
                return base.SetParamValue(GetMemoryType(memoryTypeID, actualParamID), GetParamID(actualParamID), channelIndex, value, false);
            }
            return 0;
        }

        // Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the instrument definition
        public override double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID,
                                             int channelIndex, double value)
        {
            // Acoustic identifiers are never renamed by the subjective translation, and the block
            // mapping ignores the acoustic identifier, so only GetMemoryType(memoryTypeID)
            // applies.
            if (ParamAvailable(memoryTypeID, acousticParamID))
            {
                return base.SetParamValue(GetMemoryType(memoryTypeID, acousticParamID), GetParamID(acousticParamID),
                                          channelIndex, value);
            }
            return 0;
        }

        // Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the instrument definition
        public override double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID,
                                             int channelIndex, double value, bool clipIfValueOutOfBounds)
        {
            if (ParamAvailable(memoryTypeID, acousticParamID))
            {
                // This overload does pass the caller's clip flag through, unlike the
                // ParamIdentifier one above.
                return base.SetParamValue(GetMemoryType(memoryTypeID, acousticParamID), GetParamID(acousticParamID),
                                          channelIndex, value, clipIfValueOutOfBounds);
            }
            return 0;
        }

        // Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the instrument definition
        public override double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID)
        {
            ParamIdentifier actualParamID =
                memoryTypeID == MemoryTypeID.EEPROM_MecoMemory ? SubjectiveSpaceParameterTranslation(paramID) : paramID;
            // A rejected parameter reads as 0, which a caller cannot tell apart from a stored
            // zero.
            if (ParamAvailable(memoryTypeID, actualParamID))
            {
                return base.GetParamValue(GetMemoryType(memoryTypeID, actualParamID), GetParamID(actualParamID));
            }
            return 0;
        }

        // Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the firmware definition
        [Obsolete("Only used with old FirmwareDefinition. Use GetParamDefinition.  This method will go away after Lyon release.", true)]
        public override ParamDefinition GetParameterDefinition(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            ParamIdentifier actualParamID =
                memoryTypeID == MemoryTypeID.EEPROM_MecoMemory ? SubjectiveSpaceParameterTranslation(paramID) : paramID;
            // Returns null instead of 0 when the parameter is rejected.
            if (ParamAvailable(memoryTypeID, actualParamID))
            {
                return base.GetParameterDefinition(GetMemoryType(memoryTypeID, actualParamID), GetParamID(actualParamID), channelIndex);
            }
            return null;
        }

        // Since the Tatra1 instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the firmware definition
        public override Engineering.Firmware.Interfaces.IParamDefinition GetParamDefinition(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            ParamIdentifier actualParamID =
                memoryTypeID == MemoryTypeID.EEPROM_MecoMemory ? SubjectiveSpaceParameterTranslation(paramID) : paramID;
            // Returns null when ParamAvailable rejects the parameter, so callers have to handle a
            // missing definition.
            if (ParamAvailable(memoryTypeID, actualParamID))
            {
                return base.GetParamDefinition(GetMemoryType(memoryTypeID, actualParamID), GetParamID(actualParamID), channelIndex);
            }
            return null;
        }

        // Since the Tatra1 instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the firmware definition
        public override double GetFirmwareParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            ParamIdentifier actualParamID =
                memoryTypeID == MemoryTypeID.EEPROM_MecoMemory ? SubjectiveSpaceParameterTranslation(paramID) : paramID;
            // Firmware-level values go through the same renaming, rejection and block mapping as
            // the adjusted values.
            if (ParamAvailable(memoryTypeID, actualParamID))
            {
                return base.GetFirmwareParamValue(GetMemoryType(memoryTypeID, actualParamID), GetParamID(actualParamID), channelIndex);
            }
            return 0;
        }

        // Since the Tatra1 instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the firmware definition
        public override double SetFirmwareParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex, double value)
        {
            ParamIdentifier actualParamID =
                memoryTypeID == MemoryTypeID.EEPROM_MecoMemory ? SubjectiveSpaceParameterTranslation(paramID) : paramID;
            if (ParamAvailable(memoryTypeID, actualParamID))
            {
                return base.SetFirmwareParamValue(GetMemoryType(memoryTypeID, actualParamID), GetParamID(actualParamID), channelIndex, value);
            }
            return 0;
        }

        /// <summary>
        /// Most of this class reads through this channel overload; for example, block 503 reads
        /// here end up in 551 through GetMemoryType.
        /// </summary>
        public override double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            ParamIdentifier actualParamID =
                memoryTypeID == MemoryTypeID.EEPROM_MecoMemory ? SubjectiveSpaceParameterTranslation(paramID) : paramID;
            if (ParamAvailable(memoryTypeID, actualParamID))
            {
                return base.GetParamValue(GetMemoryType(memoryTypeID, actualParamID), GetParamID(actualParamID),
                                          channelIndex);
            }
            return 0;
        }

        // Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        // the specified block instead of the default value that is stored in the instrument definition
        public override double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID,
                                             int channelIndex)
        {
            if (ParamAvailable(memoryTypeID, acousticParamID))
            {
                return base.GetParamValue(GetMemoryType(memoryTypeID, acousticParamID), GetParamID(acousticParamID),
                                          channelIndex);
            }
            return 0;
        }

        /// <summary>
        /// DAI-mode reads skip the subjective translation. The setter below maps only the block,
        /// using the one-argument GetMemoryType, and passes the identifier unmapped.
        /// </summary>
        public override double GetDAIModeParamValue(MemoryTypeID memType, ParamIdentifier paramId)
        {
            if (ParamAvailable(memType, paramId))
            {
                return base.GetDAIModeParamValue(GetMemoryType(memType, paramId), GetParamID(paramId));
            }
            return 0;
        }

        public override double SetDAIModeParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, double value)
        {
            if (ParamAvailable(memoryTypeID, paramID))
            {
                return base.SetDAIModeParamValue(GetMemoryType(memoryTypeID), paramID, value);
            }
            return 0;
        }

        /// <summary>
        /// Min and max limits skip the subjective translation and run the availability check with
        /// the raw identifier.
        /// </summary>
        public override double GetMinValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            if (ParamAvailable(memoryTypeID, paramID))
            {
                return base.GetMinValue(GetMemoryType(memoryTypeID, paramID), GetParamID(paramID), channelIndex);
            }
            return 0;
        }

        public override double GetMaxValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            if (ParamAvailable(memoryTypeID, paramID))
            {
                return base.GetMaxValue(GetMemoryType(memoryTypeID, paramID), GetParamID(paramID), channelIndex);
            }
            return 0;
        }

        // This really shouldn't be a part of the instrument - adding this to satisfy the requirement to support
        // bumping in our interface.  Will eventually get rid of this.
        // It is used by SensorDll.GetPackInfo. It ties into NG control center
        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public override bool DigitalDampingOffered
        {
            get
            {
                // False unless the model is a digital damper. In that case a missing
                // SupportsDigitalDamping app setting means true; otherwise only a case-insensitive
                // "True" (for example "true" or "TRUE") enables it.
                bool supportsDigitalDamping = false;
                if (EngineeringInstrument.Model.ModelData.IsDigitalDamper())
                {
                    string defaultValue = Framework.ConfigurationManager.AppSettings["SupportsDigitalDamping"];

                    if (defaultValue == null)
                    {
                        supportsDigitalDamping = true;
                    }
                    else
                    {
                        supportsDigitalDamping = string.Compare(defaultValue, "True", true, CultureInfo.InvariantCulture) == 0;
                    }
                }
                return supportsDigitalDamping;
            }
        }

        /// <summary>
        /// Applies the swap-fit, hearing-aid-feature and DAI fixes in that order and always reports
        /// success. The copy-fitting aspect chain calls this as its final cleanup.
        /// </summary>
        public override bool FixAid()
        {
            HIAFixes.SwapFitFix(this);
            HIAFixes.HearingAidFeatureFix(this);
            HIAFixes.DaiFix(this);
            return true;
        }

        /// <summary>
        /// Throws when compensation is not supported; otherwise compensation status is the
        /// transducer calibration status.
        /// </summary>
        public override YesNoUnknown IsCompensated()
        {
            if (!Definition.SupportsAudiologyFeature(AudiologyFeature.Compensation))
            {
                throw new AudiologyException("Compensation Not Supported.");
            }
            return IsInstrumentCalibrated(CalibrationType.Transducer);
        }

        /// <summary>
        /// Checks the requested calibration kinds in a fixed order, each only while every earlier
        /// check read exactly 1.0, so the first failure decides. Example: Engineering | Receiver
        /// with ENG_OFFSETCALIBRATED = 1 and RCV_OFFSETCALIBRATED = 0 returns No, and Transducer is
        /// never read. A request containing none of the checked bits returns Yes from the default.
        /// </summary>
        public override YesNoUnknown IsInstrumentCalibrated(CalibrationType calibrationType)
        {
            //waiting on firmware for implmentation of these calibration types for tatra1.0
            if (((calibrationType & CalibrationType.PRISM) == CalibrationType.PRISM) ||
                ((calibrationType & CalibrationType.PinnaCompensation) == CalibrationType.PinnaCompensation))
            {
                // PRISM or pinna compensation anywhere in the flags returns No at once, even when
                // combined with other kinds.
                return YesNoUnknown.No;
            }

            //default value is true...
            double isCalibrated = 1.0;

            //check Engineering Calibration
            if ((calibrationType & CalibrationType.Engineering) ==
                CalibrationType.Engineering)
            {
                isCalibrated = GetParamValue(
                    MemoryTypeID.EEPROM_CalibrationCommon,
                    ParamIdentifier.ENG_OFFSETCALIBRATED);
            }

            //check Receiver Calibration
            if ((isCalibrated == 1.0) &&
                ((calibrationType & CalibrationType.Receiver) ==
                 CalibrationType.Receiver))
            {
                isCalibrated = GetParamValue(
                    MemoryTypeID.EEPROM_CalibrationCommon,
                    ParamIdentifier.RCV_OFFSETCALIBRATED);
            }

            //check Transducer Calibration
            if ((isCalibrated == 1.0) &&
                ((calibrationType & CalibrationType.Transducer) ==
                 CalibrationType.Transducer))
            {
                isCalibrated = GetParamValue(
                    MemoryTypeID.EEPROM_CalibrationCommon,
                    ParamIdentifier.OFFSETCALIBRATED);
            }

            //check RIC Calibration
            if ((isCalibrated == 1.0) &&
                ((calibrationType & CalibrationType.RIC) ==
                 CalibrationType.RIC))
            {
                //no direct way to see RIC calibration status
                //as a result must check that a RIC adapter bank has non-zero data
                bool isBankUsed = false;
                // Scans adapter banks 0 to 15 and stops at the first non-zero AdapterId; if all 16
                // are zero, RIC counts as not calibrated.
                for (Int32 bankIndex = 0;
                    ((bankIndex < 16)
                        && (isBankUsed == false));
                    bankIndex++)
                {
                    isBankUsed = (GetParamValue(
                        MemoryTypeID.EEPROM_OffsetCalibration,
                        ParamIdentifier.OFFSETCALInfo_AdapterId,
                        bankIndex) != 0.0);
                }
                // The RIC result replaces isCalibrated outright, as 1.0 or 0.
                isCalibrated = isBankUsed ? 1.0 : 0;
            }

            //check Debug Calibration
            if ((isCalibrated == 1.0) &&
                ((calibrationType & CalibrationType.Debug) ==
                 CalibrationType.Debug))
            {
                // Debug calibration reads NRTTT_UsedForCal from block 87; any value other than
                // exactly 1.0 gives No.
                isCalibrated = GetParamValue(
                    (MemoryTypeID)87,
                    ParamIdentifier.NRTTT_UsedForCal);
            }

            // Only an exact 1.0 counts as Yes. Any other stored value returns No.
            return (isCalibrated == 1.0) ? YesNoUnknown.Yes : YesNoUnknown.No;
        }

        /// <summary>
        /// Builds in-situ playable limits in HL at audiometer frequencies. The model's maximum
        /// output curve is linearly interpolated onto a fixed grid (100, 125, 200, 250, then mostly
        /// 100 Hz steps to 8000), and only audiometer frequencies on that grid get points. Example:
        /// 750 and 1500 are on the grid and appear; 1250 is not and is skipped. The lower limit is
        /// the audiometer noise floor converted at 1000 Hz, the same at every frequency.
        /// </summary>
        public override void GetRawPlayableRangesForInSituByInstrumentConfig(
            out Curve rawUpperLimit, out Curve rawLowerLimit)
        {
            EngineeringInstrument model = m_engineeringInstrument;
            int[] freqs = Model.FrequencySetProvider.AudiometerPlayableFrequencies;
            if (Model.AcousticOptionWithVent.IsOpen)
            {
                // With open venting, frequencies below 1000 Hz are dropped from both curves.
                freqs = freqs.Where(f => f >= 1000).ToArray();
            }

            rawUpperLimit = new Curve();
            rawLowerLimit = new Curve();

            var lowerLimitAt1000 = new SortedList<int, double>(1);
            lowerLimitAt1000.Add(1000, AudiometerNoiseFloor);

            int[] perFreqRULFreqs = { 100, 125, 200, 250, 300, 400, 500, 600, 700, 750, 800, 900, 1000, 1100, 1200, 
                                      1300, 1400, 1500, 1600, 1700, 1800, 1900, 2000, 2100, 2200, 2300, 2400, 2500, 
                                      2600, 2700, 2800, 2900, 3000, 3100, 3200, 3300, 3400, 3500, 3600, 3700, 3800, 
                                      3900, 4000, 4100, 4200, 4300, 4400, 4500, 4600, 4700, 4800, 4900, 5000, 
                                      5100, 5200, 5300, 5400, 5500, 5600, 5700, 5800, 5900, 6000,
                                      6100, 6200, 6300, 6400, 6500, 6600, 6700, 6800, 6900, 7000,
                                      7100, 7200, 7300, 7400, 7500, 7600, 7700, 7800, 7900, 8000};
            SortedList<int, double> upperLimitAt1000 = null;
            // The WB-plus maximum output is used only when OCL 2.4 is supported, the
            // WidebandOCLPlusEnabled adjustment exists at position 1, and the model data holds
            // that component. Otherwise the standard override curve is read.
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.OCL_For2_4) &&
                 Adjustments["WidebandOCLPlusEnabled"] != null &&
                 Adjustments["WidebandOCLPlusEnabled"].Position == 1 &&
                 model.Model.ModelData.Contains(ModelDataComponent.HBXLOverrideMaxOutputWBPlus))
            {
                upperLimitAt1000 = model.Model.ModelData.GetValueSet(ModelDataComponent.HBXLOverrideMaxOutputWBPlus);
            }
            else
            {
                upperLimitAt1000 = model.Model.ModelData.GetValueSet(ModelDataComponent.HBXLOverrideMaxOutput);
            }
            Curve rawTempUpperLimitAt1000 = Curve.ConvertFromSortedList(upperLimitAt1000);

            if (Definition.AudiologyInstrumentConfig.ProductFamily.IsPelvitixMedBoneProductFamily())
            {
                //Need to incorporate sensor offset for bone vibrator, special
                rawTempUpperLimitAt1000.SubtractCurve(40);
            }

            var allData = new Curve();

            for (int i = 0; i < perFreqRULFreqs.Length; i++)
            {
                // Every grid point is seeded with UNUSED_DATA; the Copy below then fills the
                // points from the upper limit by linear interpolation.
                allData.Add(perFreqRULFreqs[i], Constants.UNUSED_DATA);
            }

            // Copy full playable range to allData Limits.
            allData.Copy(rawTempUpperLimitAt1000, InterpolationType.Linear);

            // Copy Intersection of Frequencies
            for (int i = 0; i < freqs.Length; i++)
            {
                // Audiometer frequencies missing from the grid are skipped, so both output curves
                // can have fewer points than freqs.
                if (allData.ContainsKey(freqs[i]))
                {
                    // HL->SPL  .. Need to clamp HL to fit integer scale... (Force Valid value for algorithm).
                    rawUpperLimit.Add(freqs[i], Corrections.FromSPLToHL(freqs[i], allData[freqs[i]]));
                    // The lower limit is always converted at 1000 Hz, not at freqs[i], so every
                    // point gets the same HL value.
                    rawLowerLimit.Add(freqs[i], Corrections.FromSPLToHL(1000, lowerLimitAt1000[1000]));
                }
            }
        }

        /// <summary>
        /// Each key is the opening of a Memory element for memories 2 to 4, and each value is the
        /// closing tag that ends it; memory 1 is not listed.
        /// </summary>
        protected override Dictionary<string, string> GetTestModeMemoryRemovalList()
        {
            Dictionary<string, string> dicMemoryStartsWith = new Dictionary<string, string>();
            dicMemoryStartsWith.Add(@"<Memory Type=""EEPROM_Memory2""", "</Memory>");
            dicMemoryStartsWith.Add(@"<Memory Type=""EEPROM_Memory3""", "</Memory>");
            dicMemoryStartsWith.Add(@"<Memory Type=""EEPROM_Memory4""", "</Memory>");
            return dicMemoryStartsWith;
        }

        protected override IUserControlManager CreateAppropriateUserControlManager()
        {
            // Each call builds a new manager bound to this instrument.
            return new TatraUserControlManager(this);
        }

        /// <summary>
        /// Adaptive parameter passthrough is switched on before the base enters test mode, and
        /// ExitTestMode switches it off only after the base exits, so the whole of test mode runs
        /// with passthrough. Normal and manufacturing modes set the MECO augmented indicator, Boot
        /// clears it, and other modes leave it alone. Voice indicators are refreshed last in every
        /// mode.
        /// </summary>
        public override bool EnterTestMode(TestMode testMode)
        {
            this.EngineeringInstrument.ParamValues.AdaptiveParameterTranslator.EnablePassthroughMode(true, true);

            bool result = base.EnterTestMode(testMode);
            switch (testMode)
            {
                case TestMode.Normal:
                    this.SetMecoAugmentedChannelEnable(1);
                    break;
                case TestMode.ManufacturingTestSeries:
                    this.SetMecoAugmentedChannelEnable(1);

                    // The manufacturing series also recomputes thresholds for every memory when
                    // the custom-receiver feature is supported.
                    if (Definition.SupportsAudiologyFeature(AudiologyFeature.CustomReceiver_ForP9))
                    {
                        foreach (IMemory memory in GetAllMemories())
                        {
                            memory.CorrectThresholds();
                        }
                    }
                    break;
                case TestMode.Boot:
                    this.SetMecoAugmentedChannelEnable(0);

                    // Tatra1 and 2 only: Disable MELS during testmode
                    if (this.isTatra1_2OrHigherInstrument)
                    {
                        // Parameter 1429 of block 551 is set to 1.0 here; ExitTestMode writes 0.0
                        // back under the same firmware check.
                        this.SetParamValue((MemoryTypeID)551, (ParamIdentifier)1429, 1.0);
                    }
                    break;
            }

            CommonAdjustmentFunctions.RefreshVoiceIndicatorsAfterGainChange(this);

            return result;
        }

        /// <summary>
        /// Sets the static MECO Augmented Channel Indicator.
        /// </summary>
        /// <param name="value">0 to clear the indicator; 1 to set the indicator.</param>
        protected virtual void SetMecoAugmentedChannelEnable(int value)
        {
            // Firmware deals with resetting the indicator for alignment and consumer2.
            SetParamValue(
                (MemoryTypeID)551,
                ParamIdentifier.IND_MECO_AUGMENTED_CHANNEL_ENABLE,
                (this.Definition.SupportsAudiologyFeature(AudiologyFeature.DspWidePriorityRegion) ? 0 : value));
        }

        /// <summary>
        /// Reverses EnterTestMode in the opposite order: base exit, passthrough off, indicator
        /// cleared, and on 1_2 or newer firmware parameter 1429 written back to 0.0. This runs the
        /// same way whichever mode was entered.
        /// </summary>
        public override void ExitTestMode()
        {
            base.ExitTestMode();

            this.EngineeringInstrument.ParamValues.AdaptiveParameterTranslator.EnablePassthroughMode(false, false);

            this.SetMecoAugmentedChannelEnable(0);

            // Tatra1 and 2 only: Re-enable MELS after exiting testmode
            if (this.isTatra1_2OrHigherInstrument)
            {
                this.SetParamValue((MemoryTypeID)551, (ParamIdentifier)1429, 0.0);
            }
        }

        public override Version GetFirmwareVersion()
        {
            Engineering.Instrument.EngineeringInstrument engIns = this.EngineeringInstrument;

            // Try to get the firmware version from the hardware first
            MemoryTypeID memToRead = engIns.FirmwareData.GetMemoryTypes().Contains((MemoryTypeID)10070) ? (MemoryTypeID)10070 : (MemoryTypeID)560;
            double v1 = engIns.GetParamValue(memToRead, (ParamIdentifier)2, 0);
            double v2 = engIns.GetParamValue(memToRead, (ParamIdentifier)2, 1);
            double v3 = engIns.GetParamValue(memToRead, (ParamIdentifier)2, 2);
            double v4 = engIns.GetParamValue(memToRead, (ParamIdentifier)2, 3);
            Version version = new Version(Convert.ToInt32(v1, CultureInfo.InvariantCulture), Convert.ToInt32(v2, CultureInfo.InvariantCulture), Convert.ToInt32(v3, CultureInfo.InvariantCulture), Convert.ToInt32(v4, CultureInfo.InvariantCulture));
            if (version == new Version(0, 0, 0, 0) || version == new Version(0, 0, 0))
            {
                version = new Version();
            }
            return version;
        }

        public override bool SupportsAdvancedAFI
        {
            get
            {
                //Advanced AFI supported for all firmwares
                return ((IFittingMdaV1)this.FittingMDA).PediatricGroup != PediatricGroup.Associated;
            }
        }

        /// <summary>
        /// Returns the constant 110 for every product type.
        /// </summary>
        public override double MaxIndicatorSpeechLevelIn_dB(ProductType productType)
        {
            return 110;
        }

        /// <summary>
        /// A no-op: two-state output mode is never updated on this platform.
        /// </summary>
        public override void UpdateTwoStateOutputMode()
        {
            //Tatra is not two state any more
            return;
        }

        /// <summary>
        /// The identity MDA goes to block 523 when the firmware data lists it, otherwise to block
        /// 24; the fitting MDA below does the same with 524 and 25.
        /// </summary>
        protected override void WriteIdentityMDAIntoInnerInstrument()
        {
            EngineeringInstrument engineeringInstrument = this.EngineeringInstrument;

            MemoryTypeID mdMemoryType = (MemoryTypeID)523;

            if (!engineeringInstrument.FirmwareData.GetMemoryTypes().Contains(mdMemoryType))
            {
                mdMemoryType = (MemoryTypeID)24;
            }

            // The buffer is written whole at offset 0 of the chosen block by WriteMDABuffer.
            this.WriteMDABuffer(mdMemoryType, this.IdentityMDA.GetBuffer());
        }

        protected override void WriteFittingMDAIntoInnerInstrument()
        {
            EngineeringInstrument engineeringInstrument = this.EngineeringInstrument;

            MemoryTypeID mdMemoryType = (MemoryTypeID)524;
            if (!engineeringInstrument.FirmwareData.GetMemoryTypes().Contains(mdMemoryType))
            {
                mdMemoryType = (MemoryTypeID)25;
            }

            WriteMDABuffer(mdMemoryType, this.FittingMDA.GetBuffer());
        }

        // following tends to be overriden by concrete instrument subclasses.
        [ObfuscationAttribute(Exclude = true)]
        protected override void OnSetCrossoversToDefaults(int memoryIndex)
        {
        }

        #region IDataLogUserControl methods

        /// <summary>
        /// Builds a data log, and the first matching test wins: Koala-or-newer families get V5,
        /// Hydra or Jaguar families V4, feature 72 V3, 1_2-or-newer firmware V2, and everything
        /// else V1. The result replaces m_dataLog and is also returned.
        /// </summary>
        public override IDataLog ConstructDataLog(bool useSampleLogData)
        {
            if (this.Definition.AudiologyInstrumentConfig.ProductFamily.IsKoalaOrNewerProductFamily())
            {
                this.m_dataLog = new TatraDataLogV5(this, useSampleLogData);
            }
            else if (this.Definition.AudiologyInstrumentConfig.ProductFamily.IsHydraProductFamily() ||
                this.Definition.AudiologyInstrumentConfig.ProductFamily.IsJaguarProductFamily())
            {
                this.m_dataLog = new TatraDataLogV4(this, useSampleLogData);
            }
            else if (this.Definition.SupportsAudiologyFeature((AudiologyFeature)72))
            {
                this.m_dataLog = new TatraDataLogV3(this, useSampleLogData);
            }
            else if (this.isTatra1_2OrHigherInstrument)
            {
                this.m_dataLog = new TatraDataLogV2(this, useSampleLogData);
            }
            else
            {
                this.m_dataLog = new TatraDataLogV1(this, useSampleLogData);
            }

            return this.m_dataLog;
        }

        /// <summary>
        /// Matches on the exact runtime type, so a subclass of a known log version falls through
        /// every branch and leaves m_dataLog unchanged. A simulated log is not adopted; a fresh
        /// sample log is built instead, and its version follows this instrument's family and
        /// firmware, not the deserialized log's. A null argument throws.
        /// </summary>
        public override IDataLog AttachDataLogToInstrument(IDataLog deserializedDataLog)
        {
            if (deserializedDataLog == null)
            {
                throw new AudiologyException("Deserialized DataLog object is null.");
            }

            if (deserializedDataLog.GetType() == typeof(TatraDataLogV1))
            {
                if (((TatraDataLogV1)deserializedDataLog).IsDataSimulated)
                {
                    this.ConstructDataLog(true);
                }
                else
                {
                    this.m_dataLog = (TatraDataLogV1)deserializedDataLog;
                }
            }
            else if (deserializedDataLog.GetType() == typeof(TatraDataLogV2))
            {
                if (((TatraDataLogV2)deserializedDataLog).IsDataSimulated)
                {
                    this.ConstructDataLog(true);
                }
                else
                {
                    this.m_dataLog = (TatraDataLogV2)deserializedDataLog;
                }
            }
            else if (deserializedDataLog.GetType() == typeof(TatraDataLogV3))
            {
                if (((TatraDataLogV3)deserializedDataLog).IsDataSimulated)
                {
                    this.ConstructDataLog(true);
                }
                else
                {
                    this.m_dataLog = (TatraDataLogV3)deserializedDataLog;
                }
            }
            else if (deserializedDataLog.GetType() == typeof(TatraDataLogV4))
            {
                if (((TatraDataLogV4)deserializedDataLog).IsDataSimulated)
                {
                    this.ConstructDataLog(true);
                }
                else
                {
                    this.m_dataLog = (TatraDataLogV4)deserializedDataLog;
                }
            }
            else if (deserializedDataLog.GetType() == typeof(TatraDataLogV5))
            {
                if (((TatraDataLogV5)deserializedDataLog).IsDataSimulated)
                {
                    this.ConstructDataLog(true);
                }
                else
                {
                    this.m_dataLog = (TatraDataLogV5)deserializedDataLog;
                }
            }

            // Returns the field as it now stands: the adopted log, a new sample log, or the
            // previous value for an unrecognised type.
            return this.m_dataLog;
        }

        public override IDataLog GetDataLog()
        {
            return this.m_dataLog;
        }

        #endregion

        #region IHiaRecommendationsManagementUserControl Logic

        public override IRecommendationsManager ConstructRecommendationsManager(IDataLog dataLog)
        {
            // Each call creates a new manager over the given log; the memory-type overload scopes
            // it to one memory type.
            return new TatraRecommendationsManager(this, dataLog);
        }

        public override IRecommendationsManager ConstructRecommendationsManager(IDataLog dataLog, MemoryType memoryType)
        {
            return new TatraRecommendationsManager(this, dataLog, memoryType);
        }

        #endregion

        /// <summary>
        /// Maps a frequency to one of 16 channels in 500 Hz bands centred on multiples of 500, each
        /// band including its lower edge. Examples: 249 gives 0, 250 gives 1, 1000 and 1249 give 2,
        /// and 1250 gives 3. Everything from 7250 up, including 8000, gives 15, and negatives give
        /// 0.
        /// </summary>
        public override int GetDSPChannelFromFrequency(int freq)
        {
            int channel;

            if (freq < 250)
            {
                channel = 0;
            }
            else if (freq < 750)
            {
                channel = 1;
            }
            else if (freq < 1250)
            {
                channel = 2;
            }
            else if (freq < 1750)
            {
                channel = 3;
            }
            else if (freq < 2250)
            {
                channel = 4;
            }
            else if (freq < 2750)
            {
                channel = 5;
            }
            else if (freq < 3250)
            {
                channel = 6;
            }
            else if (freq < 3750)
            {
                channel = 7;
            }
            else if (freq < 4250)
            {
                channel = 8;
            }
            else if (freq < 4750)
            {
                channel = 9;
            }
            else if (freq < 5250)
            {
                channel = 10;
            }
            else if (freq < 5750)
            {
                channel = 11;
            }
            else if (freq < 6250)
            {
                channel = 12;
            }
            else if (freq < 6750)
            {
                channel = 13;
            }
            else if (freq < 7250)
            {
                channel = 14;
            }
            else
            {
                channel = 15;
            }

            return channel;
        }

        /// <summary>
        /// When source and target firmware configs differ but are compatible, the fitting is
        /// translated from the source's XML by the compatible reader, with aid-is-king data
        /// skipped. Identical or incompatible configs go through the undo deserialization path
        /// using the source's undo blob.
        /// </summary>
        protected override void WriteFittingFrom(IAudiologyInstrument sourceInstrument)
        {
            if (!this.Definition.FirmwareConfig.Equals(sourceInstrument.Definition.FirmwareConfig) &&
                this.Definition.FirmwareConfig.IsCompatibleWith(sourceInstrument.Definition.FirmwareConfig))
            {
                var deserializer = new CompatibleFirmwareTatraInstrumentDeserializer(this, sourceInstrument.Serialize());
                this.OnDeserializeInto(deserializer, skipAidIsKingData: true);
            }
            else
            {
                ((IUndoItem)this).DeserializeIntoForUndo(sourceInstrument.SerializeForUndo(), true);
            }
        }
        /// <summary>
        /// Builds the aspects applied around a fitting copy, in list order, and the last one runs
        /// FixAid as its cleanup. The source must be a TatraInstrument, because the remote-control
        /// aspect casts it and the cast throws for any other type.
        /// </summary>
        protected override CopyFittingMementoAspect GetCopyFittingAspect(IAudiologyInstrument sourceInstrument)
        {
            var aspects = new List<CopyFittingMementoAspect>();
            aspects.Add(BeepToneFix.GetBeepToneFixAspectFor(this));
            aspects.Add(HIACopyFittingMementoAspect.GetAspectToMaintainActiveFeedbackInterceptState(this));
            aspects.Add(HIACopyFittingMementoAspect.GetAspectToMaintainFirmwareBrandingData(this));
            aspects.Add(HIACopyFittingMementoAspect.GetAspectToMaintainAutoStreamingDataFor2Point4(this));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToMaintainDTMFRemoteProgrammingData(this));
            aspects.Add(ForcedCompatibilityAspect.GetForcedCompatibilityAspectFor(this));
            aspects.Add(ProductUpgradeAspect.GetProductUpgradeAspectFor(this));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToMaintainWirelessConfiguration(this));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToMaintainBlueToothWirelessConfiguration(this));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToMaintainRemoteControlAddress(this, (TatraInstrument)sourceInstrument));

            // When both instruments support EvanstonWNR, the source's memory 0 self-learning data
            // is marked invalid before the copy; this changes the source instrument itself. The
            // cleanup delegate does nothing.
            aspects.Add(new DelegatingCopyFittingAspect(
                sourceInstr =>
                {
                    if (this.Definition.SupportsAudiologyFeature(AudiologyFeature.EvanstonWNR) &&
                        sourceInstr.Definition.SupportsAudiologyFeature(AudiologyFeature.EvanstonWNR))
                    {
                        //always set this to true when EvanstonWNR is supported
                        sourceInstr.Memories[0].SelfLearning.DataInvalid = true;
                    }
                },
                () => { }));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToMaintainMECOTimeConstants(this));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToMaintainAADAvailable(this));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToMaintainDataLogEnableSetting(this));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToMaintainAidM2IntGPIOIndexSetting(this));
            aspects.Add(TatraCopyFittingExceptions.GetAspectToSyncDAIModeAsNeeded(this));
            aspects.Add(CopyFittingMementoAspect.Empty.WithCleanup(() => this.FixAid()));

            // The composite wraps the aspects as an array, so later additions to the list do not
            // reach it.
            return new CompositeCopyFittingAspect(aspects.ToArray());
        }

        /// <summary>
        /// Sets manufacturing defaults in four steps. Every memory is set to Quiet. Memory 1 gets
        /// gain offsets that depend on the matrix. Further gain offsets are chosen by the exact AI
        /// feature combination. Finally, environments for memories 1 and 2 are set after the
        /// adjustments are synced. The switch cases match whole flag combinations only, so an
        /// unlisted combination leaves gains and environments unchanged.
        /// </summary>
        protected override void SetEnvironmentRulesAndGainsForManufacturing()
        {
            //do final changes on input memory - memory 1 based on style
            var speedFeature = HIAInstrument.FeatureFor(Definition.CircuitDefinition);

            //set Memory1 to Manufacturing
            //this is final tweaking of shared memory environments
            //default is always 'Quiet' or 'M1'
            foreach (IMemory memory in Memories)
            {
                // Every memory goes to Quiet first, so the switches below only override particular
                // memories.
                SetHIAMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.Quiet);
            }

            //9012536 - Slider BTE with 130dB Output and 70dB Gain Need 8dB of M2 Gain Applied in Manufacturing
            //Hacking M1 and M2 gains on a Sabah
            if (
                (Definition.AudiologyInstrumentConfig.StyleID == 2 && Definition.AudiologyInstrumentConfig.Matrix.Output == 130 && Definition.AudiologyInstrumentConfig.Matrix.Gain == 70 && speedFeature.HasFlag(FeatureOfAI.DirectionalHearingAssistance))
                 // D140_17 We are now targeting directional use in noise for the D140_17, but the firmware team does not want to use the normal
                || ((Definition.AudiologyInstrumentConfig.StyleID == 2 || Definition.AudiologyInstrumentConfig.StyleID == 7) && Definition.AudiologyInstrumentConfig.Matrix.Output == 115 && (Definition.AudiologyInstrumentConfig.Matrix.Gain == 50 || Definition.AudiologyInstrumentConfig.Matrix.Gain == 45) && speedFeature.HasFlag(FeatureOfAI.DirectionalHearingAssistance))
                || ((Definition.AudiologyInstrumentConfig.StyleID == 1 && Definition.AudiologyInstrumentConfig.Matrix.Output == 120 && Definition.AudiologyInstrumentConfig.Matrix.Gain == 55 && speedFeature.HasFlag(FeatureOfAI.DirectionalHearingAssistance))))
            {
                //keep manufacturing / dynamic / m3 gain constant
                //offset M1 & M2 gain -5 to account for move to tatra
                {
                    //Lyon input fix 
                    if (Definition.AudiologyInstrumentConfig.Matrix.Output == 130 && Definition.AudiologyInstrumentConfig.Matrix.Gain == 70)

                    {
                        // For an aid with 130 output and 70 gain, only the three listed families
                        // get -5 dB in memory 1; any other family is left unchanged.
                        if (ProductFamilyExtensions.IsOpalTwoProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily) ||
                            ProductFamilyExtensions.IsSseriesProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily) ||
                            ProductFamilyExtensions.IsInchwormOrLeechProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily)) 
                        {

                            SetdBGainInMemory(1, -5);	
                        }
                    }
                    else

                    {

                        if (Definition.AudiologyInstrumentConfig.Matrix.Gain == 70)
                        {
                            if (!ProductFamilyExtensions.IsTeslaBasedWirelessProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily) &&
                                !ProductFamilyExtensions.IsKuduOrNewtProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily) &&
                                 !ProductFamilyExtensions.IsPigProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily))
                            {
                                SetdBGainInMemory(1, -4);
                            }
                        }

                        if (Definition.AudiologyInstrumentConfig.Matrix.Gain == 80)
                        {
                            if (!ProductFamilyExtensions.IsNarwhalProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily) &&
                                !ProductFamilyExtensions.IsNewtProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily) && 
                                !ProductFamilyExtensions.IsIbexProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily) && 
                                !ProductFamilyExtensions.IsImpalaProductFamily(Definition.AudiologyInstrumentConfig.ProductFamily))
                            {
                                SetdBGainInMemory(1, -5.3);
                            }
                        }
                    }
                }
            }

            //Set additional styles here as needed

            //work around No BTE feedback with certain CICs
            switch (speedFeature)
            {
                // Each case names a complete flag combination; a combination with one extra flag
                // matches no case and falls to default.
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.LinearOnly:
                    SetdBGainInMemory(1, -8);
                    SetdBGainInMemory(2, -16);
                    SetdBGainInMemory(3, -8);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.LinearOnly | FeatureOfAI.NonKnowlesFeedbackRiskImmunity:
                    SetdBGainInMemory(3, -16);
                    SetdBGainInMemory(2, -8);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.DirectionalHearingAssistance:
                    SetdBGainInMemory(1, -8);
                    SetdBGainInMemory(2, -16);
                    SetdBGainInMemory(3, -8);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.MicDegradationDecompEasyDirectionality:
                    SetdBGainInMemory(2, -8);
                    SetdBGainInMemory(3, -16);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.WDRCandLimiting:
                    SetdBGainInMemory(3, -8);
                    break;
                case FeatureOfAI.ReceiverOverheating:
                    SetdBGainInMemory(2, -8);
                    SetdBGainInMemory(3, -16);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.MicDegradationDecompEasyDirectionality | FeatureOfAI.NonKnowlesFeedbackRiskImmunity:
                    SetdBGainInMemory(2, -8);
                    SetdBGainInMemory(3, -16);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.LinearOnly | FeatureOfAI.FullFeedbackRiskImmunity:
                    SetdBGainInMemory(3, -8);
                    break;
                default:
                    break;

            }

            // need to invoke because this touches parameters.
            SyncAdjustmentsWithUntrustedParameters();
            // Environment changes come after the gain writes and the adjustment sync, and use only
            // memory indices 1 and 2.
            switch (speedFeature)
            {
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.LinearOnly | FeatureOfAI.NonKnowlesFeedbackRiskImmunity:
                    SetHIAMemoryEnvironment(1, MemoryEnvironment.Mem2);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.DirectionalHearingAssistance:
                    SetHIAMemoryEnvironment(2, MemoryEnvironment.Mem2);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.MicDegradationDecompEasyDirectionality:
                    SetHIAMemoryEnvironment(1, MemoryEnvironment._13D); //fall thru to 13D
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.WDRCandLimiting:
                    SetHIAMemoryEnvironment(1, MemoryEnvironment._12D);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.MicDegradationDecompEasyDirectionality | FeatureOfAI.NonKnowlesFeedbackRiskImmunity:
                    SetHIAMemoryEnvironment(2, MemoryEnvironment.Mem2);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.LinearOnly:
                    SetHIAMemoryEnvironment(1, MemoryEnvironment.Mem2);
                    break;
                case FeatureOfAI.ReceiverOverheating | FeatureOfAI.LinearOnly | FeatureOfAI.FullFeedbackRiskImmunity:
                    SetHIAMemoryEnvironment(2, MemoryEnvironment.Mem2);
                    break;
                default:
                    break;

            }

            // also need to sync up the memory environment
            (Memories[0] as HIAMemory).SyncAllMemoryEnvironmentsAtOnce();
        }

        /// <summary>
        /// These wrappers let internal callers start, end or roll back an undo transaction through
        /// the protected Fire methods of the base.
        /// </summary>
        internal void InitiateUndoTransactionBegin(string undoRedoText)
        {
            this.FireUndoTransactionBegin(undoRedoText);
        }

        internal void InitiateUndoTransactionEnd()
        {
            this.FireUndoTransactionEnd();
        }

        internal void InitiateUndoTransactionRollBack()
        {
            this.FireUndoTransactionRollBack();
        }

        /// <summary>
        /// Beep tones for every setting are resynced before the base finishes the environment
        /// change, so the base sees the updated beep parameters.
        /// </summary>
        protected internal override void EndMemoryEnvironmentChange(int memoryIndex)
        {
            this.SyncMemoryChangeAndTelephoneBeepTones(BeepToneParamsToSync.All);
            base.EndMemoryEnvironmentChange(memoryIndex);
        }

        /// <summary>
        /// Returns 0 at once when feature 124 is supported. Otherwise it walks every base memory
        /// and, depending on the flag bits, rewrites the beep enable, frequency and level
        /// parameters in block 503, which GetMemoryType redirects to 551. The result is the synced
        /// level position from the last memory whose environment and level adjustment match the
        /// requested beep type, or 0 if none matched.
        /// </summary>
        internal int SyncMemoryChangeAndTelephoneBeepTones(BeepToneParamsToSync paramsToSync)
        {
            int syncedBeepToneIndicatorPosition = 0;
            if (this.Definition.SupportsAudiologyFeature((AudiologyFeature)124))
            {
                return syncedBeepToneIndicatorPosition;
            }
            // BeepsDisabled comes from channel 0 of CM3ZeroBeepTones; a stored 0 means beeps are
            // treated as off for every memory in the loop.
            bool BeepsDisabled = (GetParamValue((MemoryTypeID)551, ParamIdentifier.CM3ZeroBeepTones, 0) == 0.0);

            foreach (IMemory memory in BaseMemories)
            {
                int memoryIndex = memory.MemoryIndex;
                // Both flags are worked out per memory, but the telephone-enabled flag depends
                // only on the adjustment and is the same for every memory.
                bool isTelephoneEnv = this.SwitchToMemoryIndexPlaysTelephoneBeepTone(memoryIndex);
                bool isTelephoneBeepEnabled = this.Adjustments["TelephoneBeepTonesEnabled"] != null &&
                                              this.Adjustments["TelephoneBeepTonesEnabled"].Position ==
                                              1;
                // Sync Beep Enabled
                IAdjustment beepToneEnabledToSync = this.GetBeepTonesEnabledAdjustmentToSync(paramsToSync, isTelephoneEnv, isTelephoneBeepEnabled);
                if (beepToneEnabledToSync != null)
                {
                    double newBeepEnabled = beepToneEnabledToSync.Value;
                    // For memory-change beeps, memories other than index 0 copy the startup value
                    // already stored for index 0 instead of the adjustment's value, so they all
                    // follow memory 0.
                    if (beepToneEnabledToSync is TatraMemoryChangeBeepTonesEnabled && memoryIndex != 0)
                    {
                        // Sync Enablement with memory 1 logic
                        newBeepEnabled = this.GetParamValue((MemoryTypeID)503, ParamIdentifier.CM3DisableBeepTonesAtStartup, 0);
                    }

                    SetParamValue(
                        (MemoryTypeID)503,
                        ParamIdentifier.CM3DisableBeepTonesAtStartup,
                        memoryIndex,
                        newBeepEnabled);
                }

                // Sync beep frequency
                if ((paramsToSync & BeepToneParamsToSync.BeepTonesFrequency) != 0)
                {
                    // Frequency paths in a telephone environment with telephone tones requested:
                    // when telephone beeps are enabled, all four parameters are set to 1.0.
                    // Otherwise, disabled beeps zero CM3ZeroBeepTones; a memory still flagged as
                    // using TBT is switched back to memory-change settings; and the plain case
                    // sets the frequency index to the memory index, so memory 2 gets 2.
                    if ((paramsToSync & BeepToneParamsToSync.TelephoneBeepTones) != 0 && isTelephoneEnv)
                    {
                        if (isTelephoneBeepEnabled)
                        {
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3RemoteBeepTonesFreq, memoryIndex, 1.0);
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3ZeroBeepTones, memoryIndex, 1.0);
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3UseTelephoneBeepsParameters, memoryIndex, 1.0);
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3UsingTBT, memoryIndex, 1.0);
                        }
                        else if (BeepsDisabled)
                        {
                            // Zeroes the value only when it is currently non-zero, so no write
                            // happens when it is already clear.
                            if (GetParamValue((MemoryTypeID)551, ParamIdentifier.CM3ZeroBeepTones, memoryIndex) != 0)
                            {
                                SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3ZeroBeepTones, memoryIndex, 0);
                            }
                        }
                        else if (GetParamValue((MemoryTypeID)503, ParamIdentifier.CM3UsingTBT, memoryIndex) == 1.0)  //if TBT is true, but should not be
                        {
                            if (this.Adjustments["MemoryChangeBeepTonesFrequency"] != null)
                            {
                                // The memory index doubles as the beep frequency index, then
                                // ReCalculateFirmware rebuilds the memory-change frequency from
                                // its adjustment.
                                SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3RemoteBeepTonesFreq, memoryIndex, memoryIndex);
                                SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3UseTelephoneBeepsParameters, memoryIndex, 1.0);
                                SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3UsingTBT, memoryIndex, 0.0);
                                ((HIAMemoryChangeBeepTonesFrequency)this.Adjustments["MemoryChangeBeepTonesFrequency"]).ReCalculateFirmware();
                            }
                        }
                        else
                        {
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3RemoteBeepTonesFreq, memoryIndex, memoryIndex);
                        }
                    }
                    else if (BeepsDisabled)
                    {
                        // The non-telephone path applies the same disabled-beeps rule as the
                        // telephone path.
                        if (GetParamValue((MemoryTypeID)551, ParamIdentifier.CM3ZeroBeepTones, memoryIndex) != 0)
                        {
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3ZeroBeepTones, memoryIndex, 0);
                        }
                    }
                    else if ((paramsToSync & BeepToneParamsToSync.MemoryChangeBeepTones) != 0)
                    {
                        if (this.Adjustments["MemoryChangeBeepTonesFrequency"] != null)
                        {
                            // Normal memory env; need to update firmware to basic beeps
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3RemoteBeepTonesFreq, memoryIndex, memoryIndex);
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3UseTelephoneBeepsParameters, memoryIndex, 1.0);
                            SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3UsingTBT, memoryIndex, 0.0);
                            ((HIAMemoryChangeBeepTonesFrequency)this.Adjustments["MemoryChangeBeepTonesFrequency"]).ReCalculateFirmware();
                        }
                    }
                    else
                    {
                        // Without the memory-change flag, only the frequency index is reset to the
                        // memory index.
                        SetParamValue((MemoryTypeID)503, ParamIdentifier.CM3RemoteBeepTonesFreq, memoryIndex, memoryIndex);
                    }
                }

                // Sync Beep Level
                IAdjustment beepLevelAdjToSync = this.GetBeepTonesLevelAdjustmentToSync(paramsToSync, isTelephoneEnv, isTelephoneBeepEnabled);
                if (beepLevelAdjToSync != null)
                {
                    ProductType productType = this.Definition.AudiologyInstrumentConfig.ProductType;
                    // SetIndicatorLevel returns the position actually applied, and that is written
                    // back into the adjustment so the fitting data matches the value sent to the
                    // hardware.
                    beepLevelAdjToSync.Position = this.SetIndicatorLevel(
                        (MemoryTypeID)503,
                        memoryIndex,
                        beepLevelAdjToSync.Position,
                        beepLevelAdjToSync.Taper,
                        ParamIdentifierAcoustic.GlobalMaxAudioDACOutputLevel,
                        ParamIdentifierAcoustic.CM3RemoteBeepTonesVolume,
                        productType);

                    if (((isTelephoneEnv && (beepLevelAdjToSync is HIATelephoneBeepTonesLevelAdjustment) && (paramsToSync & BeepToneParamsToSync.TelephoneBeepTones) != 0)) ||
                        ((!isTelephoneEnv && (beepLevelAdjToSync is HIAMemoryChangeBeepTonesLevel) && (paramsToSync & BeepToneParamsToSync.MemoryChangeBeepTones) != 0)))
                    {
                        // These two conditions were returning Fail - this SetParamValue will be back-writing the position to the
                        // fitting data, and the value returned should be the actual hardware value
                        syncedBeepToneIndicatorPosition = beepLevelAdjToSync.Position;
                    }
                }
            }

            // RS The memory change beep will be handled in the EndEnvironmentChange which is always called
            return syncedBeepToneIndicatorPosition;
        }

        /// <summary>
        /// Chooses the level adjustment. The telephone level is used only when telephone tones are
        /// requested, the memory is a telephone environment and telephone beeps are on. Otherwise
        /// the memory-change level is used when memory-change tones are requested. Example: a
        /// telephone memory with telephone beeps off gets the memory-change level. Returns null
        /// when BeepTonesLevel is not requested or neither case applies.
        /// </summary>
        private IAdjustment GetBeepTonesLevelAdjustmentToSync(BeepToneParamsToSync paramsToSync, bool isTelephoneEnv, bool isTelephoneBeepEnabled)
        {
            if ((paramsToSync & BeepToneParamsToSync.BeepTonesLevel) != 0)
            {
                if ((paramsToSync & BeepToneParamsToSync.TelephoneBeepTones) != 0 && isTelephoneEnv && isTelephoneBeepEnabled)
                {
                    return this.Adjustments["TelephoneBeepTonesLevel"];
                }

                if ((paramsToSync & BeepToneParamsToSync.MemoryChangeBeepTones) != 0 && (!isTelephoneEnv || !isTelephoneBeepEnabled))
                {
                    return this.Adjustments["MemoryChangeBeepTonesLevel"];
                }
            }

            return null;
        }

        /// <summary>
        /// Once BeepTonesEnabled is set, a telephone environment always gets the telephone enabled
        /// adjustment, without checking the TelephoneBeepTones bit. Other memories get the
        /// memory-change adjustment only when the MemoryChangeBeepTones bit is set.
        /// </summary>
        private IAdjustment GetBeepTonesEnabledAdjustmentToSync(BeepToneParamsToSync paramsToSync, bool isTelephoneEnv, bool isBeepEnabled)
        {
            if ((paramsToSync & BeepToneParamsToSync.BeepTonesEnabled) != 0)
            {
                if (isTelephoneEnv)
                {
                    return this.Adjustments["TelephoneBeepTonesEnabled"];
                }
                else if ((paramsToSync & BeepToneParamsToSync.MemoryChangeBeepTones) != 0)
                {
                    return this.Adjustments["MemoryChangeBeepTonesEnabled"];
                }
            }

            return null;
        }

        /// <summary>
        /// True when the memory's environment is a telephone environment other than M_BT_STREAMING,
        /// or either Bluetooth streaming type, and only when a TelephoneBeepTonesEnabled adjustment
        /// exists at all.
        /// </summary>
        internal bool SwitchToMemoryIndexPlaysTelephoneBeepTone(int memoryIndex)
        {
            MemoryEnvironment env = ((IFittingMdaV1)this.FittingMDA).GetMemoryEnvironment(memoryIndex);
            return (CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(env) && env != MemoryEnvironment.M_BT_STREAMING ||
                   EnumExtensions.GetMemoryEnvironmentType(env) == MemoryEnvironmentType.BluetoothStreaming || EnumExtensions.GetMemoryEnvironmentType(env) == MemoryEnvironmentType.BluetoothStreaming_Monaural) && this.Adjustments["TelephoneBeepTonesEnabled"] != null;
        }

        /// <summary>
        /// Writes the whole MDA buffer at offset 0 of the block, creating the block when it is
        /// absent; a null engineering instrument throws instead.
        /// </summary>
        private void WriteMDABuffer(MemoryTypeID memTypeId, byte[] MdaBuffer)
        {
            EngineeringInstrument engInstr = this.EngineeringInstrument;
            if (engInstr == null)
            {
                throw new AudiologyException(String.Format(CultureInfo.InvariantCulture,
                    @"Can not write MDA for memTypeId = {0} to engineering instrument because it is NULL", memTypeId));
            }
            IByteBuffer buffer = engInstr.FirmwareData.MemoryBlockCollection.CreateOrFind(memTypeId);
            // RS We assume this is always offset 0?
            buffer.Write(MdaBuffer, 0);
        }

        //Since the Tatra1 instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        //the specified block instead of the default value that is stored in the instrument definition
        public override MemoryTypeID GetMemoryType(MemoryTypeID memoryTypeID)
        {
            // Translates logical block IDs into the physical ones this firmware uses. Fixed pairs
            // include EEPROM_Memory1 to 4 going to RAM_Shared and its mirrors, and 503 going to
            // 551. The wireless configuration and information pairs resolve to block 1 or 2 from
            // CM3_BTWirelessConfigurationBlockIndex at the time of the call; index 0 keeps the
            // requested block and any other index throws. Example: with index 1, a request for
            // EEPROM_WirelessInformation2 is served from EEPROM_WirelessInformation1.
            switch (memoryTypeID)
            {
                // The following mapping is exposed to Tatra 1.0 use of GetMemoryType and used in lieu of modification
                // to interface
                case (MemoryTypeID)503:
                    // Because of this pair, code elsewhere can read a parameter from 551 and write
                    // it through 503 and reach the same block; the 503 ID also passes through the
                    // ParamAvailable rejection list first.
                    return (MemoryTypeID)551;
                case MemoryTypeID.EEPROM_Memory4LSC:
                    return (MemoryTypeID)60;
                case MemoryTypeID.EEPROM_Memory1:
                    return MemoryTypeID.RAM_Shared;
                case MemoryTypeID.EEPROM_Memory2:
                    return MemoryTypeID.RAM_SharedMirror2;
                case MemoryTypeID.EEPROM_Memory3:
                    return MemoryTypeID.RAM_SharedMirror3;
                case MemoryTypeID.EEPROM_Memory4:
                    return MemoryTypeID.RAM_SharedMirror4;
                case (MemoryTypeID)562:
                    return (MemoryTypeID)81;
                case (MemoryTypeID)55:
                    return (MemoryTypeID)87;
                case (MemoryTypeID)513:
                    return (MemoryTypeID)22;
                case MemoryTypeID.EEPROM_WirelessConfiguration1:
                case MemoryTypeID.EEPROM_WirelessConfiguration2:
                    // The -1 sentinel survives only when the RAM_CM3EEPROMInformation block lookup
                    // returns null, and that case throws below.
                    MemoryTypeID mappedMemoryTypeId = unchecked((MemoryTypeID)(-1));
                    {
                        var ramEepromMemoryCollectionEntry = this.m_engineeringInstrument.FirmwareData.MemoryBlockCollection.CreateOrFind(MemoryTypeID.RAM_CM3EEPROMInformation);
                        if (ramEepromMemoryCollectionEntry != null)
                        {
                            double paramValue = this.m_engineeringInstrument.FirmwareData.GetParamValue(
                            MemoryTypeID.RAM_CM3EEPROMInformation,
                            ParamIdentifier.CM3_BTWirelessConfigurationBlockIndex, 0);  //get Sstarc block to use for Hydra
                            // The double index is truncated by the int cast, so a stored 1.9
                            // selects block 1.
                            switch ((int)paramValue)
                            {
                                case 0:
                                    mappedMemoryTypeId = memoryTypeID; break;

                                case 1:
                                    mappedMemoryTypeId = MemoryTypeID.EEPROM_WirelessConfiguration1;
                                    break;

                                case 2:
                                    mappedMemoryTypeId = MemoryTypeID.EEPROM_WirelessConfiguration2;
                                    break;

                                default:
                                    throw new AudiologyException(
                                        "Unable to determine active EEPROM_WirelessConfiguation block for a Hydra device. Invalid value -> " +
                                        paramValue.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                    }
                    if (mappedMemoryTypeId == unchecked((MemoryTypeID)(-1)))
                    {
                        throw new AudiologyException("Unable to determine active EEPROM_WirelessConfiguation block for a Hydra device. Unable to locate RAM_CM3EEPROMInformation block");
                    }
                    return mappedMemoryTypeId;
                case MemoryTypeID.EEPROM_WirelessInformation1:
                case MemoryTypeID.EEPROM_WirelessInformation2:
                    {
                        MemoryTypeID mappedMemoryType = unchecked((MemoryTypeID)(-1));
                        // Hydra and Kodiak instrument supports two EEPROM_WirelessInformation blocks in firmware version 1.28.x and above.
                        //need to figure out which block the instrument is currently using Since 
                        if (this.m_engineeringInstrument.FirmwareData.MemoryBlockCollection.CreateOrFind(MemoryTypeID.RAM_CM3EEPROMInformation) != null)
                        {
                            double paramValue = this.m_engineeringInstrument.FirmwareData.GetParamValue(MemoryTypeID.RAM_CM3EEPROMInformation,
                                                                                                        ParamIdentifier.CM3_BTWirelessConfigurationBlockIndex,
                                                                                                        0);
                            switch ((int)paramValue)
                            {
                                case 0:
                                    mappedMemoryType = memoryTypeID;
                                    break;
                                case 1:
                                    mappedMemoryType = MemoryTypeID.EEPROM_WirelessInformation1;
                                    break;
                                case 2:
                                    mappedMemoryType = MemoryTypeID.EEPROM_WirelessInformation2;
                                    break;
                                default:
                                    throw new AudiologyException("Unable to determine active EEPROM_WirelessInformation block for a Hydra device. Invalid value -> " + paramValue.ToString(CultureInfo.InvariantCulture));
                            }
                        }

                        if (mappedMemoryType == unchecked((MemoryTypeID)(-1)))
                        {
                            throw new AudiologyException("Unable to determine active EEPROM_WirelessInformation block for a Hydra device. Unable to locate RAM_CM3EEPROMInformation block");
                        }
                        return mappedMemoryType;
                    }
                // Blocks 1007 and 1008 are returned unchanged and skip the indicator fallback in
                // the default branch.
                case (MemoryTypeID)1007:
                case (MemoryTypeID)1008:
                    return memoryTypeID;

                default:
                    // With feature 124, a missing block whose enum name contains RAM_Indicator is
                    // swapped for the EEPROM_Indicator block with the same suffix; for example,
                    // RAM_IndicatorX becomes EEPROM_IndicatorX. If that block is missing too, or
                    // the renamed text is not an enum member so that Enum.Parse throws, the call
                    // fails.
                    if (Definition.SupportsAudiologyFeature((AudiologyFeature)124))
                    {
                        // Some Tatra1 firmware versions share sparse memory block verisons with remote memory block versions
                        // so , we need to make sure we output to the correct block when no standard memory blocks are 
                        // available
                        var currentInstr = this.m_engineeringInstrument;
                        if (!currentInstr.FirmwareData.MemoryBlockExists(memoryTypeID) && memoryTypeID.ToString().Contains("RAM_Indicator"))
                        {
                            var tempMemTypeId = (MemoryTypeID)Enum.Parse(typeof(MemoryTypeID), memoryTypeID.ToString().Replace("RAM_Indicator", "EEPROM_Indicator"));
                            if (!currentInstr.FirmwareData.MemoryBlockExists(tempMemTypeId))
                            {
                                throw new Exception(
                                    String.Format(CultureInfo.InvariantCulture, "This should never happen. Memory Block {0} should exist", tempMemTypeId));
                            }
                            return tempMemTypeId;
                        }
                    }
                    return memoryTypeID;
            }
        }

        //Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        //the specified block instead of the default value that is stored in the instrument definition
        public override MemoryTypeID GetMemoryType(MemoryTypeID memoryTypeID, ParamIdentifier paramID)
        {
            // Parameter-specific redirects are checked before the general block mapping.
            // CMR_AdaptPeriodUsed in 503 or 551 goes to RAM_Shared. Five listed identifiers in 60
            // or EEPROM_Memory4LSC go to 590. Two identifiers in 534 go to 563. Every other pair
            // falls through to GetMemoryType(memoryTypeID).
            switch (memoryTypeID)
            {
                case (MemoryTypeID)503://for Tatra1.0 Adapt Mems
                case (MemoryTypeID)551://for Tatra1.0 Adapt Mems
                    if (paramID == ParamIdentifier.CMR_AdaptPeriodUsed)
                    {
                        return MemoryTypeID.RAM_Shared;
                    }
                    break;

                case (MemoryTypeID)60:
                case MemoryTypeID.EEPROM_Memory4LSC:
                    if (paramID == (ParamIdentifier)742 ||
                            paramID == (ParamIdentifier)743 ||
                            paramID == (ParamIdentifier)744 ||
                            paramID == (ParamIdentifier)1271 ||
                            paramID == (ParamIdentifier)1272)
                    {
                        return (MemoryTypeID)590;//for tatra1.0
                    }
                    break;
                case (MemoryTypeID)534:
                    if (paramID == (ParamIdentifier)334 || paramID == (ParamIdentifier)345)
                    {
                        return (MemoryTypeID)563;
                    }
                    break;
                default:
                    break;
            }
            // Fallthrough case: for example, any other identifier in EEPROM_Memory4LSC ends in
            // block 60 through the general table.
            return GetMemoryType(memoryTypeID);
        }

        //Since the Hydra/Kodiak instrument supports both EEPROM_WirelessInformation blocks, use the value stored in
        //the specified block instead of the default value that is stored in the instrument definition
        public override MemoryTypeID GetMemoryType(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID)
        {
            // Acoustic identifiers never change the block; only the general mapping applies.
            return GetMemoryType(memoryTypeID);
        }

        public override ParamIdentifier GetParamID(ParamIdentifier paramID)
        {
            // Note: the expected ParamIDs to be passed into the Hydra Instrument has not changed
            // from the expected ParamIDs defined on the older instruments. The below mapping is temporary
            // until the firmware implements its parameters to match the 'defines.h' file used by other applications.
            if (paramID == ParamIdentifier.CM3LSCSessionNumber)
            {
                return (ParamIdentifier)ParamIdentifier.CM3LSCSessionNumber;
            }

            return paramID;
        }


        /// <summary>
        /// Returns false for parameters that we know are not available in the memory type
        /// </summary>
        private static bool ParamAvailable(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic paramID)
        {
            // Two acoustic parameters are reported unavailable in the listed memory blocks, and
            // every other block and parameter pair passes. The check runs on the caller's block ID
            // before any mapping.
            if (memoryTypeID == (MemoryTypeID)33 ||
                memoryTypeID == (MemoryTypeID)60 ||
                memoryTypeID == (MemoryTypeID)503 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory1 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory2 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory3 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory4 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory4LSC)
            {
                switch (paramID)
                {
                    case ParamIdentifierAcoustic.RemoteBeepTonesAttenuationAt60dB:
                    case ParamIdentifierAcoustic.ReceiverLevelAtHighPowerSetting_0dB:
                        return false;
                }
            }
            return true;
        }

        private static bool ParamAvailable(MemoryTypeID memoryTypeID, ParamIdentifier paramID)
        {
            // Eleven identifiers are rejected in block 503 and the EEPROM memory blocks. The check
            // uses the unmapped block, so the same identifier addressed directly to RAM_Shared
            // passes.
            if (memoryTypeID == (MemoryTypeID)503 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory1 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory2 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory3 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory4 ||
                memoryTypeID == MemoryTypeID.EEPROM_Memory4LSC)
            {
                switch (paramID)
                {
                    case (ParamIdentifier)115:
                    case (ParamIdentifier)133:
                    case (ParamIdentifier)238:
                    case (ParamIdentifier)239:
                    case (ParamIdentifier)245:
                    case (ParamIdentifier)659:
                    case (ParamIdentifier)671:
                    case (ParamIdentifier)672:
                    case (ParamIdentifier)677:
                    case (ParamIdentifier)678:
                    case (ParamIdentifier)679:
                        return false;
                }
            }

            return true;
        }

        // Dealing with the same size of param set on different firmware and different memory block.
        // In this section, we will try our best to keep the original value in the limit of memory editor.
        // If we cannot keep the original value, we need to use some existing value holder and make the best answer.

        // Tatra converts the subjective parameters into objective parameters before passing the data to the 
        // RAM_SharedMecoMemory1 block OR the EEPROM_MecoMemory block (depending on whether it is Evanston
        // or pre-Evanston firmware). On Evanston and later firmware, the final address
        // of the translated subjective param/address pairs is found in EEPROM_CommonInformation within
        // Memory Editor. Unfortunately, firmware does not have a 127-129 offset check to determine which 
        // memory block to go to - instead they follow pre-processor tags to determine which block to use.
        // These should not be adaptable by the user, since their sole purpose is to transfer the data
        // from the subjective address into the objective address.
        private ParamIdentifier SubjectiveSpaceParameterTranslation(ParamIdentifier paramID)
        {
            // Renames only when the identifier does not exist in EEPROM_MecoMemory: 106 becomes
            // 9190, 172 becomes 9191, 109 becomes 9193 and 110 becomes 9192. Every other
            // identifier comes back as passed.
            if (!this.m_engineeringInstrument.FirmwareData.ParamExists(MemoryTypeID.EEPROM_MecoMemory, paramID, 0))
            {
                switch (paramID)
                {
                    // This check is needed because Evanston and later firmware utilizes a new memory
                    // layout, and all existing instruments should not change their Tag/Value pair to
                    // retain interchange of old Memory Editor setups.
                    case (ParamIdentifier)106:
                        return (ParamIdentifier)9190;
                    case (ParamIdentifier)172:
                        return (ParamIdentifier)9191;
                    case (ParamIdentifier)109:
                        return (ParamIdentifier)9193;
                    case (ParamIdentifier)110:
                        return (ParamIdentifier)9192;
                }
            }

            return paramID;
        }

        // Meco testing uses System.Thread.Thread calls, which do not play well with the managed threadpool when it runs out of
        // threads. Disabling this event while hardware is plugged in and connected to the instrument will allow Meco testing to
        // complete. This hack is needed until we can get a reasonable fix in the managed threadpool.
        public override void BeginModelChangedAndAdjPosChangedEventSuppression(int memoryIndex)
        {
            // After the base suppression, each channel's MaxOutput adjustment starts a min/max
            // measurement and adjacent-channel enforcement is suppressed.
            // EndModelChangedAndAdjPosChangedEventSuppression undoes both for the same memory, so
            // the two calls are paired per memory index.
            base.BeginModelChangedAndAdjPosChangedEventSuppression(memoryIndex);

            // Meco testing also uses a Global Ref Count Min/Max adjustment that causes similar issues than ModelAdapt. Disable
            // while connected to the instrument.
            foreach (IChannel channel in this.GetMemory(memoryIndex).Channels)
            {
                IMinMaxMeasurableAdjustment adj = (IMinMaxMeasurableAdjustment)channel.Adjustments["MaxOutput"];
                adj.BeginMinMaxMeasurement();
            }

            this.GetAdjacentChannelConstraintEnforcer().BeginEnforcementSuppressionScope();
        }

        public override void EndModelChangedAndAdjPosChangedEventSuppression(int memoryIndex)
        {
            // Mirrors the begin call: base first, then the measurement ends on every channel, then
            // the enforcement scope closes.
            base.EndModelChangedAndAdjPosChangedEventSuppression(memoryIndex);

            foreach (IChannel channel in this.GetMemory(memoryIndex).Channels)
            {
                IMinMaxMeasurableAdjustment adj = channel.Adjustments["MaxOutput"];
                adj.EndMinMaxMeasurement();
            }

            this.GetAdjacentChannelConstraintEnforcer().EndEnforcementSuppressionScope();
        }

        /// <summary>
        /// When something changed and sequence-finished events are not suppressed, voice indicators
        /// and self-learning are refreshed with the transaction counter raised by one. The counter
        /// is restored in finally even if the refresh throws, and the base end logic runs
        /// afterwards in every case.
        /// </summary>
        protected override void OnEndAdjustmentChangeTransaction(bool anyAdjustmentActuallyChangedThisSequence)
        {
            if (anyAdjustmentActuallyChangedThisSequence && !this.SuppressFiringAdjustmentPositionChangeSequenceFinished())
            {
                this.m_countCurrentlyInAdjustmentsChangeTransaction++;
                try
                {
                    MoveVoiceIndicatorsAtGainOrMaxOutputChangeAtEndOfTransaction();
                }
                finally
                {
                    this.m_countCurrentlyInAdjustmentsChangeTransaction--;
                }
            }
            base.OnEndAdjustmentChangeTransaction(anyAdjustmentActuallyChangedThisSequence);
        }

        /// <summary>
        /// Called when gain or max output moves. It marks the transaction and the memory, so the
        /// end-of-transaction refresh knows which memories need self-learning refreshed. The
        /// dictionary is created on first use, so whenever the flag is set the dictionary exists.
        /// </summary>
        public void RecordGainMovement(int memoryIndex)
        {
            this.m_gainOrMaxOutputHasMovedForThisTx = true;
            if (this.m_gainMovedByMemory == null)
            {
                this.m_gainMovedByMemory = new Dictionary<int, bool>();
            }

            this.m_gainMovedByMemory[memoryIndex] = true;
        }

        /// <summary>
        /// Set by RecordGainMovement and cleared once the refresh at transaction end has run.
        /// </summary>
        private bool m_gainOrMaxOutputHasMovedForThisTx;
        /// <summary>
        /// Flags keyed by memory index; entries are reset to false after a refresh rather than
        /// removed.
        /// </summary>
        private Dictionary<int, bool> m_gainMovedByMemory;

        /// <summary>
        /// Voice indicators are refreshed once for the whole instrument, and self-learning only for
        /// memories recorded since the last refresh. Example: gain moved in memories 0 and 2
        /// refreshes self-learning for those two and leaves memory 1 alone.
        /// </summary>
        private void MoveVoiceIndicatorsAtGainOrMaxOutputChangeAtEndOfTransaction()
        {
            if (this.m_gainOrMaxOutputHasMovedForThisTx)
            {
                CommonAdjustmentFunctions.RefreshVoiceIndicatorsAfterGainChange(this);

                foreach (IMemory memory in this.GetAllMemories())
                {
                    if (this.m_gainMovedByMemory.ContainsKey(memory.MemoryIndex) && this.m_gainMovedByMemory[memory.MemoryIndex])
                    {
                        CommonAdjustmentFunctions.RefreshSelfLearningAfterGainChange(this, memory.MemoryIndex);
                        this.m_gainMovedByMemory[memory.MemoryIndex] = false;
                    }
                }

                this.m_gainOrMaxOutputHasMovedForThisTx = false;
            }
        }

        /// <summary>
        /// After an undo, voice indicators are refreshed and the other side's indicator and alert
        /// state is recalculated; the alarm list filled by that call is thrown away.
        /// </summary>
        protected override void PostUndoDeserializeActions(byte[] blobState)
        {
            CommonAdjustmentFunctions.RefreshVoiceIndicatorsAfterGainChange(this);

            // Recalculate the Binaural Hearing indicator
            IAudiologyInstrument otherInstrument = this.GetOtherSideInstrument();
            if (otherInstrument != null)
            {
                // A new empty list is passed each time, so alarm emissions found during this
                // recalculation are not kept.
                List<IndicatorID> alarmBeepEmissions = new List<IndicatorID>();
                CommonAdjustmentFunctions.CalculateAvailableIndicatorAndAlertState(otherInstrument, false, alarmBeepEmissions);
            }
        }

        /// <summary>
        /// Sets each channel's LowThreshold to its LTASS default position; channels without that
        /// adjustment are skipped.
        /// </summary>
        protected override void SetThresholdsToDefault(int memoryIndex)
        {
            foreach (IChannel channel in this.GetMemory(memoryIndex).Channels)
            {
                IAdjustment adj = channel.Adjustments["LowThreshold"];
                if (adj != null)
                {
                    adj.Position = ((HIALowThresholdAdjustment)adj).GetDefaultLTASSPosition();
                }
            }
        }

        /// <summary>
        /// indicates if the instrument is at least of Tatra 1_2 firmware version
        /// </summary>
        protected bool isTatra1_2OrHigherInstrument
        {
            get
            {
                // Each access asks the builder again; none of these three version checks is
                // cached.
                return HIAInstrumentBuilder.IsTatraFirmwareVersionOnInstrumentHigherThan1_1(this);
            }
        }
        /// <summary>
        /// indicates if the instrument is at least of Evanston firmware version
        /// </summary>
        protected bool isEvanstonFirmwareOrHigher
        {
            get
            {
                return HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(this);
            }
        }
        /// <summary>
        /// indicates if the instrument is at least of Florence firmware version
        /// </summary>
        protected bool IsFlorenceFirmwareVersionOrHigher
        {
            get
            {
                return HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(this);
            }
        }

        public override SortedList<int, int[]> VerifyComfortFrequencyChannelIndexMap
        {
            get
            {
                // Override the HIA implementation; if the acoustic plumbing is open, filter out the low-bucket freqs
                SortedList<int, int[]> freqDictionary = base.VerifyComfortFrequencyChannelIndexMap;

                AcousticPlumbingItem plItem = this.Model.AcousticPlumbingItem;
                if (plItem != null && plItem.IsOpen)
                {
                    SortedList<int, int[]> plFreqDictionary = new SortedList<int, int[]>();
                    for (int i = 0; i < freqDictionary.Count; i++)
                    {
                        int freq = freqDictionary.Keys[i];

                        // PL assembly only uses the frequencies 1000 and above
                        if (freq >= 1000)
                        {
                            plFreqDictionary.Add(freq, freqDictionary.Values[i]);
                        }
                    }

                    return plFreqDictionary;
                }
                else
                {
                    return freqDictionary;
                }
            }

        }

        /// <summary>
        /// Clears the flag through the channel overload at channel 0; firmware without the
        /// parameter is left alone.
        /// </summary>
        public override void ClearRechargeableBattHasBeenUsedFlag()
        {
            if (m_engineeringInstrument.FirmwareData.ParamExists((MemoryTypeID)551, ParamIdentifier.ChangeableBatteryFlag, 0))
            {
                SetParamValue((MemoryTypeID)551, ParamIdentifier.ChangeableBatteryFlag, 0, 0, false);
            }
        }

        public override void SaveFullAutoAccState()
        {
            // Do nothing at this time - see Unwired overriden implementation  
        }

        public override void RestoreFullAutoAccState()
        {
            // Do nothing at this time - see Unwired overriden implementation  
        }

        /// <summary>
        /// For every memory and each of the first DSPChannelCount channels, the economy gain offset
        /// from block 1044 is subtracted from both CMR_AdaptedGain and CMR_AdaptSpeech. Example: an
        /// offset of 3 with adapted gain 10 and adapt speech 6 leaves 7 and 3. Each call subtracts
        /// again, so it should run once per stop.
        /// </summary>
        public virtual void SubtractGainOffsetsFromFinalSettingsOnStopAutoAcc(int DSPChannelCount)
        {
            foreach (IMemory memory in GetAllMemories())
            {
                MemoryTypeID firmwareMemoryTypeId = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                for (int chnl = 0; chnl < DSPChannelCount; chnl++)
                {
                    // The same offset channel from block 1044 serves every memory; only the target
                    // block changes per memory.
                    double gainOffset = GetParamValue((MemoryTypeID)1044, ParamIdentifier.AADGainOffsetEconomy, chnl);
                    double gainOffsetAddedToUser = GetParamValue(firmwareMemoryTypeId, ParamIdentifier.CMR_AdaptedGain, chnl);
                    SetParamValue(firmwareMemoryTypeId, ParamIdentifier.CMR_AdaptedGain, chnl, gainOffsetAddedToUser - gainOffset);
                    double gainOffsetAddedToUnaidedLt = GetParamValue(firmwareMemoryTypeId, ParamIdentifier.CMR_AdaptSpeech, chnl);
                    SetParamValue(firmwareMemoryTypeId, ParamIdentifier.CMR_AdaptSpeech, chnl, gainOffsetAddedToUnaidedLt - gainOffset);
                }
            }
        }

        /// <summary>
        /// After the base refresh, a matrix-changed broadcast goes out only when both a feature
        /// builder and its notification center exist.
        /// </summary>
        public override void MatrixChangeRefresh()
        {
            base.MatrixChangeRefresh();
            if (this.FeatureBuilder != null)
            {
                var notificationCenter = FeatureBuilder.GetFeatureNotificationCenter<IInstrumentMatrixChangedNotification>();
                if (notificationCenter != null)
                {
                    notificationCenter.BroadcastInstrumentMatrixChangedNotification();
                }
            }
        }

        #endregion
    }
}
