using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using evlaLio.Bluetooth;
using evlaLio.Bluetooth.Android;
using evlaLio.Common;
using evlaLio.Data;
using Xunit;

namespace Tests
{
    // The app's own libraries: the user's memories kept in the table database and moved into the
    // document database on the first start, and the aids' Bluetooth values. The stores are
    // process-wide, so these run one after another.
    [Collection("App data folder")]
    public class AppCommonTests
    {
        const string Footprint =
            "<Footprint><Memory Type=\"EEPROM_Memory3\">" +
            "<Parameter ID=\"SpeechCompressionRatio\" Channel=\"0\" Value=\"1.5\" />" +
            "<Parameter ID=\"GainAtCompThreshold\" Channel=\"15\" Value=\"-4\" />" +
            "<Parameter ID=\"Volume\" Channel=\"1\" Value=\"9\" />" +
            "</Memory></Footprint>";

        // The app opens its memory database once per process, so the tests share one data folder.
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void MemoriesAreKeptPerAidInTheTableStoreAndMovedToTheDocumentStoreOnFirstStart()
        {
            Android.StandIn.Device.Configure(null, null, DataFolder, null);
            PersistentApplicationDefaults.SetBoolForKey(false, Constants.UseCouchbaseOptions);

            var store = new GeoMemoryStore("SN-LEFT");
            Assert.Equal(5, store.MaxSortOrder);
            GeoMemoryUtilities.CreateProfessionalMemory(store, new Memory { Name = "Quiet", MemoryIndex = 1 });
            var cafe = (GeoMemory)store.AddMemory(new GeoMemory
            {
                Name = "Cafe", MemoryIndex = 17, IsUserCreated = true, SortOrder = store.MaxSortOrder + 1,
                Footprint = Footprint, ParentFootprint = Footprint
            });
            cafe.Location = new GeoMemoryLocation { Latitude = 47.5, Longitude = 8.25, Radius = 150 };
            AutostreamMemoryAccess.AddAutostreamMemory(new AutostreamMemory
            {
                MemoryIndex = 17, MemoryName = "Cafe", StreamingMemoryType = AutomaticMemoryType.Phone
            });

            // A memory index is unique per aid; another aid keeps its own memories.
            Assert.Throws<Exception>(() => store.AddMemory(new GeoMemory { Name = "Again", MemoryIndex = 17, IsUserCreated = true }));
            Assert.Empty(new GeoMemoryStore("SN-RIGHT").GetUserMemories());
            Assert.Equal(2, store.MaxSortOrder);
            Assert.Equal("Quiet", store.GetProfessionalMemories().Single().Name);
            var stored = store.GetUserMemories().Single();
            Assert.Equal(("Cafe", 47.5, 150), (stored.Name, stored.Location.Latitude, stored.Location.Radius));
            Assert.Equal(new[] { "SN-LEFT" }, GeoMemoryUtilities.GetAllDistinctHearingAidIDsWithUserMemoryChanges());

            // First start with the document store: the table rows are copied over, XML footprints
            // become JSON, the parent index is read from the XML, and the table file goes.
            CouchbaseDatabase.Init();
            CouchbaseMigrationUtil.CheckAndMigrateSQLDatabase();
            Assert.True(PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions));
            Assert.False(File.Exists(MemoryDatabaseUtils.DatabaseFile));

            var moved = store.GetUserMemories().Single();
            Assert.Equal(("Cafe", 17, 2, 2, ""), (moved.Name, moved.MemoryIndex, moved.SortOrder, moved.ParentIndex, moved.ParentFootprint));
            var parameters = JsonUtils.Deserialize(moved.Footprint);
            Assert.Equal(new[] { "SpeechCompressionRatio", "GainAtExpansionThreshold", "GainAtCompThreshold" }, parameters.Keys);
            Assert.Equal(("1.5", "-4", null), (parameters["SpeechCompressionRatio"][0], parameters["GainAtCompThreshold"][15], parameters["GainAtCompThreshold"][1]));
            Assert.Equal(-1, moved.TinnitusSpeed);
            Assert.Equal((47.5, 8.25, 150), (moved.Location.Latitude, moved.Location.Longitude, moved.Location.Radius));
            Assert.Equal("Quiet", store.GetProfessionalMemories().Single().Name);
            Assert.Equal(17, AutostreamMemoryAccess.GetAutostreamMemory(AutomaticMemoryType.Phone).MemoryIndex);

