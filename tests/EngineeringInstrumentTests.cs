/*
 * Exercises an instrument object that reads and writes firmware parameters by memory type, turns
 * whole memory types into XML parameter sets and back, converts acoustic values against model full
 * scales, and encodes an identity record. Most tests build their firmware from the nested Firmware
 * class, whose proxies answer the instrument's calls from a list of definitions and a dictionary
 * of values, so a test can check stored values in that dictionary directly. One test loads a
 * FirmwareSpecification from an XML file in a per-test temporary folder, and another fills a
 * SQLite catalog there through Insert; Dispose deletes the folder after each test. Fake turns a
 * dictionary of member names into an interface implementation, which is how the nested firmware
 * stands in for IFirmwareData and its parts.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Data.SQLite;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Tests
{
    // The engineering instrument maps parameters onto memory types of the firmware data and moves
    // whole memory types through the parameter set format of the product catalog (memory copies,
    // custom memories, stored parameter sets); acoustic parameters are firmware parameters of the
    // same id, referred to the full scale levels of the instrument's model.
    public class EngineeringInstrumentTests : IDisposable
    {
        // Memory types the enum does not name get their values from the names the firmware
        // definitions give them, and are serialized under those names.
        private static readonly MemoryTypeID Memory1 = (MemoryTypeID)MemoryTypeIDStrings.Instance.AddStringIfNeeded("EEPROM_Memory1");
        /// <summary>
        /// Both memory types are shared by several tests; as static readonly fields they are
        /// registered with the string table when the test class is first used.
        /// </summary>
        private static readonly MemoryTypeID Memory2 = (MemoryTypeID)MemoryTypeIDStrings.Instance.AddStringIfNeeded("EEPROM_Memory2");

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder name; tests
        /// that write files create the folder themselves.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "enginstr-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Only two tests create the folder, so the check keeps Dispose from throwing for the
            // rest; the recursive delete takes the definition file or database with it.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void MemoryTypesSerializeInDefinitionOrderAndDeserializeIntoAnotherMemoryType()
        {
            // Memory 2 repeats memory 1 without AidType, so a converted memory 1 set carries one
            // parameter that memory 2 has no definition for.
            var firmware = new Firmware();
            firmware.Define(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 0, -20, 40);
            firmware.Define(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 1, -20, 40);
            firmware.Define(Memory1, ParamIdentifier.CHECKSUM_OUT, 0, 0, 255, readOnly: true);
            firmware.Define(Memory1, ParamIdentifier.AidType, 0, 0, 3);
            firmware.Define(Memory2, ParamIdentifier.HardwareGainAtKneepoint, 0, -20, 40);
            firmware.Define(Memory2, ParamIdentifier.HardwareGainAtKneepoint, 1, -20, 40);
            firmware.Define(Memory2, ParamIdentifier.CHECKSUM_OUT, 0, 0, 255, readOnly: true);
            var instrument = firmware.CreateInstrument();
            // 0.1 + 0.2 is not exactly 0.3 as a double, so the expected text shows whether the
            // value is written with all the digits needed to read the same double back.
            instrument.SetParamValue(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 0, 0.1 + 0.2);
            instrument.SetParamValue(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 1, -12.5);
            // The overload without a channel reaches channel 0, the only channel AidType is
            // defined for.
            instrument.SetParamValue(Memory1, ParamIdentifier.AidType, 2);
            int changedEvents = 0;
            // Subscribed after the setup writes, so the count covers only the deserializations
            // further down.
            instrument.MemoryBlockDataChanged += (s, e) => changedEvents++;

            string serialized;
            // Saved here and restored in the finally block so a failing serialization cannot leave
            // the German culture, which writes a decimal comma, on the test thread for later
            // tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Values are written with the invariant culture, whatever the device locale.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                serialized = instrument.SerializeParametersByMemoryType(Memory1);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // Read-only parameters are not written.
            Assert.Equal("<Memory Type=\"EEPROM_Memory1\" SerializationParameterFormat=\"Digital\">"
                + "<Parameter ID=\"HardwareGainAtKneepoint\" Channel=\"0\" Value=\"0.30000000000000004\" />"
                + "<Parameter ID=\"HardwareGainAtKneepoint\" Channel=\"1\" Value=\"-12.5\" />"
                + "<Parameter ID=\"AidType\" Channel=\"0\" Value=\"2\" />"
                + "</Memory>", serialized);

            // Only the memory type changes, so equal memories convert to equal strings.
            string converted = EngineeringInstrument.ConvertSerializationToMemoryType(Memory2, serialized);
            // Replacing on the expected side checks that nothing else, such as the format
            // attribute or the value text, is rewritten.
            Assert.Equal(serialized.Replace("Type=\"EEPROM_Memory1\"", "Type=\"EEPROM_Memory2\""), converted);

            // AidType is not in memory 2, so it is skipped.
            instrument.DeserializeParameters(converted);
            // The double read back equals 0.1 + 0.2 exactly, so the round trip through text lost
            // no precision.
            Assert.Equal(0.1 + 0.2, instrument.GetParamValue(Memory2, ParamIdentifier.HardwareGainAtKneepoint, 0));
            Assert.Equal(-12.5, instrument.GetParamValue(Memory2, ParamIdentifier.HardwareGainAtKneepoint, 1));
            // HasValue looks in the fake's value dictionary, so false means no write for AidType
            // reached memory 2 at all, not merely that it reads back its minimum.
            Assert.False(firmware.HasValue(Memory2, ParamIdentifier.AidType, 0));
            // One event for a deserialization that wrote two parameters.
            Assert.Equal(1, changedEvents);

            // Catalog parameter sets: several Memory elements, in a wrapper, with read-only,
            // unknown and undefined parameters and unknown memory types, which are all skipped.
            instrument.DeserializeParameters("<Set>\r\n"
                + "<Memory Type=\"EEPROM_Memory1\" SerializationParameterFormat=\"Digital\"><Parameter ID=\"AidType\" Channel=\"0\" Value=\"1\" />"
                + "<Parameter ID=\"CHECKSUM_OUT\" Channel=\"0\" Value=\"9\" /><Parameter ID=\"NoSuchParameter\" Channel=\"0\" Value=\"9\" /></Memory>"
                + "<Memory Type=\"NoSuchMemory\" SerializationParameterFormat=\"Digital\"><Parameter ID=\"AidType\" Channel=\"0\" Value=\"3\" /></Memory>"
                + "<Memory Type=\"EEPROM_Memory2\"><Parameter ID=\"HardwareGainAtKneepoint\" Channel=\"1\" Value=\"7\" /><Parameter ID=\"HardwareGainAtKneepoint\" Channel=\"5\" Value=\"7\" /></Memory>"
                + "</Set>");
            // Channel 0 of AidType took its value from the first Memory element; the value 3 in
            // the NoSuchMemory element never reached it.
            Assert.Equal(1, instrument.GetParamValue(Memory1, ParamIdentifier.AidType));
            // The value 9 for the read-only checksum was dropped rather than stored.
            Assert.False(firmware.HasValue(Memory1, ParamIdentifier.CHECKSUM_OUT, 0));
            // Only channel 1 changed; channel 5 has no definition and was skipped without an
            // exception.
            Assert.Equal(7, instrument.GetParamValue(Memory2, ParamIdentifier.HardwareGainAtKneepoint, 1));

            // The filter decides per memory type; a suspended event stays silent.
            instrument.SuspendMemoryBlockDataChangedEvent();
            // Concatenating two serializations gives two Memory elements with no wrapper; the
            // filter is called per memory type and only Memory2 passes, and false asks for no
            // clipping.
            instrument.DeserializeParameters(serialized + converted.Replace("-12.5", "11"), false, memType => memType == Memory2);
            Assert.Equal(-12.5, instrument.GetParamValue(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 1));
            // 11 comes from the edited memory 2 element, so that element was written.
            Assert.Equal(11, instrument.GetParamValue(Memory2, ParamIdentifier.HardwareGainAtKneepoint, 1));
            // Still 2: the write above happened while the event was suspended.
            Assert.Equal(2, changedEvents);
        }

        [Fact]
        public void ParametersOfTheFirmwareDataMoveBetweenMemoryBlocksAndFollowTheirBytes()
        {
            // The specification reads its definition file from this folder, so folder and file
            // must exist before it is built.
            Directory.CreateDirectory(_folder);
            // Each block holds 16 words of 16 bits, big-endian; the gain sits at word address 1
            // with two channels of 8 signed bits in steps of 0.5.
            File.WriteAllText(Path.Combine(_folder, "InstrumentDefinition.xml"),
                "<FirmwareDefinition>"
                + "<MemoryBlock Name='EEPROM_Memory1' Length='16' BitsPerWord='16' BigEndian='true' />"
                + "<MemoryBlock Name='EEPROM_Memory2' Length='16' BitsPerWord='16' BigEndian='true' />"
                + "<Parameter Name='HardwareGainAtKneepoint' Memory='EEPROM_Memory1' Address='1' Channels='2' Bits='8' Signed='true' Step='0.5' Min='-20' Max='40' />"
                + "<Parameter Name='HardwareGainAtKneepoint' Memory='EEPROM_Memory2' Address='1' Channels='2' Bits='8' Signed='true' Step='0.5' Min='-20' Max='40' />"
                + "<Parameter Name='CHECKSUM_OUT' Memory='EEPROM_Memory1' Address='7' Bits='16' Min='0' Max='65535' ReadOnly='true' />"
                + "</FirmwareDefinition>");
            // The folder is the base against which the file name in the config entry is resolved.
            var specification = new FirmwareSpecification(new FirmwareConfigFileEntry { ParameterDefinitionFile = "InstrumentDefinition.xml", PlatformID = 98 }, _folder);
            // FirmwareData is made first because ParameterValues and MemoryBlockDataCollection
            // each take it in their constructors; its config is the one the specification was
            // built with.
            var data = new FirmwareData(specification) { FirmwareConfig = specification.FirmwareConfigFileEntry };
            data.ParameterValues = new ParameterValues(data);
            data.MemoryBlockCollection = new MemoryBlockDataCollection(data);
            // No model, identity or other collaborators: this test uses only parameters and memory
            // bytes.
            var instrument = new EngineeringInstrument(data, null, null, null, null);
            int changedEvents = 0;
            instrument.MemoryBlockDataChanged += (s, e) => changedEvents++;

            instrument.SetParamValue(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 0, 3.5);
            instrument.SetParamValue(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 1, -12);
            // CHECKSUM_OUT is read-only and so absent from the output.
            string serialized = instrument.SerializeParametersByMemoryType(Memory1);
            Assert.Equal("<Memory Type=\"EEPROM_Memory1\" SerializationParameterFormat=\"Digital\">"
                + "<Parameter ID=\"HardwareGainAtKneepoint\" Channel=\"0\" Value=\"3.5\" />"
                + "<Parameter ID=\"HardwareGainAtKneepoint\" Channel=\"1\" Value=\"-12\" />"
                + "</Memory>", serialized);

            // Memory 2 has the same layout, so the converted set lands at the same addresses in
            // the other block.
            instrument.DeserializeParameters(EngineeringInstrument.ConvertSerializationToMemoryType(Memory2, serialized));
            Assert.Equal(-12, instrument.GetParamValue(Memory2, ParamIdentifier.HardwareGainAtKneepoint, 1));

            // Raw bytes go in whatever the definitions say; word 1 is channel 0, its low byte the
            // value in half steps: 0xF9 is -7 steps.
            instrument.SetMemoryValues(Memory1, 2, new byte[] { 0x00, 0xF9 });
            // The write starts at byte 2 of memory 1, the first byte of word 1, putting 0x00 high
            // and 0xF9 low; -7 steps times the step of 0.5 gives -3.5.
            Assert.Equal(-3.5, instrument.GetParamValue(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 0));
            // Channel 1 lies outside the two bytes written, so it keeps -12.
            Assert.Equal(-12, instrument.GetParamValue(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 1));
            // One event from the deserialization and one from the byte write; the two
            // SetParamValue calls before them add none.
            Assert.Equal(2, changedEvents);
            // A memory type with no block in this firmware is rejected with EngineeringException
            // rather than ignored.
            Assert.Throws<EngineeringException>(() => instrument.SetMemoryValues((MemoryTypeID)MemoryTypeIDStrings.Instance.AddStringIfNeeded("NotInThisFirmware"), 0, new byte[1]));
        }

        [Fact]
        public void OutOfRangeValuesAreRejectedUnlessClippedAndCommonParametersFollowTheOtherFirmware()
        {
            var firmware = new Firmware();
            firmware.Define(Memory1, ParamIdentifier.HardwareGainAtKneepoint, 0, -20, 40);
            firmware.Define(Memory1, ParamIdentifier.AidType, 0, 0, 3);
            var instrument = firmware.CreateInstrument();
            string tooHigh = "<Memory Type=\"EEPROM_Memory1\" SerializationParameterFormat=\"Digital\"><Parameter ID=\"HardwareGainAtKneepoint\" Channel=\"0\" Value=\"55\" /></Memory>";

            // Without the clip flag the fake's Set throws for 55, above the maximum of 40, and the
            // exception reaches the caller unchanged.
            Assert.Throws<ArgumentOutOfRangeException>(() => instrument.DeserializeParameters(tooHigh));
            instrument.DeserializeParameters(tooHigh, true);
            // With the flag, 55 is clamped: Math.Min(40, 55) is 40, and Math.Max(-20, 40) keeps
            // it.
            Assert.Equal(40, instrument.GetParamValue(Memory1, ParamIdentifier.HardwareGainAtKneepoint));

            // The other firmware defines only AidType, so it is the one parameter both share.
            var other = new Firmware();
            other.Define(Memory1, ParamIdentifier.AidType, 0, 0, 3);
            // AidType was never set, so the fake returns its minimum, 0; the NameValuePairs format
            // is written as Digital in the attribute.
            Assert.Equal("<Memory Type=\"EEPROM_Memory1\" SerializationParameterFormat=\"Digital\"><Parameter ID=\"AidType\" Channel=\"0\" Value=\"0\" /></Memory>",
                instrument.SerializeCommonParametersByMemoryType(Memory1, EngineeringInstrument.SerializationParameterFormat.NameValuePairs, other.CreateInstrument()));
        }

        [Fact]
        public void CatalogLookupsUseThePaddedFirmwareConfigStringAndRemovalListsCutWholeNodes()
        {
            // PlatformVersion 2, FirmwareID 5 and FittingBreakingVersion 7 are padded to two
            // digits; 12 already has two.
            var firmware = new Firmware { Config = new FirmwareConfig { PlatformID = 12, PlatformVersion = 2, FirmwareID = 5, FittingBreakingVersion = 7, FittingCompatibleVersion = 12 } };
            var instrument = firmware.CreateInstrument();
            // The catalog compares these strings as text, so every version has two digits.
            Assert.Equal("12.02.05.07.12", instrument.GetFWConfigString());

            // Each key is the start of a node and its value the text that ends it; a match is cut
            // from its start through that end text.
            var removal = new Dictionary<string, string>
            {
                { "<Memory Type=\"RAM_Memory2\"", "</Memory>" },
                { "<Parameter ID=\"Meco", "/>" },
            };
            // Three Memory nodes: a RAM_Memory1 node with one Meco parameter among others, a
            // RAM_Memory2 node, and a RAM_Memory2 node holding only a Meco parameter.
            string sets = "<Memory Type=\"RAM_Memory1\"><Parameter ID=\"MecoA\" Channel=\"0\" Value=\"1\" /><Parameter ID=\"Gain\" Channel=\"0\" Value=\"2\" /></Memory>"
                + "<Memory Type=\"RAM_Memory2\"><Parameter ID=\"Gain\" Channel=\"0\" Value=\"3\" /></Memory>"
                + "<Memory Type=\"RAM_Memory2\"><Parameter ID=\"MecoB\" Channel=\"1\" Value=\"4\" /></Memory>";

            // The second string opens a Meco parameter but never closes it.
            var result = instrument.RemoveNodesFromParameterString(new List<string> { sets, "<Parameter ID=\"MecoC\"" }, removal);

            // Both RAM_Memory2 nodes are gone whole, and MecoA is cut through its closing "/>",
            // leaving the Gain parameter of RAM_Memory1.
            Assert.Equal("<Memory Type=\"RAM_Memory1\"><Parameter ID=\"Gain\" Channel=\"0\" Value=\"2\" /></Memory>", result[0]);
            // A start with no end after it stays.
            Assert.Equal("<Parameter ID=\"MecoC\"", result[1]);
        }

        [Fact]
        public void AcousticParametersAreFirmwareParametersReferredToTheModelFullScale()
        {
            // One numbering for both: an acoustic parameter is stored in the firmware parameter
            // of its id, and names ending in a number carry that number as their id.
            Assert.Equal((int)ParamIdentifier.MaximumOutputATC, (int)ParamIdentifierAcoustic.MaximumOutputATC);
            Assert.Equal(9236, (int)ParamIdentifier.ChannelGainOffset_9236);
            Assert.Equal(1317, (int)ParamIdentifierAcoustic.eParamIdAcoustic_1317);

            // Thresholds count as input levels, beep levels as output levels, GSoft as a gain, and
            // CompRatio and DUAL_INSTR_ACTIVE as relative values.
            Assert.Equal(AcousticQuantity.InputLevel, AcousticParameterTranslator.GetQuantity(ParamIdentifierAcoustic.CompressionThreshold60));
            Assert.Equal(AcousticQuantity.OutputLevel, AcousticParameterTranslator.GetQuantity(ParamIdentifierAcoustic.AlertBeepLevel));
            Assert.Equal(AcousticQuantity.Gain, AcousticParameterTranslator.GetQuantity(ParamIdentifierAcoustic.GSoft));
            Assert.Equal(AcousticQuantity.Relative, AcousticParameterTranslator.GetQuantity(ParamIdentifierAcoustic.CompRatio));
            Assert.Equal(AcousticQuantity.Relative, AcousticParameterTranslator.GetQuantity(ParamIdentifierAcoustic.DUAL_INSTR_ACTIVE));

            var modelData = new ModelData();
            // Only input and output saturation are set; they supply the full scales named in the
            // comment further down.
            modelData.SetValueSet(ModelDataComponent.ADCInputSaturation, new Dictionary<int, double> { { 500, 98 }, { 2000, 102 } });
            modelData.SetValueSet(ModelDataComponent.ReceiverSaturation, new Dictionary<int, double> { { 500, 115 }, { 2000, 125 } });
            var firmware = new Firmware();
            // Acoustic ids are cast to firmware ids, so the digital firmware holds the parameters
            // the translator writes.
            firmware.Define(Memory1, (ParamIdentifier)ParamIdentifierAcoustic.CompressionThreshold60, 0, -100, 0);
            firmware.Define(Memory1, (ParamIdentifier)ParamIdentifierAcoustic.AlertBeepLevel, 0, -60, 0);
            firmware.Define(Memory1, (ParamIdentifier)ParamIdentifierAcoustic.GSoft, 0, -10, 60);
            firmware.Define(Memory1, (ParamIdentifier)ParamIdentifierAcoustic.CompRatio, 0, 1, 4);
            firmware.Define(Memory1, ParamIdentifier.AidType, 0, 0, 3);
            var instrument = firmware.CreateInstrument(new EngineeringModel(modelData, 1));
            // The translator belongs to the instrument and takes its full scales from the model
            // passed in.
            var translator = instrument.AcousticParameterTranslator;

            // Input full scale 100 dB SPL, output full scale 120 dB SPL.
            Assert.Equal(65, instrument.SetParamValue(Memory1, ParamIdentifierAcoustic.CompressionThreshold60, 0, 65));
            // Acoustic 65 less the input full scale 100 gives digital -35; the setter returns the
            // acoustic value it was given.
            Assert.Equal(-35, instrument.GetParamValue(Memory1, (ParamIdentifier)ParamIdentifierAcoustic.CompressionThreshold60, 0));
            instrument.SetParamValue(Memory1, ParamIdentifierAcoustic.AlertBeepLevel, 0, 90);
            // Output level: 90 less 120 is -30.
            Assert.Equal(-30, instrument.GetParamValue(Memory1, (ParamIdentifier)ParamIdentifierAcoustic.AlertBeepLevel, 0));
            // Maximum in acoustic terms: digital maximum 0 plus output full scale 120.
            Assert.Equal(120, translator.GetMaxValue(ParamIdentifierAcoustic.AlertBeepLevel, 0));
            // A gain is referred to the difference of the full scales: 45 less (120 minus 100) is
            // 25; nothing is written to the firmware.
            Assert.Equal(25, translator.ConvertAcousticToDigital(Memory1, ParamIdentifierAcoustic.GSoft, 45, 0));
            // Relative values pass through unchanged: 3 stays 3.
            Assert.Equal(3, translator.ConvertAcousticToDigital(Memory1, ParamIdentifierAcoustic.CompRatio, 3, 0));
            Assert.True(translator.IsAcoustic((ParamIdentifier)ParamIdentifierAcoustic.GSoft));
            // AidType is a firmware-only parameter, not acoustic.
            Assert.False(translator.IsAcoustic(ParamIdentifier.AidType));
            // ExSathold is not defined in this firmware, and reading it throws.
            Assert.Throws<EngineeringException>(() => translator.GetValue(ParamIdentifierAcoustic.ExSathold, 0));

            // The acoustic form names the acoustic parameters only and holds acoustic values.
            instrument.SetParamValue(Memory1, ParamIdentifierAcoustic.GSoft, 0, 45);
            instrument.SetParamValue(Memory1, ParamIdentifierAcoustic.CompRatio, 0, 2);
            // Values are read back through the translator: -35 plus 100 is 65, -30 plus 120 is 90;
            // AidType is left out, and ASCCommands is written as Acoustic.
            string acoustic = instrument.SerializeParametersByMemoryType(Memory1, EngineeringInstrument.SerializationParameterFormat.ASCCommands);
            Assert.Equal("<Memory Type=\"EEPROM_Memory1\" SerializationParameterFormat=\"Acoustic\">"
                + "<Parameter ID=\"CompressionThreshold60\" Channel=\"0\" Value=\"65\" />"
                + "<Parameter ID=\"AlertBeepLevel\" Channel=\"0\" Value=\"90\" />"
                + "<Parameter ID=\"GSoft\" Channel=\"0\" Value=\"45\" />"
                + "<Parameter ID=\"CompRatio\" Channel=\"0\" Value=\"2\" />"
                + "</Memory>", acoustic);
            // Reading the acoustic form converts back: 70 less 100 gives digital -30.
            instrument.DeserializeParameters(acoustic.Replace("\"65\"", "\"70\""));
            Assert.Equal(-30, instrument.GetParamValue(Memory1, (ParamIdentifier)ParamIdentifierAcoustic.CompressionThreshold60, 0));
        }

        [Fact]
        public void EngineeringIdentityEncodesItsFieldsBigEndianAndRoundTripsThroughXmlAndBuffers()
        {
            var identity = (ManufacturableEngineeringIdentityMdaV1)EngineeringIdentityMdaBase.Create(typeof(ManufacturableEngineeringIdentityMdaV1));
            // Fixed at manufacture: Read access rejects the change.
            Assert.Throws<Zenrovio.Dormerex.MdaAccessViolationException>(() => identity.HybridId = new HybridID(1, 2, 3));
            // Write mode lets both manufactured fields be set.
            identity.AccessMode = EngineeringIdentityMdaAccessMode.Write;
            identity.HybridId = new HybridID(0x1234, 0x56, 0x7890);
            identity.EngineeringInstrumentID = 1526;

            // Release and development version (6 bits each), hybrid id parts, instrument id.
            Assert.Equal(new byte[] { 0x04, 0x10, 0x12, 0x34, 0x00, 0x56, 0x78, 0x90, 0x00, 0x00, 0x05, 0xF6 }, identity.GetBuffer());

            // The identity is handed to the constructor; the firmware data is the fake's and plays
            // no part in the assertions.
            var instrument = new EngineeringInstrument(new Firmware().CreateInstrumentFirmwareData(), null, identity, null, null);
            var copy = new EngineeringInstrument();
            // An instrument without identity serializes to "0", and deserializing "0" leaves the
            // identity null.
            Assert.Equal("0", copy.SerializeIdentity());
            copy.DeserializeIdentity("0");
            Assert.Null(copy.EngineeringInstrumentIdentity);
            // The serialized form keeps the concrete class: the copy builds a
            // ManufacturableEngineeringIdentityMdaV1 with equal bytes.
            copy.DeserializeIdentity(instrument.SerializeIdentity());
            Assert.IsType<ManufacturableEngineeringIdentityMdaV1>(copy.EngineeringInstrumentIdentity);
            Assert.Equal(identity.GetBuffer(), copy.EngineeringInstrumentIdentity.GetBuffer());
            Assert.Equal(new HybridID(0x1234, 0x56, 0x7890), copy.EngineeringInstrumentIdentity.HybridId);

            // A buffer is read by the class of its release version within the family; an empty
            // buffer takes the class asked for.
            var v16 = EngineeringIdentityMdaBase.Create(typeof(EngineeringIdentityMdaV16));
            // The V16 default buffer carries release version 16, and the copy builds the V16 class
            // from it.
            copy.SetEngineeringInstrumentIdentityFromDeserializedBuffer(v16.GetBuffer());
            Assert.Equal(16u, copy.EngineeringInstrumentIdentity.ReleaseVersion);
            Assert.IsType<EngineeringIdentityMdaV16>(copy.EngineeringInstrumentIdentity);
            // The all-zero buffer leaves the choice to the requested type, whose release version
            // is 1.
            var empty = EngineeringIdentityMdaBase.CreateFromBufferOrType(new Zenrovio.Framework.IO.ByteBuffer(new byte[12]), typeof(ManufacturableEngineeringIdentityMdaV1));
            Assert.Equal(1u, empty.ReleaseVersion);
            // Asked for V16 with a V1 buffer, the result is still read as V1: the cast to the V1
            // interface succeeds and the instrument id 1526 survives.
            Assert.Equal(1526, ((IManufacturableEngineeringIdentityMdaV1)EngineeringIdentityMdaBase.CreateFromBufferOrType(
                new Zenrovio.Framework.IO.ByteBuffer(identity.GetBuffer()), typeof(EngineeringIdentityMdaV16))).EngineeringInstrumentID);
        }

        [Fact]
        public void ModelDataIsReadFromTheCatalogAndAPlumbingItemReplacesTheFilterForEveryMemory()
        {
            Directory.CreateDirectory(_folder);
            string database = Path.Combine(_folder, "ProductCatalogCache_Engineering.db");
            var catalog = new SQLiteModelFactoryData();
            // The catalog connection is read-only and requires the file to exist; rows are added
            // through Insert's own connections, which are not read-only.
            catalog.Initialize("Data Source=" + database + ";Version=3;Read Only=True;FailIfMissing=True;");
            // Each row below is then a table name plus alternating column names and values.
            Action<string, object[]> insert = (table, columnsAndValues) => Insert(database, table, columnsAndValues);
            // The chain runs instrument 1526, configuration 80, hardware configuration 70 and
            // firmware configuration 50, model revision 60; hardware item 120 links configuration
            // 70 to part package 110.
            insert("FIRMWARECONFIGURATION", new object[] { "ID", 50, "FIRMWAREREVISION", 30, "MODELREVISION", 60 });
            insert("INSTRUMENTCONFIGURATION", new object[] { "ID", 80, "HARDWARECONFIGURATION", 70, "FIRMWARECONFIGURATION", 50 });
            insert("ENGINEERINGINSTRUMENT", new object[] { "ID", 1526, "INSTRUMENTCONFIGURATION", 80 });
            insert("HARDWARECONFIGITEM", new object[] { "ID", 120, "HARDWARECONFIGURATION", 70, "MODELPARTPACKAGE", 110 });
            insert("MODELMEASUREMENTTYPE", new object[] { "ID", (int)ModelDataComponent.ReceiverSaturation, "NAME", "ReceiverSaturation" });
            insert("MODELMEASUREMENTTYPE", new object[] { "ID", (int)ModelDataComponent.Filter, "NAME", "Filter" });
            insert("MODELMEASUREMENTSET", new object[] { "ID", 900, "MODELMEASUREMENTTYPE", (int)ModelDataComponent.ReceiverSaturation });
            // Keys are inserted out of order, 2000 before 500.
            insert("MODELMEASUREMENT", new object[] { "ID", 1, "MODELMEASUREMENTSET", 900, "KEY", 2000.0, "VALUE", 121.5 });
            insert("MODELMEASUREMENT", new object[] { "ID", 2, "MODELMEASUREMENTSET", 900, "KEY", 500.0, "VALUE", 110.0 });
            // The map ties set 900 to package 110 at model revision 60, both reached from
            // instrument 1526, so the saturation set belongs to this instrument.
            insert("MODELPARTPACKAGEMEASURESETMAP", new object[] { "ID", 1, "MODELPARTPACKAGE", 110, "MODELMEASUREMENTSET", 900, "MODELREVISION", 60 });
            // Set 901 is not in the map; it is reachable only through plumbing item 7.
            insert("MODELMEASUREMENTSET", new object[] { "ID", 901, "MODELMEASUREMENTTYPE", (int)ModelDataComponent.Filter });
            insert("MODELMEASUREMENT", new object[] { "ID", 3, "MODELMEASUREMENTSET", 901, "KEY", 1000.0, "VALUE", -3.0 });
            insert("ACOUSTICPLUMBINGITEMCATEGORY", new object[] { "ID", 1, "STRINGKEY", "Domes" });
            // Item 7 is occluded and points at set 901; only a few of its columns are asserted.
            insert("ACOUSTICPLUMBINGITEM", new object[] { "ID", 7, "DESCRIPTION", "Closed dome", "MODELMEASUREMENTSET", 901, "MDAINDEX", 3, "EARHOOKANDFILTERVALUE", 0,
                "ICONTYPE", 0, "ISFITTINGDEFAULT", "N", "ISTHINTUBE", "N", "ISMFGDEFAULT", "N", "ISCATEGORYDEFAULT", "N", "ISOCCLUDED", "Y", "DISPLAYORDER", 1,
                "STRINGKEY", "ClosedDome", "ACOUSTICPLUMBINGITEMCATEGORY", 1, "SUPPORTSIREM", "N", "ACOUSTICPLUMBINGOCCLUDEDTYPE", 0, "ACOUSTICPLUMBINGCONNECTOR", 0,
                "ISPEDIATRICFITTINGDEFAULTGRP1", "N", "ISPEDIATRICFITTINGDEFAULTGRP2", "N", "ISPEDIATRICFITTINGDEFAULTGRP3", "N" });

            // The firmware config string uses the two-digit padded form.
            var modelData = new ModelData(catalog, 1526, "12.02.05.07.02");
            var model = new EngineeringModel(modelData, 3);
            var changed = new List<int>();
            // Records the memory index of each model change.
            model.ModelChanged += (s, e) => changed.Add(e.MemoryIndexAffected);

            // Value sets are keyed by frequency, in order.
            Assert.Equal(new[] { 500, 2000 }, modelData.GetValueSet(ModelDataComponent.ReceiverSaturation).Keys);
            // The values follow the sorted keys: 110 for 500, 121.5 for 2000.
            Assert.Equal(new[] { 110.0, 121.5 }, modelData.GetValueSet(ModelDataComponent.ReceiverSaturation).Values);
            // MaxOutput has no set for this instrument, so asking for it throws.
            Assert.Throws<EngineeringException>(() => modelData.GetValueSet(ModelDataComponent.MaxOutput));
            // Before any plumbing item is set, IsDigitalDamper reports true.
            Assert.True(modelData.IsDigitalDamper());

            modelData.SetAcousticPlumbingItem(7);
            modelData.SetAcousticPlumbingItem(7);

            Assert.True(modelData.AcousticPlumbingItem.IsOccluded);
            // The item's set 901 now serves as the Filter component, with -3.0 at key 1000.
            Assert.Equal(-3.0, modelData.GetValueSet(ModelDataComponent.Filter)[1000]);
            // Once the occluded item is set, IsDigitalDamper is false.
            Assert.False(modelData.IsDigitalDamper());
            // The two calls raised three events in all, one for each of the memories 0, 1 and 2.
            Assert.Equal(new[] { 0, 1, 2 }, changed);
        }

        /// <summary>
        /// Writes one row through its own connection, opened and disposed per call; table and
        /// column names go into the SQL text, values are bound as named parameters.
        /// </summary>
        private static void Insert(string database, string table, object[] columnsAndValues)
        {
            var builder = new SQLiteConnectionStringBuilder { DataSource = database };
            using (var connection = new SQLiteConnection(builder.ConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // Even positions hold names; the integer division drops a trailing name that has
                // no value.
                var columns = Enumerable.Range(0, columnsAndValues.Length / 2).Select(i => (string)columnsAndValues[2 * i]).ToArray();
                // For example, ("ID", 1, "NAME", "x") gives INSERT INTO T (ID, NAME) VALUES (@ID,
                // @NAME).
                command.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + ")";
                for (int i = 0; i < columns.Length; i++)
                {
                    // Position 2i + 1 holds the value for column i.
                    command.Parameters.AddWithValue("@" + columns[i], columnsAndValues[2 * i + 1]);
                }
                // No transaction is opened, so SQLite commits the row as the statement runs.
                command.ExecuteNonQuery();
            }
        }

        // A firmware of a few parameter definitions: values are stored per memory type, parameter
        // and channel; a value out of range is rejected, or clipped on request.
        private sealed class Firmware
        {
            /// <summary>
            /// One tuple per definition: memory type, parameter, channel, minimum, maximum,
            /// read-only flag; the order of adding becomes the order of GetMemoryTypes and of each
            /// parameter collection.
            /// </summary>
            private readonly List<Tuple<MemoryTypeID, ParamIdentifier, int, double, double, bool>> _definitions = new List<Tuple<MemoryTypeID, ParamIdentifier, int, double, double, bool>>();
            /// <summary>
            /// Values written so far, keyed by memory type, parameter and channel; a key is absent
            /// until a write passes the range check.
            /// </summary>
            private readonly Dictionary<Tuple<MemoryTypeID, ParamIdentifier, int>, double> _values = new Dictionary<Tuple<MemoryTypeID, ParamIdentifier, int>, double>();

            /// <summary>
            /// Read by the firmware data's FirmwareConfig getter; null unless a test sets it.
            /// </summary>
            public FirmwareConfig Config { get; set; }

            public void Define(MemoryTypeID memType, ParamIdentifier paramId, int channel, double min, double max, bool readOnly = false)
            {
                _definitions.Add(Tuple.Create(memType, paramId, channel, min, max, readOnly));
            }

            /// <summary>
            /// True only once a value is stored for that key; reads of unset values return the
            /// minimum without storing it.
            /// </summary>
            public bool HasValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
            {
                return _values.ContainsKey(Tuple.Create(memType, paramId, channel));
            }

            /// <summary>
            /// Each call builds fresh proxies over the same definitions and values, so two
            /// instruments from one firmware share values.
            /// </summary>
            public EngineeringInstrument CreateInstrument(IModel model = null)
            {
                return new EngineeringInstrument(CreateFirmwareData(), model, null, null, null);
            }

            /// <summary>
            /// Gives the firmware data alone, for a test that constructs the instrument itself.
            /// </summary>
            public IFirmwareData CreateInstrumentFirmwareData()
            {
                return CreateFirmwareData();
            }

            /// <summary>
            /// a holds the call's arguments, with memory type, parameter and channel first; returns
            /// null without a definition, else a new proxy of its getters, and with duplicate
            /// definitions the first wins.
            /// </summary>
            private IParamDefinition Find(object[] a)
            {
                var d = _definitions.FirstOrDefault(x => x.Item1 == (MemoryTypeID)a[0] && x.Item2 == (ParamIdentifier)a[1] && x.Item3 == (int)a[2]);
                return d == null ? null : Fake<IParamDefinition>.Create(new Dictionary<string, Func<object[], object>>
                {
                    { "get_ParameterIdentifier", _ => d.Item2 },
                    { "get_Channel", _ => (uint)d.Item3 },
                    { "get_MinValue", _ => d.Item4 },
                    { "get_MaxValue", _ => d.Item5 },
                    { "get_ReadOnly", _ => d.Item6 },
                });
            }

            /// <summary>
            /// a[3] is the new value; returns the value stored, which after clipping differs from
            /// the one passed.
            /// </summary>
            private object Set(object[] a, bool clip)
            {
                var d = Find(a);
                double value = (double)a[3];
                if (value < d.MinValue || value > d.MaxValue)
                {
                    if (!clip)
                    {
                        throw new ArgumentOutOfRangeException("newValue");
                    }
                    // Clamps into the range, e.g. 55 with range -20 to 40 gives 40.
                    value = Math.Max(d.MinValue, Math.Min(d.MaxValue, value));
                }
                // Stored only after the range check, so a rejected value leaves the previous one.
                _values[Tuple.Create((MemoryTypeID)a[0], (ParamIdentifier)a[1], (int)a[2])] = value;
                return value;
            }

            private IFirmwareData CreateFirmwareData()
            {
                // GetParamValue falls back to the definition's minimum when nothing is stored; the
                // two setters differ only in the clip flag, and no adaptive translator is offered.
                var values = Fake<IParameterValues>.Create(new Dictionary<string, Func<object[], object>>
                {
                    { "get_AdaptiveParameterTranslator", _ => null },
                    { "GetParamValue", a => { double v; return _values.TryGetValue(Tuple.Create((MemoryTypeID)a[0], (ParamIdentifier)a[1], (int)a[2]), out v) ? v : Find(a).MinValue; } },
                    { "SetParamValue", a => Set(a, false) },
                    { "SetParamValueClipIfOutOfBounds", a => Set(a, true) },
                });
                // Answers the instrument's queries from the definitions: memory types are the
                // distinct ones in definition order, and a memory type with no definitions gets a
                // null parameter collection.
                return Fake<IFirmwareData>.Create(new Dictionary<string, Func<object[], object>>
                {
                    { "get_ParameterValues", _ => values },
                    { "get_FirmwareConfig", _ => Config },
                    { "ParamExists", a => Find(a) != null },
                    { "GetParamDefinition", Find },
                    { "GetMemoryTypes", _ => _definitions.Select(d => d.Item1).Distinct().ToList() },
                    { "GetParameterCollection", a => _definitions.Any(d => d.Item1 == (MemoryTypeID)a[0])
                        ? Fake<IParameterCollection>.Create(new Dictionary<string, Func<object[], object>>
                            {
                                { "get_ParameterDefinitionList", _ => _definitions.Where(d => d.Item1 == (MemoryTypeID)a[0]).Select(d => Find(new object[] { d.Item1, d.Item2, d.Item3 })).ToList() },
                            })
                        : null },
                });
            }
        }

        // Implements an interface by member name, so the double keeps compiling when the
        // firmware interfaces grow; a member the test does not provide throws.
        public class Fake<T> : DispatchProxy
        {
            /// <summary>
            /// Maps member names, with property getters as get_Name, to handlers of the call's
            /// arguments; overloads share one entry because only the name is looked up.
            /// </summary>
            private Dictionary<string, Func<object[], object>> _members;

            /// <summary>
            /// T must be an interface, as DispatchProxy requires; the proxy keeps the dictionary
            /// passed in, so later changes to it take effect.
            /// </summary>
            public static T Create(Dictionary<string, Func<object[], object>> members)
            {
                // DispatchProxy builds a type derived from Fake<T> that implements T; the field is
                // set afterwards because the proxy is created without arguments.
                object proxy = Create<T, Fake<T>>();
                ((Fake<T>)proxy)._members = members;
                return (T)proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Func<object[], object> member;
                // A missing member throws, naming interface and member, so a call the test did not
                // plan for fails at once.
                if (!_members.TryGetValue(targetMethod.Name, out member))
                {
                    throw new NotSupportedException(typeof(T).Name + "." + targetMethod.Name);
                }
                // The handler's result becomes the call's result, so it must be of the member's
                // return type.
                return member(args);
            }
        }
    }
}
