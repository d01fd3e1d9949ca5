/*
 * Exercises the SQLite-backed engineering data classes against a per-test database. Each test
 * opens one data class on a read-only connection, then writes the rows it needs through a separate
 * writable connection, and reads them back through the class. A shared chain of platform, firmware
 * and instrument rows ties engineering instrument 1526 to its versions and build group. The tests
 * check lookups that succeed, lookups that return a not-found value, and lookups that throw
 * EngineeringException.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Engineering.Data.SQLite;
using Zenrovio.Framework.Data.Sql;
using Zenrovio.Framework.Encryption;

namespace Tests
{
    // The engineering data classes read firmware definitions, instrument identities and voice
    // indicators through the given SQL from the engineering database, which is built from its
    // shipped schema script on first use.
    public class EngineeringDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// uniquely named folder and database file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "engdata-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read-only with FailIfMissing, so the data classes can neither write rows nor create an
        /// empty database.
        /// </summary>
        private readonly string _connectionData;

        /// <summary>
        /// Only the folder is created here; the database file appears when a test calls Open.
        /// </summary>
        public EngineeringDataTests()
        {
            Directory.CreateDirectory(_folder);
            _connectionData = "Data Source=" + Path.Combine(_folder, "ProductCatalogCache_Engineering.db") + ";Version=3;Read Only=True;FailIfMissing=True;";
        }

        public void Dispose()
        {
            // Recursive delete, so the database file goes with the folder.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Every test calls this before Insert. Insert's connection string lacks FailIfMissing, so
        /// SQLite would otherwise create an empty file without the schema's tables.
        /// </summary>
        private T Open<T>() where T : SqlGenericDataBase, new()
        {
            var data = new T();
            data.Initialize(_connectionData);
            return data;
        }

        private void Insert(string table, params object[] columnsAndValues)
        {
            // A second, writable connection to the same file, since the data class's own
            // connection is read-only.
            var builder = new SQLiteConnectionStringBuilder { DataSource = Path.Combine(_folder, "ProductCatalogCache_Engineering.db") };
            using (var connection = new SQLiteConnection(builder.ConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // The arguments alternate column name and value. The integer division drops a
                // trailing odd element, so ("ID", 1, "NAME", "Platform") gives the columns ID and
                // NAME.
                var columns = Enumerable.Range(0, columnsAndValues.Length / 2).Select(i => (string)columnsAndValues[2 * i]).ToArray();
                // Table and column names go into the SQL text, while the values are bound as
                // @-parameters named after their columns, e.g. INSERT INTO DSPPLATFORM (ID, NAME,
                // VERSION) VALUES (@ID, @NAME, @VERSION).
                command.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + ")";
                for (int i = 0; i < columns.Length; i++)
                {
                    command.Parameters.AddWithValue("@" + columns[i], columnsAndValues[2 * i + 1]);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Links instrument 1526 to instrument configuration 80, then firmware configuration 50,
        /// firmware revision 30 (version "3"), firmware 20 (version "5") and platform 1 (version
        /// "12"). Configuration 80 also names hardware configuration 70, and configuration 50 names
        /// model revision 60. Row 40 pairs firmware revision 30 with platform revision 10 (version
        /// "2").
        /// </summary>
        private void InsertPlatformAndInstrument()
        {
            Insert("DSPPLATFORM", "ID", 1, "NAME", "Platform", "VERSION", "12");
            Insert("PLATFORMREVISION", "ID", 10, "PLATFORM", 1, "VERSION", "2");
            Insert("FIRMWARE", "ID", 20, "PLATFORM", 1, "VERSION", "5");
            Insert("FIRMWAREREVISION", "ID", 30, "FIRMWARE", 20, "VERSION", "3");
            Insert("PLATFORMFIRMWAREREVISION", "ID", 40, "FIRMWAREREVISION", 30, "PLATFORMREVISION", 10);
            Insert("FIRMWARECONFIGURATION", "ID", 50, "FIRMWAREREVISION", 30, "MODELREVISION", 60);
            Insert("INSTRUMENTCONFIGURATION", "ID", 80, "HARDWARECONFIGURATION", 70, "FIRMWARECONFIGURATION", 50);
            Insert("ENGINEERINGINSTRUMENT", "ID", 1526, "INSTRUMENTCONFIGURATION", 80, "FIRMWAREBUILDINSTRUMENTGROUP", 3);
            // Build group 3 caps versions at major 6, minor 2, which surfaces as MaxVersion 6.2.
            Insert("FIRMWAREBUILDINSTRUMENTGROUP", "ID", 3, "MAXMAJOR", 6, "MAXMINOR", 2);
        }

        /// <summary>
        /// Every build hangs off firmware revision 30. The flags are stored as text: debug as
        /// "T"/"F" and forcible as "Y"/"N".
        /// </summary>
        private void InsertBuild(int id, int major, int minor, int build, int revision, int group, string debug, string forcible, int breaking, int compatible)
        {
            Insert("FIRMWAREBUILD", "ID", id, "FIRMWAREREVISION", 30, "FIRMWAREBUILDINSTRUMENTGROUP", group, "DESCRIPTION", "build " + id,
                "MAJORVERSION", major, "MINORVERSION", minor, "BUILDVERSION", build, "REVISIONVERSION", revision,
                "BREAKINGVERSION", breaking, "COMPATIBLEVERSION", compatible, "BINAURALCOMPATIBILITYVERSION", 1, "FORCIBLE", forcible, "DEBUG", debug);
        }

        /// <summary>
        /// Hardware configuration 70 leads through item 120 and part package 110 to primary part
        /// 100, whose name gives the shell code.
        /// </summary>
        [Fact]
        public void InstrumentIdentityAndShellCodeAreReadFromTheInstrumentConfiguration()
        {
            var builder = Open<SQLiteEngineeringBuilderData>();
            InsertPlatformAndInstrument();
            // The name is padded and lower-case, yet the lookup still yields ShellCode.RIC.
            Insert("MODELPART", "ID", 100, "MODELPARTTYPE", 4, "NAME", " ric ");
            Insert("MODELPARTPACKAGE", "ID", 110, "PRIMARYMODELPART", 100);
            Insert("HARDWARECONFIGITEM", "ID", 120, "HARDWARECONFIGURATION", 70, "MODELPARTPACKAGE", 110);

            int firmware = 0, firmwareRevision = 0, platform = 0, modelRevision = 0, hardwareConfiguration = 0;
            Assert.True(builder.EngineeringIDToIdentityFields(1526, ref firmware, ref firmwareRevision, ref platform, ref modelRevision, ref hardwareConfiguration));
            // The identity fields come back as versions (firmware 5, revision 3, platform 12).
            // Model revision 60 and hardware configuration 70 come back as row IDs.
            Assert.Equal(new[] { 5, 3, 12, 60, 70 }, new[] { firmware, firmwareRevision, platform, modelRevision, hardwareConfiguration });
            // An unknown instrument returns false rather than throwing.
            Assert.False(builder.EngineeringIDToIdentityFields(7, ref firmware, ref firmwareRevision, ref platform, ref modelRevision, ref hardwareConfiguration));

            Assert.Equal(40, builder.EngineeringInstrumentIDToPlatformFirmwareRevisionID(1526, 2));
            // No platform revision carries version 9, so the pair is not found and -1 is returned
            // instead of an exception.
            Assert.Equal(-1, builder.IdentityFieldsToPlatformFirmwareRevisionID(5, 3, 12, 9));

            Assert.Equal(ShellCode.RIC, builder.LocateShellCode(1526));
            // Hardware configuration 71 has no configuration item, so no shell code can be found
            // and the call throws.
            Assert.Throws<EngineeringException>(() => builder.LocateShellCodeByHardwareConfiguration(71));
        }

        /// <summary>
        /// Package 110 reaches platform revision 10 through item 130, part 100 and map 140. Feature
        /// package 160 is mapped to platform-firmware row 40.
        /// </summary>
        [Fact]
        public void PlatformOfAPartPackageLeadsToAFeaturePackageAskedForWithoutFeatures()
        {
            var builder = Open<SQLiteEngineeringBuilderData>();
            InsertPlatformAndInstrument();
            Insert("MODELPART", "ID", 100, "MODELPARTTYPE", 1);
            Insert("MODELPARTPACKAGEITEM", "ID", 130, "MODELPARTPACKAGE", 110, "PART", 100);
            Insert("MODELPARTPLATFORMREVMAP", "ID", 140, "MODELPART", 100, "PLATFORMREVISION", 10);
            Insert("FIRMWAREFEATUREPACKAGE", "ID", 160);
            Insert("FIRMWAREFEATUREPACKAGEITEM", "ID", 150, "FIRMWAREFEATUREPACKAGE", 160, "FIRMWAREFEATURE", 2);
            Insert("FIRMWAREFEATUREPACKAGEMAP", "ID", 170, "FIRMWAREFEATUREPACKAGE", 160, "PLATFORMFIRMWAREREVISION", 40);

            // The platform comes back as its version, as the other identity lookups take it.
            int platform = 0;
            string platformRevision = null;
            Assert.True(builder.IdentifyFieldsToPlatform(110, 5, "3", ref platform, ref platformRevision));
            Assert.Equal(12, platform);
            Assert.Equal("2", platformRevision);

            // With empty feature arrays the lookup still returns 160, the package mapped to row
            // 40, even though that package holds feature 2.
            Assert.Equal(160, builder.GetNewFirmwareFeaturePackageID(5, 3, platform, 2, new int[0], new int[0]));
        }

        /// <summary>
        /// Builds 200 and 201 differ only in revision (4 and 0). Their breaking/compatible versions
        /// (7/2 and 6/1) show which build was found.
        /// </summary>
        [Fact]
        public void FirmwareDefinitionPlatformAndBootloaderAreFoundForOneBuildOfAGroup()
        {
            var firmwareData = Open<SQLiteEngineeringFirmwareData>();
            InsertPlatformAndInstrument();
            InsertBuild(200, 5, 1, 11, 4, 3, "F", "Y", 7, 2);
            InsertBuild(201, 5, 1, 11, 0, 3, "F", "Y", 6, 1);
            Insert("FIRMWAREIMAGETYPE", "ID", 2);
            Insert("FIRMWAREIMAGE", "ID", 300, "FIRMWAREBUILD", 200, "FIRMWAREIMAGETYPE", 2, "VERSIONMAJOR", 1, "VERSIONMINOR", 2, "VERSIONBUILD", 3);

            var definition = firmwareData.GetFirmwareDefinitionVersion(new FirmwareVersion(new Version(5, 1, 11, 4), 3));
            Assert.Equal(7, definition.BreakingVersion);
            Assert.Equal(2, definition.CompatibleVersion);
            // A three-part version has no revision; it is looked up as revision 0.
            Assert.Equal(6, firmwareData.GetFirmwareDefinitionVersion(new FirmwareVersion(new Version(5, 1, 11), 3)).BreakingVersion);
            // Build group 4 has no builds, so the lookup throws.
            Assert.Throws<EngineeringException>(() => firmwareData.GetFirmwareDefinitionVersion(new FirmwareVersion(new Version(5, 1, 11, 4), 4)));

            var platform = firmwareData.GetPlatformForFirmware(new FirmwareVersion(new Version(5, 1, 11, 4), 3));
            // The results are versions, not row IDs: platform "12", platform revision "2" and
            // firmware "5", rather than 1, 10 and 20.
            Assert.Equal(new[] { 12, 2, 5 }, new[] { platform.PlatformID, platform.PlatformRevisionID, platform.FirmwareVersionID });

            // Image 300 of type 2 on build 200 supplies the 1.2.3. The same build with false, or
            // build 201 (revision 0) which has no image, throws.
            Assert.Equal(new Version(1, 2, 3), firmwareData.FirmwareBootLoaderVersion(new FirmwareVersion(new Version(5, 1, 11, 4), 3), true));
            Assert.Throws<EngineeringException>(() => firmwareData.FirmwareBootLoaderVersion(new FirmwareVersion(new Version(5, 1, 11, 4), 3), false));
            Assert.Throws<EngineeringException>(() => firmwareData.FirmwareBootLoaderVersion(new FirmwareVersion(new Version(5, 1, 11, 0), 3), true));
        }

        /// <summary>
        /// Four builds in group 3: two forcible release builds, one non-forcible build (5.3.0) and
        /// one debug build (6.0.0).
        /// </summary>
        [Fact]
        public void FirmwareVersionsOfAnInstrumentMarkTheHighestForcibleBuildCurrentForProduction()
        {
            var firmwareData = Open<SQLiteEngineeringFirmwareData>();
            InsertPlatformAndInstrument();
            InsertBuild(200, 5, 1, 11, 0, 3, "F", "Y", 7, 2);
            InsertBuild(201, 5, 2, 0, 0, 3, "F", "Y", 7, 2);
            InsertBuild(202, 5, 3, 0, 0, 3, "F", "N", 7, 2);
            InsertBuild(203, 6, 0, 0, 0, 3, "T", "Y", 7, 2);

            var versions = firmwareData.GetFirmwareVersions(1526).ToList();

            // The debug build 6.0.0 is left out, while the non-forcible 5.3.0 is kept. Ordinal
            // string order happens to match version order for these three.
            Assert.Equal(new[] { "5.1.11", "5.2.0", "5.3.0" }, versions.Select(v => v.ToString()).OrderBy(v => v));
            // 5.3.0 is higher but not forcible, so 5.2.0 is the one marked current for production.
            Assert.Equal("5.2.0", versions.Single(v => v.CurrentForProduction).ToString());
            Assert.All(versions, v => Assert.Equal(new Version(6, 2), v.MaxVersion));
            Assert.Equal(3u, firmwareData.GetFirmwareGroup(1526));
        }

        [Fact]
        public void CurrentProductionFirmwareIsTheBuildMarkedCurrentForTheInstrument()
        {
            var firmwareData = Open<SQLiteEngineeringFirmwareData>();
            InsertPlatformAndInstrument();
            InsertBuild(200, 5, 1, 11, 0, 3, "F", "Y", 7, 2);
            InsertBuild(201, 5, 2, 0, 0, 3, "F", "Y", 7, 2);
            Insert("FIRMWAREBUILDINSTRUMENTMAP", "ID", 1, "ENGINEERINGINSTRUMENT", 1526, "FIRMWAREBUILD", 200, "ISCURRENTVERSION", "N");
            Insert("FIRMWAREBUILDINSTRUMENTMAP", "ID", 2, "ENGINEERINGINSTRUMENT", 1526, "FIRMWAREBUILD", 201, "ISCURRENTVERSION", "Y");

            // The result is the build row ID, 201, taken from the mapping flagged "Y".
            Assert.Equal(201, firmwareData.GetCurrentProductionFirmware(1526));
        }

        [Fact]
        public void FirmwareImagesAreReadByColumnPositionAndDecoded()
        {
            var firmwareData = Open<SQLiteEngineeringFirmwareData>();
            InsertPlatformAndInstrument();
            InsertBuild(200, 5, 1, 11, 4, 3, "F", "Y", 7, 2);
            // The image column holds Base64 text of DataEncryptor output, which the read path
            // decodes back to raw bytes.
            string image = Convert.ToBase64String(new DataEncryptor().Encrypt(new byte[] { 1, 2, 3 }, "", EncryptionType.PlainText));
            Insert("FIRMWAREIMAGE", "ID", 300, "FIRMWAREBUILD", 200, "MEMORYTYPE", "EEPROM", "ADDRESS", 0x100, "LENGTH", 3, "WORDLENGTH", 2, "IMAGE", image);
            // This row has image type 4; row 300 has no type.
            Insert("FIRMWAREIMAGE", "ID", 301, "FIRMWAREBUILD", 200, "MEMORYTYPE", "RAM", "ADDRESS", 0x200, "LENGTH", 3, "WORDLENGTH", 2, "IMAGE", image, "FIRMWAREIMAGETYPE", 4);

            // Only image 300 comes back, so the row with type 4 is filtered out for true.
            var block = firmwareData.GetFirmwareImages(new FirmwareVersion(new Version(5, 1, 11, 4), 3), true).Single();

            Assert.Equal(300, block.FirmwareProgramID);
            Assert.Equal("EEPROM", block.MemoryType);
            Assert.Equal(new[] { 0x100, 3, 2 }, new[] { block.address, block.length, block.wordlength });
            Assert.Equal(new byte[] { 1, 2, 3 }, block.data);
            // With false, neither row qualifies.
            Assert.Empty(firmwareData.GetFirmwareImages(new FirmwareVersion(new Version(5, 1, 11, 4), 3), false));
        }

        [Fact]
        public void FirmwareImagesAskedByMajorMinorAndBuildAreThoseOfRevisionZero()
        {
            var firmwareData = Open<SQLiteEngineeringFirmwareData>();
            InsertPlatformAndInstrument();
            InsertBuild(200, 5, 1, 11, 0, 3, "F", "Y", 7, 2);
            Insert("FIRMWAREBUILDINSTRUMENTMAP", "ID", 1, "ENGINEERINGINSTRUMENT", 1526, "FIRMWAREBUILD", 200, "ISCURRENTVERSION", "Y");
            string image = Convert.ToBase64String(new DataEncryptor().Encrypt(new byte[] { 1, 2, 3 }, "", EncryptionType.PlainText));
            Insert("FIRMWAREIMAGE", "ID", 300, "FIRMWAREBUILD", 200, "MEMORYTYPE", "EEPROM", "ADDRESS", 0x100, "LENGTH", 3, "WORDLENGTH", 2, "IMAGE", image);

            // Neither overload takes a revision: the three-part form and the instrument form both
            // reach build 200, which is revision 0.
            Assert.Equal(300, firmwareData.GetFirmwareImages(5, 1, 11, true).Single().FirmwareProgramID);
            Assert.Equal(300, firmwareData.GetFirmwareImages(1526, 5, 1, 11, true).Single().FirmwareProgramID);
        }

        [Fact]
        public void PartsOfAPlatformAreFoundByThePlatformAndItsRevision()
        {
            // No firmware or instrument rows are needed here, only the platform-revision chain.
            var services = Open<SQLiteEngineeringDataServicesData>();
            Insert("PLATFORMREVISION", "ID", 10, "PLATFORM", 1, "VERSION", "2");
            Insert("MODELPART", "ID", 100, "MODELPARTTYPE", 1, "NAME", "receiver");
            Insert("HYBRID", "ID", 180, "PLATFORMREVISION", 10);
            Insert("MODELPARTHYBRIDMAP", "ID", 190, "MODELPART", 100, "HYBRID", 180);

            // The path is platform 1, revision version "2", revision row 10, hybrid 180, map 190
            // and part 100. The reader is disposed by the using block.
            using (var reader = services.GetPartsByPlatform(1, "2"))
            {
                Assert.True(reader.Read());
                Assert.Equal("receiver", reader["NAME"]);
            }
        }

        [Fact]
        public void MeasurementSetsOfTheNewestMappedModelRevisionAndAdrsParametersInKeyOrderAreRead()
        {
            var modelData = Open<SQLiteModelFactoryData>();
            // The catalog maps the demo receiver's two sets to model revision 90001; a newer
            // revision mapped to nothing does not hide them.
            Insert("MODELREVISION", "ID", 90002, "NAME", "newer");
            int sets = 0;
            using (var reader = modelData.GetModelMeasurementSets_AcousticUseCase(0, null, 0, null, 0, new[] { 90001 }))
            {
                while (reader.Read())
                {
                    // Every returned set belongs to 90001, the only ID in the last argument.
                    Assert.Equal(90001, Convert.ToInt32(reader["MODELREVISION"]));
                    sets++;
                }
            }
            Assert.Equal(2, sets);

            // ADRS measurements are keyed by frequency.
            Insert("ACOUSTICPLUMBINGITEM", "ID", 1, "ADRSMODELMEASUREMENTSET", 500);
            Insert("MODELMEASUREMENT", "ID", 1, "MODELMEASUREMENTSET", 500, "KEY", 1000.0, "VALUE", 2.5);
            Insert("MODELMEASUREMENT", "ID", 2, "MODELMEASUREMENTSET", 500, "KEY", 250.0, "VALUE", 1.5);
            // The rows were inserted with keys 1000 then 250, but the values come back in key
            // order, 250 giving 1.5 and 1000 giving 2.5.
            Assert.Equal(new[] { 1.5, 2.5 }, modelData.GetAdrsParameters(1));
        }

        [Fact]
        public void VoiceSetDataBlockPacksPhrasesIntoTheWordSizeOfTheChip()
        {
            var voiceData = Open<SQLiteVoiceData>();
            // Phrase 11 is 4 bytes and phrase 12 is 2 bytes, given as hex text; the set index
            // fixes their order.
            Insert("VOICESET", "ID", 1);
            Insert("VOICEPHRASEMASTER", "ID", 1, "VOICEPHRASETYPE", 1);
            Insert("VOICEPHRASE", "ID", 11, "VOICEPHRASEMASTER", 1, "DATA", "12AB34CD", "DATASIZEINBYTES", 4);
            Insert("VOICEPHRASE", "ID", 12, "VOICEPHRASEMASTER", 1, "DATA", "0102", "DATASIZEINBYTES", 2);
            Insert("VOICESETPHRASEMAP", "ID", 1, "VOICESET", 1, "VOICEPHRASE", 11, "VOICESETINDEX", 0);
            Insert("VOICESETPHRASEMAP", "ID", 2, "VOICESET", 1, "VOICEPHRASE", 12, "VOICESETINDEX", 1);
            Collection<VoiceNotificationDirectoryEntry> directory;
            ushort[] data;

            // 2-byte words.
            voiceData.GetVoiceSetDataBlock(1, 0, 0x400, 100, out directory, out data);
            Assert.Equal(new ushort[] { 0x12AB, 0x34CD, 0x0102 }, data);
            // Phrase 11 fills two 2-byte words, so phrase 12 starts 2 past the base address.
            Assert.Equal(new uint[] { 0x400, 0x402 }, directory.Select(e => e.Address));
            Assert.Equal(new ushort[] { 2, 1 }, directory.Select(e => e.Length));
            Assert.Equal(new ushort[] { 11, 12 }, directory.Select(e => e.PhraseID));

            // 3-byte words: each phrase is padded to whole words, then the bytes are repacked.
            voiceData.GetVoiceSetDataBlock(1, 2, 0x400, 100, out directory, out data);
            Assert.Equal(new ushort[] { 0x12AB, 0x34CD, 0x0000, 0x0102, 0x0000 }, data);
            // With 3-byte words, phrase 11 pads to 6 bytes, so phrase 12 starts 6 past the base.
            // Phrase 12 pads to 3 bytes, and the 9 bytes repack into five ushorts.
            Assert.Equal(new uint[] { 0x400, 0x406 }, directory.Select(e => e.Address));

            // Too large for the space, or a generation without voice data: nothing.
            voiceData.GetVoiceSetDataBlock(1, 2, 0x400, 8, out directory, out data);
            Assert.Null(data);
            voiceData.GetVoiceSetDataBlock(1, 3, 0x400, 100, out directory, out data);
            Assert.Null(directory);
            // A second argument of 4 is rejected with an exception, unlike 3, which quietly yields
            // nothing.
            Assert.ThrowsAny<Exception>(() => voiceData.GetVoiceSetDataBlock(1, 4, 0x400, 100, out directory, out data));
        }
    }
}