            // Saving again updates the memory in place; renaming a user memory renames the
            // automatic memory that streams to it.
            store.MemoryEdited += (s, e) => { };
            moved.Name = "Corner cafe";
            store.SaveMemory(moved);
            Assert.Equal("Corner cafe", store.GetUserMemories().Single().Name);
            Assert.Equal("Corner cafe", AutostreamMemoryAccess.GetAutostreamMemory(AutomaticMemoryType.Phone).MemoryName);

            // The car memory is one per aid, and deleting removes the memory by index.
            store.SetCarMemory(moved);
            Assert.Equal(17, GeoMemoryUtilities.GetFirstCarMemory().MemoryIndex);
            store.DeleteMemory(moved);
            Assert.Empty(store.GetUserMemories());
            Assert.False(GeoMemoryUtilities.IsCarMemoryInDatabase());
        }

        [Fact]
        public void FootprintElementsWithoutAnIdAreSkipped()
        {
            string json = JsonUtils.ConvertXMLMemoryFootprintToJSON(Footprint.Replace("<Parameter ID=\"Volume\"", "<Parameter"));
            Assert.Equal("1.5", JsonUtils.Deserialize(json)["SpeechCompressionRatio"][0]);
        }

        [Fact]
        public void AidCharacteristicsAreDecodedAndEncoded()
        {
            // Available memories: one bit per memory, least significant bit first, 8 per byte.
            Assert.Equal(new[] { 0, 2, 8, 15 }, new byte[] { 0x05, 0x81 }.GetMemoryIndicesFromNSData());
            // Tinnitus is enabled per memory by the bit mask at its index in the HA configuration.
            Assert.Equal(new[] { 1, 7 }, new byte[] { 40, 3, 0x82 }.GetTinnitusEnabledIndicesFromNSData(Constants.IndexTinnitusEnableBitMask));
            Assert.Equal(-1, new byte[0].GetIntValueFromByteArray());
            Assert.Equal("Home", new byte[] { (byte)'H', (byte)'o', (byte)'m', (byte)'e', 0, 0 }.GetStringValueFromByteArray());

            // Audio configuration: mute, volume and, on aids that send three bytes, noise control.
            var audio = new AudioConfigInfo();
            audio.SetStateFromByteData(new byte[] { 1, 120, 1 });
            Assert.True(AudioConfigInfo.SupportsNoiseControl);
            Assert.Equal((1, 120, true), (audio.MuteState, audio.Volume, audio.NoiseControl));
            audio.MuteState = 0;
            audio.NoiseControl = false;
            Assert.Equal(new byte[] { 0, 120, 0 }, audio.GetBytesToWrite);
            audio.SetStateFromByteData(new byte[] { 0, 200 });
            Assert.False(AudioConfigInfo.SupportsNoiseControl);
            Assert.Equal(new byte[] { 0, 200 }, audio.GetBytesToWrite);

            var tinnitus = new TinnitusConfigInfo();
            tinnitus.SetStateFromByteData(new byte[] { 1, 0 });
            tinnitus.StimulusLevel = 33;
            Assert.Equal(new byte[] { 1, 33 }, tinnitus.GetBytesToWrite);

            // Two aids are a pair when each names the other; unread ids do not fail the check.
            var ids = new HearingAidIdResolver();
            ids.SetHearingAidId(FittingSide.Left, "A");
            ids.SetHearingAidId(FittingSide.Right, "B");
            ids.SetOtherHearingAidId(FittingSide.Left, "B");
            Assert.True(ids.IsAPair());
            ids.SetOtherHearingAidId(FittingSide.Right, "C");
            Assert.False(ids.IsAPair());
            ids.SetOtherHearingAidId(FittingSide.Right, "A");
            Assert.True(ids.IsAPair());
        }
    }
}
