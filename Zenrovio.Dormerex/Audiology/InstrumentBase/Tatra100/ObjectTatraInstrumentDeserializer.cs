/*
 * Restores a Tatra instrument's state from a TatraSerializationObject snapshot, one interface
 * method per part of that state. Most methods call RestoreDigitalParameters with one memory block,
 * and that method writes each saved parameter back through the engineering instrument. Other parts
 * are passed as strings to the instrument's own objects: the fitting MDA through XML, plus the
 * model, linked memories and self-learning data. Self-learning, the OCL maximum threshold and the
 * indicator blocks are restored only when the instrument's definition supports the matching
 * audiology feature. The Bluetooth method asks SerializationHelper whether to restore the CM3
 * block, and which wireless-information block the saved values go into.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.ProviderInterfaces;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System;
using System.Linq;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Holds no state of its own beyond the snapshot, so one instance can restore the same snapshot
    /// onto the instrument more than once.
    /// </summary>
    internal class ObjectTatraInstrumentDeserializer : ITatraInstrumentDeserializer
    {
        private readonly TatraInstrument m_tatraInstrument;
        /// <summary>
        /// Refers to the same object as m_tatraInstrument, cast in the constructor, and gives
        /// access to SetParamValue and FirmwareData.
        /// </summary>
        private readonly EngineeringInstrument m_engineeringInstrument;
        private readonly TatraSerializationObject m_serializedState;
        private readonly SerializationHelper _serializationHelper = null;

        public ObjectTatraInstrumentDeserializer(TatraInstrument tatraInstrument, SerializationHelper serializationHelper, TatraSerializationObject serializedState)
        {
            m_tatraInstrument = tatraInstrument;
            _serializationHelper = serializationHelper;
            // The cast throws InvalidCastException if the Tatra instrument is not also an
            // EngineeringInstrument, so construction fails before any restore starts.
            m_engineeringInstrument = (EngineeringInstrument)tatraInstrument;
            m_serializedState = serializedState;
        }

        /// <summary>
        /// Does nothing when the snapshot has no entry for memType. Each value is written to the
        /// memory type stored in its own ParameterState, not to memType. The key only chooses which
        /// saved array to replay.
        /// </summary>
        private void RestoreDigitalParameters(MemoryTypeID memType)
        {
            if (m_serializedState.DigitalParameterStates.ContainsKey(memType))
            {
                foreach (TatraSerializationObject.ParameterState parameterState in m_serializedState.DigitalParameterStates[memType])
                {
                    m_engineeringInstrument.SetParamValue(parameterState.MemoryType, parameterState.ParamID, parameterState.Channel, parameterState.Value);
                }
            }
        }

        /// <summary>
        /// Empty bodies such as this one leave that part of the instrument as it is.
        /// </summary>
        public void DeserializeDataLog() { }

        public void DeserializeEngineeringIdentity() { }

        public void DeserializeFirmwareVersion() { }

        public void DeserializeFittingMDA()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities named in the
            // saved MDA text.
            doc.XmlResolver = null;
            doc.LoadXml(m_serializedState.FittingMDA);
            // The reader starts at the root element, so the fitting MDA reads only its own content
            // and not the document node.
            XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement);
            // Uses the undo variant of deserialization, not a plain DeserializeInto like the one
            // used for the model.
            m_tatraInstrument.FittingMDA.DeserializeIntoForUndo(reader);
        }

        public void DeserializeGlobalParameters_Acoustic()
        {
            // Global acoustic values are not grouped by block. The whole saved array is replayed,
            // and each entry carries its own memory type.
            foreach (TatraSerializationObject.ParameterState parameterState in m_serializedState.AcousticGlobalParameterStates)
            {
                m_engineeringInstrument.SetParamValue(parameterState.MemoryType, parameterState.ParamID, parameterState.Channel, parameterState.Value);
            }
        }

        public void DeserializeSelfLearningStates()
        {
            // When the definition lacks self-learning, the saved self-learning states are ignored
            // and the memories are left untouched.
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning))
            {
                foreach (TatraSerializationObject.SelfLearningState iSelfLearningState in m_serializedState.SelfLearningStates)
                {
                    // Creates the self-learning object on demand, so saved data can be loaded into
                    // a memory that has never had one.
                    if (m_tatraInstrument.GetMemory(iSelfLearningState.MemoryIndex).SelfLearning == null)
                    {
                        m_tatraInstrument.GetMemory(iSelfLearningState.MemoryIndex).SelfLearning = new SelfLearningBase(m_tatraInstrument, iSelfLearningState.MemoryIndex);
                    }
                    m_tatraInstrument.GetMemory(iSelfLearningState.MemoryIndex).SelfLearning.DeserializeStateData(iSelfLearningState.SelfLearningData);
                }
            }
        }

        public void DeserializeGlobalParameters_Digital()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_GlobalParameters);
        }

        public void DeserializeMemory1()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_Prog1);
        }

        public void DeserializeMemory2()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_Prog2);
        }

        public void DeserializeMemory3()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_Prog3);
        }

        public void DeserializeMemory4()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_Prog4);
        }

        public void DeserializeMemory5()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_Prog5);
        }

        public void DeserializeMemory6()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_Prog6);
        }

        public void DeserializeMicAndRecvrCalibExtensionData()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_MicAndReceiverCalibExtensionData);
        }

        public void DeserializeModel()
        {
            m_tatraInstrument.Model.DeserializeInto(m_serializedState.Model);
        }

        public void DeserializeReceiverLinearity()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_ReceiverLinearity);
        }

        public void DeserializeReminderDate()
        {
            m_tatraInstrument.SetReminderDate(m_serializedState.ReminderInterval);
        }

        public void DeserializeSelfDiagnostics() { }

        public void DeserializeFirmwareFeatureVersions()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_AdditionalFeatures);
        }

        public void DeserializeSurfWirelessConfiguration()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_SurfWirelessConfiguration);
        }

        public void DeserializeAutoAcclimatizationLog()
        {
            RestoreDigitalParameters(MemoryTypeID.EEPROM_AutoAcclimatizationLog);
        }

        public void DeserializeOCLMaxThreshold()
        {
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.OutputMaximumAssist))
            {
                RestoreDigitalParameters(MemoryTypeID.EEPROM_OCLMaxThreshold);
            }
        }

        public void DeserializeIndicatorBlocks()
        {
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.IndicatorTone))
            {
                // Only the indicator blocks that exist in this firmware's data are restored. A
                // Gen3 block the firmware lacks is skipped, even if the snapshot holds values for
                // it.
                foreach (MemoryTypeID iMemory in CommonAdjustmentFunctions.Tesla.GetGen3IndicatorBlocks().Where(m => m_engineeringInstrument.FirmwareData.MemoryBlockExists(m)))
                {
                    RestoreDigitalParameters(iMemory);
                }
            }
        }

        public void DeserializeLinkedMemories()
        {
            m_tatraInstrument.Memories.LinkedMemories.SetState(m_serializedState.LinkedMemories);
        }

        // Identity MDA is never undone
        public IAudiologyIdentityMdaV1 DeserializeIdentityMDA()
        {
            throw new NotSupportedException();
        }

        public void DeserializeBluetoothMemoryBlocks()
        {
            // The CM3 block is restored only when the saved in-use index is nonzero and the
            // instrument's index is zero.
            if (_serializationHelper.IsDeserializationOfActiveCM3MemoryIndexNeeded(m_serializedState, m_engineeringInstrument))
            {
                RestoreDigitalParameters(_serializationHelper.GetCM3Block());
            }

            // This overload takes the value of the last entry saved for the CM3 block, or 0 when
            // the snapshot has no such block.
            double activeSerializedCM3Index = _serializationHelper.GetActiveCM3MemoryIndexFromInstrument(m_serializedState);
            double activeInstrumentCM3Index = _serializationHelper.GetActiveCM3MemoryIndexFromInstrument(m_engineeringInstrument);

            var eepromSerializedWirelessInfoBlock = MemoryTypeID.Undefined;
            eepromSerializedWirelessInfoBlock = _serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(activeSerializedCM3Index);
            // Either conversion throws AudiologyException when the index truncates to anything
            // other than 0, 1 or 2.
            var eepromInstrumentWirelessInfoBlock = _serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(activeInstrumentCM3Index);

            if (m_serializedState.DigitalParameterStates.ContainsKey(eepromSerializedWirelessInfoBlock))
            {
                foreach (TatraSerializationObject.ParameterState parameterState in m_serializedState.DigitalParameterStates[eepromSerializedWirelessInfoBlock])
                {
                    // Values are written to the block that is active on the instrument, not the
                    // saved block. For example, a saved index of 2 and an instrument index of 1
                    // copy the values saved under the second wireless block into the first.
                    m_engineeringInstrument.SetParamValue(eepromInstrumentWirelessInfoBlock, parameterState.ParamID, parameterState.Channel, parameterState.Value);
                }
            }
        }

        public void DeserializeDataLogParameters() { }
    }
}
