/*
 * Loads a serialized instrument XML string once into an XmlDocument and restores the instrument's
 * state from it, one section at a time. Most step methods find the first element with a given tag
 * name anywhere in the document, take its inner XML and pass it to the engineering instrument's
 * DeserializeParameters. A section whose tag is absent is skipped without error. Other steps hand
 * their section to parts of the tatra instrument, such as the fitting MDA, model, data log, self
 * diagnostics, linked memories and reminder date. Static helpers pull the parameters out of two
 * memory block sections and report the parameter identifiers that differ between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Engineering.Firmware.Data;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// The steps do not call each other, so the caller chooses which ones run and in what order.
    /// The one ordering kept inside a step is in DeserializeBluetoothMemoryBlocks, where CM3RAM is
    /// applied before the wireless block is chosen.
    /// </summary>
    public class XmlTatraInstrumentDeserializer : ITatraInstrumentDeserializer
    {
        #region Variables

        private readonly TatraInstrument m_tatraInstrument;
        /// <summary>
        /// This is the same object as m_tatraInstrument, seen through the EngineeringInstrument
        /// type, so parameter writes made through either field land on one instrument.
        /// </summary>
        private readonly EngineeringInstrument m_engineeringInstrument;
        /// <summary>
        /// The raw string is kept because the fitting and identity MDA steps read from the text
        /// itself rather than from the parsed document.
        /// </summary>
        private readonly string m_serializedData;
        /// <summary>
        /// The document is parsed once in the constructor and shared by every step, so no step
        /// parses the XML again.
        /// </summary>
        private readonly XmlDocument m_xmlDocument;
        private readonly SerializationHelper _serializationHelper;

        #endregion Variables

        #region Constructor

        public XmlTatraInstrumentDeserializer(TatraInstrument tatraInstrument, SerializationHelper serializationHelper, string serializedData)
        {
            m_tatraInstrument = tatraInstrument;
            _serializationHelper = serializationHelper;
            // This cast throws InvalidCastException when the given TatraInstrument is not also an
            // EngineeringInstrument, so a mismatched instrument fails here rather than in a later
            // step.
            m_engineeringInstrument = (EngineeringInstrument)tatraInstrument;
            m_serializedData = serializedData;
            m_xmlDocument = new XmlDocument();
            // With a null resolver, the document does not fetch external DTDs or entities while
            // loading.
            m_xmlDocument.XmlResolver = null;
            // LoadXml throws XmlException on malformed text, so a bad string stops construction
            // before any step can run.
            m_xmlDocument.LoadXml(serializedData);
        }

        #endregion Constructor

        #region Deserialization Steps

        public void DeserializeFittingMDA()
        {
            var mdatype = TatraInstrumentBuilder.ExtractNodeReaderForFittingMDA(m_serializedData);
            m_tatraInstrument.FittingMDA.DeserializeIntoForUndo(mdatype);
            // This runs after the MDA has been replaced, so the model's vent and acoustic plumbing
            // are set from the newly loaded MDA. The false argument is passed exactly as shown.
            m_tatraInstrument.Model.SetModelingVentAndAcousticPlumbingItemFromMDAWithoutLevelUpdates(false);
        }

        public IAudiologyIdentityMdaV1 DeserializeIdentityMDA()
        {
            // The builder's result is cast, so this throws InvalidCastException if the object
            // returned does not implement IAudiologyIdentityMdaV1.
            return (IAudiologyIdentityMdaV1)m_tatraInstrument.InstrumentBuilder.DeserializeIdentityMDA(m_serializedData);
        }

        public void DeserializeFirmwareVersion()
        {
            // GetElementsByTagName matches at any depth and only item 0 is used, so if a tag
            // appears twice, the later copies are ignored. The same holds for every tag lookup
            // below.
            var firmwareVersionNodeList = m_xmlDocument.GetElementsByTagName("SectionFirmwareVersion");

            if (firmwareVersionNodeList.Count > 0)
            {
                // InnerXml leaves out the SectionFirmwareVersion element's own tags and passes
                // only its contents on.
                var firmwareVersionSerializedData = firmwareVersionNodeList[0].InnerXml;
                HIAInstrument.DeserializeAlgorithmVersionInto(m_engineeringInstrument, firmwareVersionSerializedData);
            }
        }

        public void DeserializeMicAndRecvrCalibExtensionData()
        {
            var micAndRecvrCalibNodeList = m_xmlDocument.GetElementsByTagName("MicAndRecvrCalibExtensionData");

            if (micAndRecvrCalibNodeList.Count > 0)
            {
                var micAndRecvrCalibSerializedData = micAndRecvrCalibNodeList[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(micAndRecvrCalibSerializedData, false, null);
            }
        }

        public void DeserializeFirmwareFeatureVersions()
        {
            var firmwareFeatureVersionNodeList = m_xmlDocument.GetElementsByTagName("FirmwareFeatureVersions");

            if (firmwareFeatureVersionNodeList.Count > 0)
            {
                var firmwareFeatureVersionSerializedData = firmwareFeatureVersionNodeList[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(firmwareFeatureVersionSerializedData, false, null);
            }
        }

        public void DeserializeSurfWirelessConfiguration()
        {
            var surfWirelessConfigNodeList = m_xmlDocument.GetElementsByTagName("WIC_Configuration");

            if (surfWirelessConfigNodeList.Count > 0)
            {
                var surfWiLessConfigSerializedData = surfWirelessConfigNodeList[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(surfWiLessConfigSerializedData, false, null);
            }
        }

        public void DeserializeAutoAcclimatizationLog()
        {
            var autoAcclimatizationLogNodeList = m_xmlDocument.GetElementsByTagName("AutoAcclimatizationLog");

            if (autoAcclimatizationLogNodeList.Count > 0)
            {
                var autoAcclimatizationLogSerializedData = autoAcclimatizationLogNodeList[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(autoAcclimatizationLogSerializedData, false, null);
            }
        }

        public void DeserializeOCLMaxThreshold()
        {
            var oclMaxThresholdNodeList = m_xmlDocument.GetElementsByTagName("OCLMaxThreshold");

            if (oclMaxThresholdNodeList.Count > 0)
            {
                var oclMaxThresholdSerializedData = oclMaxThresholdNodeList[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(oclMaxThresholdSerializedData, false, null);
            }
        }

        /// <summary>
        /// collects all the indicator blocks and passes the serialized data for each one into instrument
        /// </summary>
        public void DeserializeIndicatorBlocks()
        {
            var indicatorsNodeList = m_xmlDocument.GetElementsByTagName("Indicators");

            if (indicatorsNodeList.Count > 0)
            {
                // Every child node is passed on, whatever its tag. Each one contributes only its
                // inner XML, and a child whose content is only text sends that text as it stands.
                foreach (XmlNode node in indicatorsNodeList[0].ChildNodes)
                {
                    var indicatorBlock = node.InnerXml;
                    m_engineeringInstrument.DeserializeParameters(indicatorBlock, false, null);
                }
            }
        }

        public void DeserializeBluetoothMemoryBlocks()
        {
            const string sectionTypeName = "WirelessInformation";
            const string activeCM3NodeName = "CM3RAM";

            // These zeros remain when there is no CM3RAM section. Both indices then convert to the
            // same memory type, and the same-memory branch reads WirelessInformation1.
            double activeCm3MemoryIndex = 0; // initialization
            double instrumentActiveCM3MemoryIndex = 0; // initialization

            var cm3RamNodeList = m_xmlDocument.GetElementsByTagName(activeCM3NodeName);

            if (cm3RamNodeList.Count > 0)
            {
                var cm3RamData = cm3RamNodeList[0].InnerXml;

				// first deserialize CM3RAM (active CM3 index)
				if (_serializationHelper.IsDeserializationOfActiveCM3MemoryIndexNeeded(cm3RamData, m_engineeringInstrument))
                {
                    m_engineeringInstrument.DeserializeParameters(cm3RamData, false, null);
                }

                // now figure out the active CM3 wireless memory index to deserialize from, and what the instrument
                // is configured to use
                activeCm3MemoryIndex = _serializationHelper.GetActiveCM3MemoryIndexFromInstrument(cm3RamData);
				// This is a different overload of the helper method. It reads the index the
				// instrument currently holds, where the previous line read the index from the
				// CM3RAM text.
				instrumentActiveCM3MemoryIndex = _serializationHelper.GetActiveCM3MemoryIndexFromInstrument(m_engineeringInstrument);
			}

			// The -1 cast is overwritten on the next line, so the value that counts is the
			// converted one.
			MemoryTypeID dataMemoryTypeId = (MemoryTypeID)(-1);
            dataMemoryTypeId = _serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(activeCm3MemoryIndex);

	        MemoryTypeID instrumentMemoryTypeId = _serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(instrumentActiveCM3MemoryIndex);

            // The index is remapped from 0 to 1 only after both memory type conversions, so the
            // conversions still see 0 while the tag lookup uses 1. For example, data index 0 reads
            // the element WirelessInformation1.
            if (activeCm3MemoryIndex == 0)
            {
                activeCm3MemoryIndex = 1; // CM3 Memory Switch Off case
            }
	        if (instrumentActiveCM3MemoryIndex == 0)
	        {
		        instrumentActiveCM3MemoryIndex = 1;
	        }
			
			// see if we are deserializing from the same CM3 Memory that we are currently running. If so
			// then no need to worry about injecting another tag and deserializing twice, just go
			// straight to what we need
			if (instrumentMemoryTypeId == dataMemoryTypeId)
			{
				// The tag name is built from a double. A whole number formats without decimals, so
				// an index of 2 gives the tag WirelessInformation2.
				var blockNodeList = m_xmlDocument.GetElementsByTagName(sectionTypeName + activeCm3MemoryIndex);

				if (blockNodeList.Count > 0)
				{
					var serializedData = blockNodeList[0].InnerXml;
					m_engineeringInstrument.DeserializeParameters(serializedData, false, null);
				}
			}
			else // We're deserializing a WI memory block different from what the instrument is configured for
			{
				// first deserialize the block we need into the memory type that it is configured to use
				var blockNodeList = m_xmlDocument.GetElementsByTagName(sectionTypeName + activeCm3MemoryIndex);

				// Grab the block data
				if (blockNodeList.Count > 0)
				{
					// In this branch the block is read for the data's active index but written
					// into the memory type the instrument is configured for, after the rewrite
					// below.
					var newData = blockNodeList[0].InnerXml;

					// inject tag to set memory segment data (can't deserialize to ROM!)
					var newXml = SerializationHelper.ReplaceActiveCM3MemoryInSourceData(newData, instrumentMemoryTypeId);
					m_engineeringInstrument.DeserializeParameters(newXml, false, null);
				}
			}
        }

        public void DeserializeReceiverLinearity()
        {
            var receiverNode = m_xmlDocument.GetElementsByTagName("SectionReceiverLinearity");

            if (receiverNode.Count > 0)
            {
                var data = receiverNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(data, false, null);
            }
        }

        public void DeserializeMemory1()
        {
            var memoryNode = m_xmlDocument.GetElementsByTagName("SectionMemory1");

            if (memoryNode.Count > 0)
            {
                var data = memoryNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(data, false, null);
            }
        }

        public void DeserializeMemory2()
        {
            var memoryNode = m_xmlDocument.GetElementsByTagName("SectionMemory2");

            if (memoryNode.Count > 0)
            {
                var data = memoryNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(data, false, null);
            }
        }

        public void DeserializeMemory3()
        {
            var memoryNode = m_xmlDocument.GetElementsByTagName("SectionMemory3");

            if (memoryNode.Count > 0)
            {
                var data = memoryNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(data, false, null);
            }
        }

        public void DeserializeMemory4()
        {
            var memoryNode = m_xmlDocument.GetElementsByTagName("SectionMemory4");

            if (memoryNode.Count > 0)
            {
                var data = memoryNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(data, false, null);
            }
        }

        public void DeserializeMemory5()
        {
            var memoryNode = m_xmlDocument.GetElementsByTagName("SectionMemory5");

            if (memoryNode.Count > 0)
            {
                var data = memoryNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(data, false, null);
            }
        }

        public void DeserializeMemory6()
        {
            var memoryNode = m_xmlDocument.GetElementsByTagName("SectionMemory6");

            if (memoryNode.Count > 0)
            {
                var data = memoryNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(data, false, null);
            }
        }

        /// <summary>
        /// #SLA_SERIALIZATION
        /// </summary>
        public void DeserializeSelfLearningStates()
        {
            // When the definition lacks this feature the step does nothing. A memory whose
            // SelfLearning is null is skipped.
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearningAdaptation))
            {
                foreach (var memory in m_tatraInstrument.GetAllMemories())
                {
                    if (memory.SelfLearning != null)
                    {
                        // Each memory receives the inner XML of the whole document, not of a
                        // single section.
                        memory.SelfLearning.DeserializeStateData(m_xmlDocument.InnerXml);
                    }
                }
            }
        }

        public void DeserializeGlobalParameters_Digital()
        {
            var globalNode = m_xmlDocument.GetElementsByTagName("SectionGlobalParameters_Digital");

            if (globalNode.Count > 0)
            {
                var globalParamData = globalNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(globalParamData, false, null);
            }
        }

        public void DeserializeGlobalParameters_Acoustic()
        {
            var globalNode = m_xmlDocument.GetElementsByTagName("SectionGlobalParameters_Acoustic");

            if (globalNode.Count > 0)
            {
                var globalParamData = globalNode[0].InnerXml;
                m_engineeringInstrument.DeserializeParameters(globalParamData, false, null);
            }
        }

        public void DeserializeEngineeringIdentity()
        {
            var engineeringIdNode = m_xmlDocument.GetElementsByTagName("SectionEngineeringIdentityMDA");

            if (engineeringIdNode.Count > 0)
            {
                var data = engineeringIdNode[0].InnerXml;
                // A section holding the text "0" is treated the same as an empty one and leaves
                // the identity unchanged.
                if (!string.IsNullOrEmpty(data) && data != "0")
                {
                    m_engineeringInstrument.DeserializeIdentity(data);
                }
            }
        }

        public void DeserializeDataLog()
        {
            var dataLogNode = m_xmlDocument.GetElementsByTagName("SectionDataLog");

            if (dataLogNode.Count > 0)
            {
                var dataLogData = dataLogNode[0].InnerXml;
                // Unlike most steps, an empty section is not skipped here. It still resets the
                // data log, using a zero-filled default state.
                if (string.IsNullOrEmpty(dataLogData))
                {
                    dataLogData = "0,0,0,0|0,0,0,0";
                }

                var dataLog = m_tatraInstrument.GetDataLog();
                // When the instrument has no data log, the section is read but not applied.
                if (dataLog != null)
                {
                    dataLog.DeserializeStateData(dataLogData);
                }
            }
        }

        public void DeserializeSelfDiagnostics()
        {
            var selfDiagNode = m_xmlDocument.GetElementsByTagName("SectionSelfDiagnostics");

            if (selfDiagNode.Count > 0)
            {
                var data = selfDiagNode[0].InnerXml;
                // The section is applied only when it has content and the definition supports self
                // diagnostics. Otherwise it is ignored.
                if (!string.IsNullOrEmpty(data) && m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfDiagnostics))
                {
                    m_tatraInstrument.SelfDiagnostics.DeserializeInto(data);
                }
            }
        }

        public void DeserializeModel()
        {
            var modelNode = m_xmlDocument.GetElementsByTagName("SectionModel");

            if (modelNode.Count > 0)
            {
                var modelData = modelNode[0].InnerXml;
                if (!string.IsNullOrEmpty(modelData))
                {
                    m_tatraInstrument.Model.DeserializeInto(modelData);
                }
            }
        }

        public void DeserializeReminderDate()
        {
            var reminderDateIntervalNode = m_xmlDocument.GetElementsByTagName("SectionReminderDateInterval");

            if (reminderDateIntervalNode.Count > 0)
            {
                var rawSerializedReminderDate = reminderDateIntervalNode[0].InnerXml;

                // An empty section leaves the reminder date alone. Non-empty text that does not
                // parse sets DateTime.MinValue instead.
                if (! string.IsNullOrEmpty(rawSerializedReminderDate))
                {
                    DateTime reminderDate;
                    // TryParse uses the current culture, so the same text can parse on one machine
                    // and fail on another.
                    if (!DateTime.TryParse(rawSerializedReminderDate, out reminderDate))
                    {
                        reminderDate = DateTime.MinValue;
                    }

                    m_tatraInstrument.SetReminderDate(reminderDate);
                }
            }
        }

        public void DeserializeLinkedMemories()
        {
            var linkedMemoriesNode = m_xmlDocument.GetElementsByTagName("SectionLinkedMemories");

            if (linkedMemoriesNode.Count > 0)
            {
                var data = linkedMemoriesNode[0].InnerXml;
                // There is no empty check here, so an empty section still reaches SetState as an
                // empty string.
                m_tatraInstrument.Memories.LinkedMemories.SetState(data);
            }
        }

        public void DeserializeDataLogParameters()
        {
            // The sections are applied in the order of this array, and any tag not present in the
            // document is skipped.
            string[] tags = { "SectionDataLogParameters_DataLog",
                               "SectionDataLogParameters_DataLogGlobalData",
                               "SectionDataLogParameters_DataLogMemoryData",
                               "SectionDataLogParameters_DataLogMemory1",
                               "SectionDataLogParameters_DataLogMemory2",
                               "SectionDataLogParameters_DataLogMemory3",
                               "SectionDataLogParameters_DataLogMemory4",
                               "SectionDataLogParameters_DataLogMemory5",
                               "SectionDataLogParameters_DataLogMemory6",};


            foreach (var tag in tags)
            {
                var blockNode = m_xmlDocument.GetElementsByTagName(tag);

                if (blockNode.Count > 0)
                {
                    var data = blockNode[0].InnerXml;
                    m_engineeringInstrument.DeserializeParameters(data, false, null);
                }

            }


        }

        /// <summary>
        /// Both inputs are parsed with XDocument.Parse, which throws on malformed XML. For example,
        /// if the element with ID A has Value 1 in one input and 2 in the other, A is reported
        /// once. IDs that Enum.TryParse cannot turn into a ParamIdentifier are dropped from the
        /// result.
        /// </summary>
        public static IEnumerable<ParamIdentifier> FindParameterDiscrepanciesBetweenMemoryBlockSerializations(string xmlOne, string xmlTwo)
        {
            var parametersOne = CreateDictionaryOfParametersFromMemoryBlockSectionXML(xmlOne);
            var parametersTwo = CreateDictionaryOfParametersFromMemoryBlockSectionXML(xmlTwo);

            var discrepancies = GenerateParameterDiscrepancyListFromParameterDictionaries(parametersOne, parametersTwo);

            var parameterIdentifiers = new List<ParamIdentifier>();

            foreach (var discrepancy in discrepancies)
            {
                ParamIdentifier idEnum;
                if (Enum.TryParse(discrepancy, out idEnum))
                {
                    parameterIdentifiers.Add(idEnum);
                }

                // ignore invalid parameters
            }

            return parameterIdentifiers;
        }

        /// <summary>
        /// Any memory type not listed here maps to an empty string, which
        /// FindSectionForMemoryBlockInInstrumentSerialization treats as invalid.
        /// </summary>
        private static string MapMemoryTypeIDToSerializationSectionName(MemoryTypeID memoryType)
        {
            switch (memoryType)
            {
                case MemoryTypeID.Memory1:
                    return "SectionMemory1";
                case MemoryTypeID.Memory2:
                    return "SectionMemory2";
                case MemoryTypeID.Memory3:
                    return "SectionMemory3";
                case MemoryTypeID.Memory4:
                    return "SectionMemory4";
                case MemoryTypeID.Memory5:
                    return "SectionMemory5";
                case MemoryTypeID.Memory6:
                    return "SectionMemory6";
                case MemoryTypeID.GlobalDigital:
                    return "SectionGlobalParameters_Digital";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Keys pair an ID with a channel, but only the ID is recorded, and the HashSet removes
        /// repeats. If ID X differs on channels 0 and 1, X is listed once.
        /// </summary>
        private static IEnumerable<string> GenerateParameterDiscrepancyListFromParameterDictionaries(Dictionary<Tuple<string, string>, string> parametersOne, Dictionary<Tuple<string, string>, string> parametersTwo)
        {
            var listOfDiscrepancies = new HashSet<string>();

            // Iterate through the first source and compare it to the second.
            foreach (var parameterKey in parametersOne.Keys)
            {
                // The first pass catches keys missing from the second input as well as values that
                // differ. Values are compared as exact strings, so 1 and 1.0 count as different.
                if (!(parametersTwo.ContainsKey(parameterKey) && parametersOne[parameterKey] == parametersTwo[parameterKey]))
                {
                    listOfDiscrepancies.Add(parameterKey.Item1);
                }
            }

            // Iterate through the second source and compare it to the first.
            foreach (var parameterKey in parametersTwo.Keys)
            {
                // This pass only needs to look for keys missing from the first input, because keys
                // in both inputs with different values were already caught above.
                if (!parametersOne.ContainsKey(parameterKey))
                {
                    listOfDiscrepancies.Add(parameterKey.Item1);
                }
            }

            return listOfDiscrepancies;
        }

        /// <summary>
        /// This method returns the inner XML of the first section for the memory block, or an empty
        /// string. It uses its own XmlDocument rather than the instance's document.
        /// </summary>
        public static string FindSectionForMemoryBlockInInstrumentSerialization(string instrumentXml, MemoryTypeID memoryBlock)
        {
            var memoryBlockSectionName = MapMemoryTypeIDToSerializationSectionName(memoryBlock);

            // An unsupported memory type returns before the XML is loaded, so the input is not
            // parsed or checked in that case.
            if (memoryBlockSectionName == string.Empty) // invalid MemoryTypeId passed in.
            {
                return string.Empty;
            }

            var xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(instrumentXml);

            var nodeList = xmlDocument.GetElementsByTagName(memoryBlockSectionName);

            if (nodeList.Count > 0)
            {
                return nodeList[0].InnerXml;
            }

            // if nothing is found the serialization has failed which implies a bug in the serialization outside the scope of this method.
            return string.Empty;
        }

        /// <summary>
        /// Extract the serialized parameters of a memory block and return them in a dictionary with
        /// structured keys as follows (ParameterIdentifier, Channel)
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static Dictionary<Tuple<string, string>, string> CreateDictionaryOfParametersFromMemoryBlockSectionXML(string xml)
        {
            var parameterDictionary = new Dictionary<Tuple<string, string>, string>();
            // Descendants matches Parameter elements at any depth. Missing ID, Channel or Value
            // attributes become empty strings, so parameters lacking both ID and Channel share one
            // key.
            var doc = XDocument.Parse(xml);

            var parameters = doc.Descendants("Parameter");

            foreach (var parameter in parameters)
            {
                var parameterId = parameter.Attribute("ID")?.Value ?? string.Empty;
                var parameterChannel = parameter.Attribute("Channel")?.Value ?? string.Empty;
                var parameterValue = parameter.Attribute("Value")?.Value ?? string.Empty;

                var key = Tuple.Create(parameterId, parameterChannel);

                // The indexer overwrites instead of throwing on a duplicate key, so a repeated ID
                // and channel pair keeps the value seen last.
                parameterDictionary[key] = parameterValue;
            }

            return parameterDictionary;
        }

        #endregion Deserialization Steps
    }
}
