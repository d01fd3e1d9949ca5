/*
 * Takes a snapshot of a Tatra instrument's state into one TatraSerializationObject, which callers
 * read through SerializationObject once they have called the Serialize methods they need. Most
 * block methods go through SerializeDigitalParameterStates, which reads the firmware parameter
 * definitions of one memory type and stores a value for each parameter and channel, keyed by that
 * memory type. Fitting data becomes XML text, while self-learning, linked memories, the model and
 * the reminder interval are copied from the instrument's own objects. Calls share the one result
 * object, so a block method may run only once per instance, whereas fields set by assignment keep
 * the value from the last call.
 */
using Zenrovio.Dormerex;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Each empty interface method leaves its part of SerializationObject untouched, so a caller
    /// that relies on it gets nothing from this serializer.
    /// </summary>
    internal class ObjectTatraInstrumentSerializer : ITatraInstrumentSerializer
    {
        private TatraInstrument m_tatraInstrument;
        /// <summary>
        /// The same object as m_tatraInstrument, cast so that firmware data, raw parameter values
        /// and parameter wrappers can be reached.
        /// </summary>
        private EngineeringInstrument m_engineeringInstrument;
        /// <summary>
        /// Used only by SerializeBluetoothBlocks to choose which wireless blocks to capture.
        /// </summary>
        private SerializationHelper _serializationHelper = null;

        /// <summary>
        /// Created once in the constructor and filled in place, so every Serialize call adds to the
        /// same snapshot.
        /// </summary>
        public TatraSerializationObject SerializationObject { get; private set; }

        public ObjectTatraInstrumentSerializer(TatraInstrument tatraInstrument, SerializationHelper serializationHelper)
        {
            m_tatraInstrument = tatraInstrument;
            // The direct cast throws InvalidCastException when the instrument is not an
            // EngineeringInstrument, so construction fails before any serialization can start.
            m_engineeringInstrument = (EngineeringInstrument)tatraInstrument;
            _serializationHelper = serializationHelper;
            SerializationObject = new TatraSerializationObject();
        }

        /// <summary>
        /// Captures every parameter of one block. A block without a parameter collection is still
        /// stored with an empty array, and capturing the same block twice throws because
        /// Dictionary.Add rejects a duplicate key.
        /// </summary>
        private void SerializeDigitalParameterStates(MemoryTypeID memType)
        {
            List<TatraSerializationObject.ParameterState> parameterStatesList = new List<TatraSerializationObject.ParameterState>();
            var parameterCollection = m_engineeringInstrument.FirmwareData.GetParameterCollection(memType);
            if (parameterCollection != null)
            {
                foreach (var item in parameterCollection.ParameterDefinitionList)
                {
                    parameterStatesList.Add(new TatraSerializationObject.ParameterState()
                    {
                        Channel = (int)item.Channel,
                        MemoryType = memType,
                        ParamID = item.ParameterIdentifier,
                        Value = m_engineeringInstrument.GetParamValue(memType, item.ParameterIdentifier, (int)item.Channel)
                    });
                }
            }
            // Add, not the indexer: each block may be serialized only once per serializer
            // instance.
            SerializationObject.DigitalParameterStates.Add(memType, parameterStatesList.ToArray());
        }

        public void SerializeInstrumentBuilderInputs() { }

        public void SerializeAudiologyIdentity() { }

        public void SerializeFirmwareConfig() { }

        public void SerializeFirmwareVersion() { }

        public void SerializeFittingMda(bool serializeForUndo)
        {
            // The writer fills this builder, and its text becomes the stored fitting string once
            // writing ends.
            StringBuilder sb = new StringBuilder();

            // InvariantCulture keeps numbers in the XML independent of the device locale, so the
            // text loads the same way wherever it is restored.
            XmlTextWriter xmlWriter = new XmlTextWriter(new StringWriter(sb, CultureInfo.InvariantCulture));
            if (serializeForUndo)
            {
                // The undo form must be restored through DeserializeIntoForUndo; the plain
                // WriteXml form has no matching restore here.
                m_tatraInstrument.FittingMDA.WriteXmlForUndo(xmlWriter);
            }
            else
            {
                m_tatraInstrument.FittingMDA.WriteXml(xmlWriter);
            }

            // Plain assignment, so a second call replaces the first string instead of throwing as
            // the block methods do.
            SerializationObject.FittingMDA = sb.ToString();
        }

        public void SerializeMicAndRecvrCalibExtensionData()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_MicAndReceiverCalibExtensionData);
        }

        public void SerializeFirmwareFeatureVersions()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_AdditionalFeatures);
        }

        public void SerializeSurfWirelessConfiguration()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_SurfWirelessConfiguration);
        }

        public void SerializeReceiverLinearity()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_ReceiverLinearity);
        }

        /// <summary>
        /// Memory1 to Memory6 map one to one onto the Prog1 to Prog6 blocks, each stored under its
        /// own key.
        /// </summary>
        public void SerializeMemory1()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_Prog1);
        }

        public void SerializeMemory2()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_Prog2);
        }

        public void SerializeMemory3()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_Prog3);
        }

        public void SerializeMemory4()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_Prog4);
        }

        public void SerializeMemory5()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_Prog5);
        }

        public void SerializeMemory6()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_Prog6);
        }

        public void SerializeGlobalParameters_Digital()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_GlobalParameters);
        }

        public void SerializeGlobalParameters_Acoustic()
        {
            List<TatraSerializationObject.ParameterState> parameterStatesList = new List<TatraSerializationObject.ParameterState>();
            // Parameters are read through the wrapper objects rather than firmware definitions,
            // and each record keeps the wrapper's own channel and memory type.
            InstrumentParameterWrappers instrumentGlobalParameters = m_engineeringInstrument.GetInstrumentParameters(MemoryTypeID.EEPROM_GlobalParameters);
            if (instrumentGlobalParameters != null)
            {
                foreach (InstrumentParameterWrapper globalParameter in instrumentGlobalParameters)
                {
                    // Only global parameters the translator reports as acoustic are kept; the
                    // whole global block is captured separately by
                    // SerializeGlobalParameters_Digital.
                    if (m_engineeringInstrument.AcousticParameterTranslator.IsAcoustic(globalParameter.ParamId))
                    {
                        parameterStatesList.Add(new TatraSerializationObject.ParameterState()
                        {
                            Channel = globalParameter.Channel,
                            MemoryType = globalParameter.MemType,
                            ParamID = globalParameter.ParamId,
                            Value = globalParameter.Value
                        });
                    }
                }
            }
            // Always assigned, even as an empty array, so the deserializer can iterate it without
            // a null check.
            SerializationObject.AcousticGlobalParameterStates = parameterStatesList.ToArray();
        }

        public void SerializeSelfLearningStates()
        {
            // When the feature is not supported, SelfLearningStates stays null; the deserializer
            // makes the same check and does not read it.
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning))
            {
                List<TatraSerializationObject.SelfLearningState> selfLearningStates = new List<TatraSerializationObject.SelfLearningState>();

                // Memories are visited in the order GetAllMemories returns them, and each record
                // carries its MemoryIndex, so that order is not needed to match a record to its
                // memory.
                foreach (IMemory iMemory in m_tatraInstrument.GetAllMemories())
                {
                    // Memories without self-learning data are left out, and restoring does not
                    // clear data that appeared on them later.
                    if (iMemory.SelfLearning != null)
                    {
                        TatraSerializationObject.SelfLearningState selfLearningState = new TatraSerializationObject.SelfLearningState()
                        {
                            MemoryIndex = iMemory.MemoryIndex,
                            SelfLearningData = iMemory.SelfLearning.SerializeStateData()
                        };
                        selfLearningStates.Add(selfLearningState);
                    }
                }

                // Reassigned on every call, so repeating this method replaces the earlier array.
                SerializationObject.SelfLearningStates = selfLearningStates.ToArray();
            }
        }

        public void SerializeEngineeringIdentity() { }

        public void SerializeLinkedMemories()
        {
            // Stores the result of GetState from the linked-memories object, replacing any value
            // from a previous call.
            SerializationObject.LinkedMemories = m_tatraInstrument.Memories.LinkedMemories.GetState();
        }

        public void SerializeDataLog() { }

        public void SerializeDataLogParameters() { }

        public void SerializeModel(bool serializeForUndo)
        {
            // The undo flag is passed on to the model, so undo and normal snapshots can differ in
            // what the model writes.
            SerializationObject.Model = m_tatraInstrument.Model.Serialize(serializeForUndo);
        }

        public void SerializeReminderInterval()
        {
            // Copied as is; a later change to the instrument's interval does not alter the
            // snapshot.
            SerializationObject.ReminderInterval = m_tatraInstrument.ReminderDateInterval;
        }

        public void SerializeSelfDiagnostics() { }

        /// <summary>
        /// Both wireless information blocks are captured whatever the active index, because the
        /// restore may need either. Index 1 maps to the first block and 2 to the second.
        /// </summary>
        public void SerializeBluetoothBlocks()
        {
            // The three IDs are added to one dictionary, so the call throws if any two of them are
            // equal or if one of those blocks was captured earlier on this instance.
            SerializeDigitalParameterStates(_serializationHelper.GetCM3Block());
            SerializeDigitalParameterStates(_serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(1));
            SerializeDigitalParameterStates(_serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(2));
        }

        public void SerializeAutoAcclimatizationLog()
        {
            SerializeDigitalParameterStates(MemoryTypeID.EEPROM_AutoAcclimatizationLog);
        }

        public void SerializeOCLMaxThreshold()
        {
            // Without the feature the block is skipped, and DigitalParameterStates then has no
            // entry for it at all, which differs from the empty array stored for a block without a
            // parameter collection.
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.OutputMaximumAssist))
            {
                SerializeDigitalParameterStates(MemoryTypeID.EEPROM_OCLMaxThreshold);
            }
        }

        public void SerializeIndicatorBlocks()
        {
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.IndicatorTone))
            {
                // Where runs lazily inside the loop, so a block that the firmware data does not
                // contain is never passed to SerializeDigitalParameterStates and gets no entry.
                foreach (MemoryTypeID iMemory in CommonAdjustmentFunctions.Tesla.GetGen3IndicatorBlocks().Where(m => m_engineeringInstrument.FirmwareData.MemoryBlockExists(m)))
                {
                    SerializeDigitalParameterStates(iMemory);
                }
            }
        }
    }
}
