using System;
using System.Linq;
using System.Xml;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Copies a saved fitting onto the live Tatra device section by section. Each method checks
    /// that its XML section tag exists in the saved data and leaves the device untouched when it is
    /// absent, so callers can invoke every method whether or not the save contained that section.
    /// </summary>
    internal class CompatibleFirmwareTatraInstrumentDeserializer : ITatraInstrumentDeserializer
    {
        #region Fields

        private readonly TatraInstrument m_tatraInstrument = null;

        private readonly EngineeringInstrument m_engineeringInstrument = null;

        private readonly string m_serializedData = null;

        private readonly XmlDocument m_xmlDocument = null;

        private readonly IAudiologyInstrument m_AIFromSerializedData = null;

        private readonly EngineeringInstrument m_EIFromSerializedData = null;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tatraInstrument"></param>
        public CompatibleFirmwareTatraInstrumentDeserializer(TatraInstrument tatraInstrument, string serializedData)
        {
            m_tatraInstrument = tatraInstrument;
            // The same object is held under two types. Writes through either field land on the one
            // live device, and the cast throws at construction if the instrument is not an
            // EngineeringInstrument.
            m_engineeringInstrument = (EngineeringInstrument)tatraInstrument;

            m_serializedData = serializedData;

            // Load the serialized (string) data into an XML document.
            m_xmlDocument = new XmlDocument();
            // Parsing here makes malformed XML fail in the constructor rather than partway through
            // a restore. Every section lookup then runs against this one parsed tree.
            m_xmlDocument.LoadXml(serializedData);

            // Create new AI and EI from the serialized data.
            m_AIFromSerializedData = AudiologyInstrumentBuilder.Deserialize(serializedData, true);
            // This is a second, detached instrument built from the saved data. It is only read
            // from, to produce per-block parameter strings. The cast throws if the builder returns
            // something other than an HIA instrument.
            m_EIFromSerializedData = (EngineeringInstrument)(HIAInstrument)m_AIFromSerializedData;
        }
        #endregion Constructor

        #region ITatraInstrumentDeserializer

        /// <summary>
        /// Deserialize the fitting MDA.
        /// </summary>
        public void DeserializeFittingMDA()
        {
            // The fitting MDA is read straight from the raw string instead of from the parsed
            // document.
            XmlNodeReader fittingMDAReader = TatraInstrumentBuilder.ExtractNodeReaderForFittingMDA(m_serializedData);
            // This uses the undo-aware load, so the restored fitting enters the live instrument's
            // undo history.
            m_tatraInstrument.FittingMDA.DeserializeIntoForUndo(fittingMDAReader);

            //Force a Model update since we did not deserialize the Model and we need to set the gain control difference.
            m_tatraInstrument.Model.SetModelingVentAndAcousticPlumbingItemFromMDAWithoutLevelUpdates(false);
        }

        /// <summary>
        /// Deserialize the identity MDA
        /// </summary>
        public IAudiologyIdentityMdaV1 DeserializeIdentityMDA()
        {
            // The identity is only returned, not applied here. The cast assumes the live
            // instrument was created by a TatraInstrumentBuilder and throws otherwise.
            var identity = (IAudiologyIdentityMdaV1)((TatraInstrumentBuilder)m_tatraInstrument.InstrumentBuilder).DeserializeIdentityMDA(m_serializedData);
            return identity;
        }

        /// <summary>
        /// Deserialize the firmware version section.
        /// </summary>
        public void DeserializeFirmwareVersion()
        {
            XmlNodeList readfirmware = m_xmlDocument.GetElementsByTagName("SectionFirmwareVersion");
            // Only the first matching element is used. Any further elements with the same tag are
            // ignored.
            if (readfirmware.Count > 0)
            {
                string firmwareXML = ((XmlElement)readfirmware[0]).InnerXml;
                // Only the inner XML goes to the algorithm-version loader, not the wrapping
                // section element.
                TatraInstrument.DeserializeAlgorithmVersionInto(m_engineeringInstrument, firmwareXML);
            }
        }

        /// <summary>
        /// Deserialize MIC and Receiver Calibration Extension data
        /// </summary>
        public void DeserializeMicAndRecvrCalibExtensionData()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.MicAndRecvrCalibExtensionData;
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("MicAndRecvrCalibExtensionData");
            // The tag only gates the work; its contents are never read. The values come from the
            // detached instrument, filtered to this one memory type against the live instrument.
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to MicAndRecvrCalibExtensionData. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                    m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to MicAndRecvrCalibExtensionData. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                    m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize firmware feature versions
        /// </summary>
        public void DeserializeFirmwareFeatureVersions()
        {
            // This follows the same two-pass pattern as the calibration extension block:
            // name/value pairs are applied first, then ASC commands, both for this memory type
            // only.
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.FirmwareFeatureVersions;
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("FirmwareFeatureVersions");
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to FirmwareFeatureVersions. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                    m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to FirmwareFeatureVersions. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                    m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize wireless configuration
        /// </summary>
        public void DeserializeSurfWirelessConfiguration()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.SurfWirelessConfiguration;
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("WIC_Configuration");
            // The gating tag name differs from the memory type name. Renaming either side alone
            // would silently skip or misapply this block.
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to SurfWirelessConfiguration. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                    m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to SurfWirelessConfiguration. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                    m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize the AAC Log data.
        /// </summary>
        public void DeserializeAutoAcclimatizationLog()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.AutoAcclimatizationLog;

            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("AutoAcclimatizationLog");
            // If the saved data has no AutoAcclimatizationLog element, the live log is kept as it
            // is.
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to AutoAcclimatizationLog. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(MemoryTypeIDForBlockOfInterest, EngineeringInstrument.SerializationParameterFormat.NameValuePairs, m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to AutoAcclimatizationLog. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(MemoryTypeIDForBlockOfInterest, EngineeringInstrument.SerializationParameterFormat.ASCCommands, m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize OCL Max Threshold
        /// </summary>
        public void DeserializeOCLMaxThreshold()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.OCLMaxThreshold;

            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("OCLMaxThreshold");
            // OCL max threshold follows the same presence check and the same two-format load.
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to OCLMaxThreshold. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(MemoryTypeIDForBlockOfInterest, EngineeringInstrument.SerializationParameterFormat.NameValuePairs, m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to OCLMaxThreshold. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(MemoryTypeIDForBlockOfInterest, EngineeringInstrument.SerializationParameterFormat.ASCCommands, m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize all indicator blocks
        /// </summary>
        public void DeserializeIndicatorBlocks()
        {
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("Indicators");

            // One shared tag gates every indicator block. A save containing the tag restores all
            // indicator blocks the live firmware has, not only the ones actually listed.
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Blocks are filtered against the live instrument's firmware, so indicator blocks
                // its firmware lacks are skipped instead of written.
                foreach (MemoryTypeID memoryTypeID in CommonAdjustmentFunctions.Tesla.GetGen3IndicatorBlocks().Where(m => m_engineeringInstrument.FirmwareData.MemoryBlockExists(m)))
                {
                    // Extract the data from the serialized instrument that pertains directly to this indicator block. Don't use anything else.
                    string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                        memoryTypeID,
                        EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                        m_engineeringInstrument);

                    // Extract the data from the serialized instrument that pertains directly to this indicator block. Don't use anything else.
                    string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                        memoryTypeID,
                        EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                        m_engineeringInstrument);

                    // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                    m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                    // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                    m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
                }
            }
        }

        /// <summary>
        /// Deserialize bluetooth memory blocks.
        /// </summary>
        public void DeserializeBluetoothMemoryBlocks()
        {
            //Do nothing.
            return;
        }

        /// <summary>
        /// Deserialize the receiver linearity.
        /// </summary>
        public void DeserializeReceiverLinearity()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.ReceiverLinearity;
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("SectionReceiverLinearity");
            // The gating tag carries a Section prefix, unlike the calibration and wireless tags
            // above.
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to ReceiverLinearity. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                    m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to ReceiverLinearity. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                    m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize the memory one block.
        /// </summary>
        public void DeserializeMemory1()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.Memory1;
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("SectionMemory1");
            // Memories 1 to 4 are restored through the detached instrument, filtered per memory
            // type. Memories 5 and 6 instead pass the section's raw inner XML directly.
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to Memory1. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                    m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to Memory1. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                    m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize the memory two block.
        /// </summary>
        public void DeserializeMemory2()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.Memory2;
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("SectionMemory2");
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to Memory2. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                    m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to Memory2. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                    m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize memory3.
        /// </summary>
        public void DeserializeMemory3()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.Memory3;
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("SectionMemory3");
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to Memory3. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                    m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to Memory3. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                    m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize the memory four block.
        /// </summary>
        public void DeserializeMemory4()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.Memory4;
            // Test to see if there is any data for this memory block before proceeding.
            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("SectionMemory4");
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to Memory4. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.NameValuePairs,
                    m_engineeringInstrument);

                // Extract the data from the serialized instrument that pertains directly to Memory4. Don't use anything else.
                string ascOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(
                    MemoryTypeIDForBlockOfInterest,
                    EngineeringInstrument.SerializationParameterFormat.ASCCommands,
                    m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments using no caching and a NameValuePair string.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);

                // Load the extracted data into the engineering and audiology instruments using no caching and an ASC Command string.
                m_engineeringInstrument.DeserializeParameters(ascOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize memory five.
        /// </summary>
        public void DeserializeMemory5()
        {
            XmlNodeList readmemory5 = m_xmlDocument.GetElementsByTagName("SectionMemory5");
            if (readmemory5.Count > 0)
            {
                // The section's inner XML is handed to the device unfiltered, so whatever
                // parameters it contains are applied, not only Memory5 ones.
                string memory5ASCCommandXml = ((XmlElement)readmemory5[0]).InnerXml;
                m_engineeringInstrument.DeserializeParameters(memory5ASCCommandXml);
            }
        }

        /// <summary>
        /// Deserializing memory six.
        /// </summary>
        public void DeserializeMemory6()
        {
            XmlNodeList readmemory6 = m_xmlDocument.GetElementsByTagName("SectionMemory6");
            if (readmemory6.Count > 0)
            {
                // As with Memory5, the inner XML is applied as-is, without filtering by memory
                // type.
                string memory6ASCCommandXml = ((XmlElement)readmemory6[0]).InnerXml;
                m_engineeringInstrument.DeserializeParameters(memory6ASCCommandXml);
            }
        }

        /// <summary>
        /// Deserialize SelfLearning features
        /// </summary>
        public void DeserializeSelfLearningStates()
        {
            // Both the live device and the saved instrument must support self-learning. If either
            // lacks it, no memory's self-learning state is touched.
            if (m_tatraInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning) &&
                m_AIFromSerializedData.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning))
            {
                // Each memory receives the whole document, not just its own section, and is left
                // to find its own state data in it.
                foreach (IMemory mem in m_tatraInstrument.GetAllMemories())
                    mem.SelfLearning.DeserializeStateData(m_xmlDocument.InnerXml);
            }
        }

        /// <summary>
        /// Deserialize the global parameters of the device.
        /// </summary>
        public void DeserializeGlobalParameters_Digital()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.GlobalParameters_Digital;

            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("SectionGlobalParameters_Digital");

            // Only the name/value-pair form is applied for the digital globals. No ASC command
            // pass follows.
            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to the global parameters. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(MemoryTypeIDForBlockOfInterest, EngineeringInstrument.SerializationParameterFormat.NameValuePairs, m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize the global parameters of the device.
        /// </summary>
        public void DeserializeGlobalParameters_Acoustic()
        {
            const MemoryTypeID MemoryTypeIDForBlockOfInterest = MemoryTypeID.GlobalParameters_Digital;

            XmlNodeList nodeListForMemoryBlockOfInterest = m_xmlDocument.GetElementsByTagName("SectionGlobalParameters_Acoustic");

            if (nodeListForMemoryBlockOfInterest.Count > 0)
            {
                // Extract the data from the serialized instrument that pertains directly to the global parameters. Don't use anything else.
                string xmlOfMemoryBlockOfInterest = m_EIFromSerializedData.SerializeCommonParametersByMemoryType(MemoryTypeIDForBlockOfInterest, EngineeringInstrument.SerializationParameterFormat.ASCCommands, m_engineeringInstrument);

                // Load the extracted data into the engineering and audiology instruments.
                m_engineeringInstrument.DeserializeParameters(xmlOfMemoryBlockOfInterest);
            }
        }

        /// <summary>
        /// Deserialize Engineering Identity.
        /// </summary>
        public void DeserializeEngineeringIdentity()
        {
            XmlNodeList readEngineeringIdentity = m_xmlDocument.GetElementsByTagName(@"SectionEngineeringIdentityMDA");
            if (readEngineeringIdentity.Count > 0)
            {
                string engineeringIdentityXML = ((XmlElement)readEngineeringIdentity[0]).InnerXml;

                // An empty section or a literal "0" means no engineering identity was saved. In
                // that case the live identity is left unchanged.
                if (!String.IsNullOrEmpty(engineeringIdentityXML) && engineeringIdentityXML != "0")
                {
                    m_engineeringInstrument.DeserializeIdentity(engineeringIdentityXML);
                }
            }
        }

        /// <summary>
        /// Deserialize the Datalog.
        /// </summary>
        public void DeserializeDataLog()
        {
            XmlNodeList readDataLog = m_xmlDocument.GetElementsByTagName("SectionDataLog");
        }

        /// <summary>
        /// Deserialize the SelfDiagnostics object
        /// </summary>
        public void DeserializeSelfDiagnostics()
        {
            XmlNodeList readSelfDiag = m_xmlDocument.GetElementsByTagName("SectionSelfDiagnostics");

            if (readSelfDiag.Count > 0)
            {
                string selfDiagXML = ((XmlElement)readSelfDiag[0]).InnerXml;

                // An empty section element is treated like an absent one, and existing
                // self-diagnostics are kept.
                if (!String.IsNullOrEmpty(selfDiagXML))
                {
                    m_tatraInstrument.SelfDiagnostics.DeserializeInto(selfDiagXML);
                }
            }
        }

        /// <summary>
        /// Deserialize the Model.
        /// </summary>
        public void DeserializeModel()
        {
            XmlNodeList readModel = m_xmlDocument.GetElementsByTagName("SectionModel");
            if (readModel.Count > 0)
            {
                string modelXML = ((XmlElement)readModel[0]).InnerXml;

                // An empty model section leaves the live model untouched.
                if (!String.IsNullOrEmpty(modelXML))
                {
                    m_tatraInstrument.Model.DeserializeInto(modelXML);
                }
            }
        }

        /// <summary>
        /// Deserialize Reminder Date.
        /// </summary>
        public void DeserializeReminderDate()
        {
            XmlNodeList readReminderDate = m_xmlDocument.GetElementsByTagName("SectionReminderDateInterval");
            if (readReminderDate.Count > 0)
            {
                string reminderDateXML = ((XmlElement)readReminderDate[0]).InnerXml;

                if (!String.IsNullOrEmpty(reminderDateXML))
                {
                    DateTime dateLSI;

                    // Text that is present but unparsable is not skipped. It resets the reminder
                    // to DateTime.MinValue, so a corrupt value clears the reminder instead of
                    // keeping the old one.
                    if (!DateTime.TryParse(reminderDateXML, out dateLSI))
                    {
                        dateLSI = DateTime.MinValue;
                    }

                    // Parsing uses the current culture, so a date saved under a different
                    // culture's format may fall back to MinValue.
                    m_tatraInstrument.SetReminderDate(dateLSI);
                }
            }
        }

        /// <summary>
        /// Deserialize the linked memories configuration
        /// </summary>
        public void DeserializeLinkedMemories()
        {
            XmlNodeList readLinkedMemories = m_xmlDocument.GetElementsByTagName("SectionLinkedMemories");
            if (readLinkedMemories.Count > 0)
            {
                // Unlike the other sections, an empty inner XML is still passed on to SetState
                // here.
                string linkedMemoriesXml = ((XmlElement)readLinkedMemories[0]).InnerXml;
                // Set and apply the state of the linked memories.
                m_tatraInstrument.Memories.LinkedMemories.SetState(linkedMemoriesXml);
            }
        }

        /// <summary>
        /// Deserialize the the data log parameters
        /// </summary>
        public void DeserializeDataLogParameters()
        {
            //Does not exist on Tatra!
        }
        #endregion ITatraInstrumentDeserializer
    }
}
