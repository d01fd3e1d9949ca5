/*
 * Builds an in-memory XML snapshot of a Tatra instrument. The constructor creates an
 * InstrumentSerialization root holding a SerializationData element with version "1". Each public
 * Serialize method then appends one or more section elements, whose inner XML comes from the
 * instrument, its EngineeringInstrument view, or its MDA, model and log objects. Sections appear
 * in the order the caller invokes the methods, and calling a method twice appends a second copy of
 * its section. InstrumentBuilderInputs is the only section placed directly under the root, beside
 * SerializationData; several sections are written only when the definition supports a feature or a
 * memory block exists; Xml returns everything appended so far.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    internal class XmlTatraInstrumentSerializer : ITatraInstrumentSerializer
    {
        /// <summary>
        /// Reads InnerXml of the whole document, so it reflects every section added up to the
        /// moment of reading. Because no declaration node is ever created, the text starts directly
        /// with the root element.
        /// </summary>
        public string Xml => m_xmlDocument.InnerXml;

        // DATA MEMBERS
        readonly XmlDocument m_xmlDocument;
        /// <summary>
        /// Root element; only InstrumentBuilderInputs is attached here besides SerializationData.
        /// </summary>
        XmlElement m_elementInstrumentSerialization;
        /// <summary>
        /// Container for nearly every section. It is created in the constructor, so it always
        /// precedes InstrumentBuilderInputs under the root.
        /// </summary>
        XmlElement m_elementSerializationData;
        TatraInstrument m_tatraInstrument;
        /// <summary>
        /// The same instrument reached through the EngineeringInstrument conversion; the
        /// parameter-block sections read from this view.
        /// </summary>
        EngineeringInstrument m_engineeringInstr;
        /// <summary>
        /// Used only by SerializeBluetoothBlocks, to map wireless slots and the CM3 RAM block to
        /// memory type IDs.
        /// </summary>
        readonly SerializationHelper _serializationHelper;

        public XmlTatraInstrumentSerializer(TatraInstrument tatraInstrument, SerializationHelper serializationHelper)
        {
            m_tatraInstrument = tatraInstrument;
            // Converts the instrument through HIAInstrument to EngineeringInstrument once, so the
            // parameter-based methods can call SerializeParametersByMemoryType without repeating
            // the conversion.
            m_engineeringInstr = (EngineeringInstrument)((HIAInstrument)m_tatraInstrument);
            _serializationHelper = serializationHelper;

            // Produces <InstrumentSerialization><SerializationData
            // version="1"/></InstrumentSerialization> before any section method runs, so every
            // method can append to the existing elements.
            m_xmlDocument = new XmlDocument();
            m_elementInstrumentSerialization = m_xmlDocument.CreateElement("InstrumentSerialization");
            m_xmlDocument.AppendChild(m_elementInstrumentSerialization);
            m_elementSerializationData = m_xmlDocument.CreateElement("SerializationData");
            m_elementInstrumentSerialization.AppendChild(m_elementSerializationData);

            XmlAttribute attribute = m_xmlDocument.CreateAttribute("version");

            attribute.Value = "1";

            m_elementSerializationData.Attributes.Append(attribute);

               
        }

        /// <summary>
        /// Unlike the other sections, this one goes under the root rather than SerializationData
        /// and carries its own version attribute, also set to "1".
        /// </summary>
        public void SerializeInstrumentBuilderInputs()
        {
            XmlElement elementSection = m_xmlDocument.CreateElement("InstrumentBuilderInputs");

            m_elementInstrumentSerialization.AppendChild(elementSection);

            XmlAttribute elementVersion = m_xmlDocument.CreateAttribute("version");
            elementVersion.Value = "1";
            elementSection.Attributes.Append(elementVersion);

            // ProductFamilyID
            XmlElement elementProductFamilyID = m_xmlDocument.CreateElement("ProductFamilyID");
            // Invariant culture keeps the product family ID text independent of the machine's
            // regional settings.
            elementProductFamilyID.InnerText = m_tatraInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID.ToString(CultureInfo.InvariantCulture);
            elementSection.AppendChild(elementProductFamilyID);
        }
        public void SerializeAudiologyIdentity()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionAudiologyIdentityMDA");


            m_elementSerializationData.AppendChild(elementSection);


            StringBuilder stringBuilder = new StringBuilder();
            // The identity MDA writes into a StringBuilder through this writer. The collected text
            // then becomes the section's InnerXml, which parses it, so it must be well-formed XML
            // content.
            XmlTextWriter xmlTextWriter = new XmlTextWriter(new StringWriter(stringBuilder, CultureInfo.InvariantCulture));

            m_tatraInstrument.IdentityMDA.WriteXml(xmlTextWriter);

            elementSection.InnerXml = stringBuilder.ToString();
            stringBuilder = null;
            xmlTextWriter = null;

        }



        public void SerializeFirmwareConfig()
        {

            // FirmwareConfig
            XmlElement elementSection = m_xmlDocument.CreateElement("SectionFirmwareConfig");
            m_elementSerializationData.AppendChild(elementSection);

            // The firmware config serializes itself to a full XML string, which may start with an
            // XML declaration.
            string firmwareConfigXml = m_tatraInstrument.FirmwareConfig.Serialize();

            // Keeps only the text after the first "?>" because a declaration cannot be placed
            // inside an element's InnerXml. For example, in "<?xml version=\"1.0\"?><Cfg/>" the
            // index is 19, and Substring(21) leaves "<Cfg/>". Without a "?>" the string is used
            // unchanged.
            int index = firmwareConfigXml.IndexOf("?>");
            if (index > -1)
            {
                firmwareConfigXml = firmwareConfigXml.Substring(index + 2);
            }
            elementSection.InnerXml = firmwareConfigXml;
        }

        public void SerializeFirmwareVersion()
        {
            XmlElement elementSection = m_xmlDocument.CreateElement("SectionFirmwareVersion");
            m_elementSerializationData.AppendChild(elementSection);
            // The content is built by hand in SerializeAlgorithmVersion rather than taken from a
            // parameter block.
            elementSection.InnerXml = SerializeAlgorithmVersion(m_engineeringInstr);
        }


        public void SerializeFirmwareFeatureVersions()
        {
            XmlElement elementSection = m_xmlDocument.CreateElement("FirmwareFeatureVersions");
            m_elementSerializationData.AppendChild(elementSection);
            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.FIRMWARE_FEATURE_VERSIONS);
        }

        /// <summary>
        /// Serialize Algorithm version to XML array
        /// </summary>
        /// <returns>Serialized Algorithm version</returns>    
        static string SerializeAlgorithmVersion(EngineeringInstrument engineeringInstr)
        {
            // Builds the markup as text: an outer element named after FIRMWARE_VERSIONS containing
            // exactly four ALGORITHM elements, one per channel 0 to 3, each with a Channel
            // attribute. Element names are the enum values' ToString text.
            StringBuilder serializedAlgorithmVersion = new StringBuilder();

            serializedAlgorithmVersion.Append(string.Format(CultureInfo.InvariantCulture, "<{0}>", MemoryTypeID.FIRMWARE_VERSIONS));

            // Fixed to channels 0 through 3 inclusive, so four entries are written whether or not
            // the firmware data defines them.
            for (int i = 0; i <= 3; ++i)
            {
                serializedAlgorithmVersion.Append(string.Format(CultureInfo.InvariantCulture, "<{0} Channel=\"{1}\">",
                                                                ParamIdentifier.ALGORITHM, i));

                // Defaults to 0 for a channel whose parameter is absent. For example, if only
                // channel 2 exists with value 1.5, the four entries read 0, 0, 1.5, 0.
                double version = 0.0;

                // GetParamValue is called only after ParamExists confirms the channel, so missing
                // channels never reach it.
                if (engineeringInstr.FirmwareData.ParamExists(MemoryTypeID.FIRMWARE_VERSIONS, ParamIdentifier.ALGORITHM, i))
                {
                    version = engineeringInstr.GetParamValue(MemoryTypeID.FIRMWARE_VERSIONS, ParamIdentifier.ALGORITHM, i);
                }

                // Invariant formatting always uses "." as the decimal separator, so 1.5 is written
                // as "1.5" on every locale.
                serializedAlgorithmVersion.Append(version.ToString(CultureInfo.InvariantCulture));

                serializedAlgorithmVersion.Append(string.Format(CultureInfo.InvariantCulture, "</{0}>", ParamIdentifier.ALGORITHM));
            }

            serializedAlgorithmVersion.Append(string.Format(CultureInfo.InvariantCulture, "</{0}>", MemoryTypeID.FIRMWARE_VERSIONS));

            return serializedAlgorithmVersion.ToString();
        }


        /// <summary>
        /// serializeForUndo selects WriteXmlForUndo instead of WriteXml; both write into the same
        /// SectionFittingMDA element.
        /// </summary>
        public void SerializeFittingMda(bool serializeForUndo)
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionFittingMDA");


            m_elementSerializationData.AppendChild(elementSection);


            StringBuilder stringBuilder = new StringBuilder();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(new StringWriter(stringBuilder, CultureInfo.InvariantCulture));

            if (serializeForUndo == true)
            {
                m_tatraInstrument.FittingMDA.WriteXmlForUndo(xmlTextWriter);
            }
            else
            {
                m_tatraInstrument.FittingMDA.WriteXml(xmlTextWriter);
            }

            elementSection.InnerXml = stringBuilder.ToString();
            stringBuilder = null;
            xmlTextWriter = null;

        }

        public void SerializeMicAndRecvrCalibExtensionData()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("MicAndRecvrCalibExtensionData");


            m_elementSerializationData.AppendChild(elementSection);
            // Like most sections below, the content is the engineering instrument's serialization
            // of one memory type's parameter block, inserted as parsed XML.
            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.EXTENSION_CALIB_RECV_MIC);


        }
        public void SerializeSurfWirelessConfiguration()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("WIC_Configuration");


            m_elementSerializationData.AppendChild(elementSection);
            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.WIC_CONFIG);


        }
        public void SerializeReceiverLinearity()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionReceiverLinearity");


            m_elementSerializationData.AppendChild(elementSection);
            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.EXTENSION_LINEARITY_RECEIVER);


        }
        /// <summary>
        /// SerializeMemory1 through SerializeMemory6 each write one memory slot into its own
        /// SectionMemoryN element. Slot 4 reads the MEMORY_4_CM4 block, while the others read a
        /// _CM3 block.
        /// </summary>
        public void SerializeMemory1()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionMemory1");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.MEMORY_1_CM3);


        }
        public void SerializeMemory2()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionMemory2");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.MEMORY_2_CM3);


        }
        public void SerializeMemory3()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionMemory3");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.MEMORY_3_CM3);


        }
        public void SerializeMemory4()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionMemory4");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.MEMORY_4_CM4);


        }
        public void SerializeMemory5()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionMemory5");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.MEMORY_5_CM3);


        }
        public void SerializeMemory6()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionMemory6");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.MEMORY_6_CM3);


        }
        /// <summary>
        /// Writes nothing unless the definition supports MemorySelfLearning. Memories with no
        /// SelfLearning object, or with an empty state string, are also skipped, so there may be
        /// fewer sections than memories.
        /// </summary>
        public void SerializeSelfLearningStates()
        {
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MemorySelfLearning))
            {
                foreach (IMemory memory in m_tatraInstrument.GetAllMemories())
                {
                    if (memory.SelfLearning != null)
                    {
                        string selfLearningState = memory.SelfLearning.SerializeStateData();

                        if (selfLearningState.Length > 0)
                        {
                            // The state string is parsed as its own XML document so that the
                            // wrapper element can be stripped off.
                            XmlDocument doc = new XmlDocument();
                            doc.InnerXml = selfLearningState;

                            // InnerText of the first node yields the wrapped payload with any
                            // entities already unescaped.
                            string serializedSelfLearningStateData = doc.FirstChild.InnerText; // Serialized as <SelfLearningData>serializedData</SelfLearningData> so we want just the serialized data itself

                            // MemoryIndex is zero-based, so memory index 0 produces
                            // "SectionMemory1SelfLearning", matching the 1-based SectionMemoryN
                            // naming.
                            XmlElement elementSection = m_xmlDocument.CreateElement("SectionMemory" + (memory.MemoryIndex + 1).ToString(CultureInfo.InvariantCulture) + "SelfLearning");

                            m_elementSerializationData.AppendChild(elementSection);

                            // The extracted text is assigned as InnerXml, so it is parsed again as
                            // markup rather than stored as escaped text.
                            elementSection.InnerXml = serializedSelfLearningStateData;
                        }
                    }
                }
            }
        }

        public void SerializeGlobalParameters_Digital()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionGlobalParameters_Digital");


            m_elementSerializationData.AppendChild(elementSection);
            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.GLOB_PARAM_DIGITAL);


        }
        public void SerializeGlobalParameters_Acoustic()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionGlobalParameters_Acoustic");


            m_elementSerializationData.AppendChild(elementSection);
            // Reads the same GLOB_PARAM_DIGITAL block as the digital section, but in the Acoustic
            // parameter format, so the block appears twice in different representations.
            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.GLOB_PARAM_DIGITAL, EngineeringInstrument.SerializationParameterFormat.Acoustic);


        }
        public void SerializeEngineeringIdentity()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionEngineeringIdentityMDA");


            m_elementSerializationData.AppendChild(elementSection);
            elementSection.InnerXml = m_engineeringInstr.SerializeIdentity();


        }

        public void SerializeLinkedMemories()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionLinkedMemories");


            m_elementSerializationData.AppendChild(elementSection);


            // Content is the linked-memories state string.
            elementSection.InnerXml = m_tatraInstrument.Memories.LinkedMemories.GetState();


        }
        public void SerializeDataLog()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionDataLog");


            m_elementSerializationData.AppendChild(elementSection);


            IDataLog dataLog = m_tatraInstrument.GetDataLog();
            // When the instrument has no data log, a fixed default string is written so the
            // section is never left empty.
            elementSection.InnerXml = dataLog != null ? dataLog.SerializeStateData() : "0,0,0,0|0,0,0,0";


        }

        /// <summary>
        /// Always writes seven data-log sections: the parameter block, global data, memory data and
        /// memories 1 to 4. Memories 5 and 6 are added only when their blocks exist.
        /// </summary>
        public void SerializeDataLogParameters()
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLog");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.GLOB_PARAM_DATALOG);


            elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLogGlobalData");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.DATALOG_GLOBDATA);


            elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLogMemoryData");


            m_elementSerializationData.AppendChild(elementSection);
            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.DATALOG_MEMDATA);

            elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLogMemory1");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.DATALOG_MEMORY_1);


            elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLogMemory2");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.DATALOG_MEMORY_2);


            elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLogMemory3");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.DATALOG_MEMORY_3);


            elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLogMemory4");


            m_elementSerializationData.AppendChild(elementSection);


            elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.DATALOG_MEMORY_4);


            // The fifth and sixth data-log memories come from the NEW_MEMORY_SET blocks and are
            // written only if the firmware data contains those blocks. Otherwise the sections are
            // omitted entirely rather than left empty.
            if (m_engineeringInstr.FirmwareData.MemoryBlockExists(MemoryTypeID.NEW_MEMORY_SET_1_ID))
            {
                elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLogMemory5");

                m_elementSerializationData.AppendChild(elementSection);
                elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.NEW_MEMORY_SET_1_ID);
            }

            if (m_engineeringInstr.FirmwareData.MemoryBlockExists(MemoryTypeID.NEW_MEMORY_SET_2_ID))
            {
                elementSection = m_xmlDocument.CreateElement("SectionDataLogParameters_DataLogMemory6");

                m_elementSerializationData.AppendChild(elementSection);
                elementSection.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.NEW_MEMORY_SET_2_ID);
            }
        }

        public void SerializeModel(bool serializeForUndo)
        {


            XmlElement elementSection = m_xmlDocument.CreateElement("SectionModel");


            m_elementSerializationData.AppendChild(elementSection);
            // The undo flag is passed through to the model, which decides how its content differs.
            elementSection.InnerXml = m_tatraInstrument.Model.Serialize(serializeForUndo);


        }

        public void SerializeReminderInterval()
        {
            XmlElement elementSection = m_xmlDocument.CreateElement("SectionReminderDateInterval");

            m_elementSerializationData.AppendChild(elementSection);

            // The interval is converted to local time and formatted with the invariant culture.
            // The layout is therefore the same on any locale, but the value depends on the
            // machine's time zone.
            elementSection.InnerXml = m_tatraInstrument.ReminderDateInterval.ToLocalTime().ToString(CultureInfo.InvariantCulture);

        }

        public void SerializeSelfDiagnostics()
        {
            XmlElement elementSection = m_xmlDocument.CreateElement("SectionSelfDiagnostics");
            m_elementSerializationData.AppendChild(elementSection);
            elementSection.InnerXml = m_tatraInstrument.SelfDiagnostics.Serialize();
        }

        public void SerializeBluetoothBlocks()
        {
            // With Bluetooth support, three elements are written: wireless information slots 1 and
            // 2, whose memory types the helper maps from the values 1.0 and 2.0, and a CM3RAM
            // element for the block the helper returns. Without support nothing is written.
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth))
            {
                XmlElement instrumentWireless1 = m_xmlDocument.CreateElement("WirelessInformation1");
                m_elementSerializationData.AppendChild(instrumentWireless1);
                instrumentWireless1.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(_serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(1.0d));

                XmlElement instrumentWireless2 = m_xmlDocument.CreateElement("WirelessInformation2");
                m_elementSerializationData.AppendChild(instrumentWireless2);
                instrumentWireless2.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(_serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(2.0d));

                XmlElement tatraSramWrapper = m_xmlDocument.CreateElement("CM3RAM");
                m_elementSerializationData.AppendChild(tatraSramWrapper);
                tatraSramWrapper.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(_serializationHelper.GetCM3Block());
            }
        }

        public void SerializeAutoAcclimatizationLog()
        {
            {
                // The log is written only when AutomaticVolumeControl is supported; otherwise no
                // element appears.
                if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticVolumeControl))
                {
                    XmlElement instrumentElement = m_xmlDocument.CreateElement("AutoAcclimatizationLog");

                    m_elementSerializationData.AppendChild(instrumentElement);
                    instrumentElement.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.LOG_AAM_LOG);
                }
            }
        }

        public void SerializeOCLMaxThreshold()
        {
            {
                // Gated on OtosclerosisCompensation support, and reads the OCLMaxThreshold memory
                // type.
                if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.OtosclerosisCompensation))
                {
                    XmlElement instrumentElement = m_xmlDocument.CreateElement("OCLMaxThreshold");

                    m_elementSerializationData.AppendChild(instrumentElement);
                    instrumentElement.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(MemoryTypeID.OCLMaxThreshold);
                }
            }
        }

        /// <summary>
        /// The Indicators container is created whenever AdvancedIndicators is supported. It stays
        /// empty if none of the Gen3 indicator blocks exist in the firmware data.
        /// </summary>
        public void SerializeIndicatorBlocks()
        {
            //Serialize Indicator Blocks
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AdvancedIndicators))
            {
                XmlElement instrumentElement = m_xmlDocument.CreateElement("Indicators");

                m_elementSerializationData.AppendChild(instrumentElement);

                // Filters the Gen3 indicator list down to blocks present in the firmware data, so
                // only existing blocks are serialized.
                foreach (MemoryTypeID memoryTypeId in CommonAdjustmentFunctions.Tesla.GetGen3IndicatorBlocks().Where(m => m_engineeringInstr.FirmwareData.MemoryBlockExists(m)))
                {
                    // Each child element is named after its memory type's ToString text, so the
                    // element name identifies the block.
                    XmlElement indElement = m_xmlDocument.CreateElement(memoryTypeId.ToString());
                    instrumentElement.AppendChild(indElement);
                    indElement.InnerXml = m_engineeringInstr.SerializeParametersByMemoryType(memoryTypeId);
                }
            }
        }
    }
}
