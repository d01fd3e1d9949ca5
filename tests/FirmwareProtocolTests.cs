using System;
using System.IO;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.IO;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Framework.Serialization;
using Xunit;

namespace Tests
{
    // Firmware images move between files and instrument memory blocks through these readers and
    // writers; programming and verify jobs rest on their framing.
    public class FirmwareProtocolTests
    {
        private static string WriteTempFile(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), "fwcomms-" + Guid.NewGuid().ToString("N") + ".obj");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void RCoreObjectFileSplitsRecordsIntoContiguousRangesPerMemorySpace()
        {
            // A new range starts when the memory letter changes or an address is skipped; data is
            // cut to 16 bits; "N" ends the file.
            string path = WriteTempFile("X0000 0001\nP0010 1ABCD\nP0011 1234\nX0005 0002\nX0006 0003\nN\nP0000 FFFF\n");
            try
            {
                var file = new RCoreObjectFile(path);
                Assert.Equal(path, file.FilePath);
                file.Load();

                Assert.Equal(3, file.RangeCollection.Count);
                Assert.Equal(MemoryTypeID.XRAM, file.RangeCollection[0].MemoryTypeID);
                Assert.Equal(MemoryTypeID.PRAM, file.RangeCollection[1].MemoryTypeID);
                Assert.Equal(0x10u, file.RangeCollection[1].StartAddress);
                Assert.Equal(new ushort[] { 0xABCD, 0x1234 }, file.RangeCollection[1].Data);
                Assert.Equal(5u, file.RangeCollection[2].StartAddress);
                Assert.Equal(2u, file.RangeCollection[2].LengthInWords);
                Assert.Equal(0x10u, file.SubProgramEntryPoint);

                MemoryBlockDefinition[] blocks = file.MemoryBlocks;
                Assert.Equal(4u, blocks[1].Length);
                Assert.Equal(MemoryGroupID.PRAM, blocks[1].MemoryGroup);
                Assert.Equal(0x1234ul, blocks[1].Data(1));
                Assert.Equal(MemoryGroupID.XRAM, blocks[2].MemoryGroup);

                // Two loads give the same ranges, not twice as many.
                file.Load();
                Assert.Equal(3, file.RangeCollection.Count);
            }
            finally
            {
                File.Delete(path);
            }

            string bad = WriteTempFile("Q0000 0001\n");
            try
            {
                Assert.Throws<ApplicationException>(() => new RCoreObjectFile(bad).Load());
            }
            finally
            {
                File.Delete(bad);
            }
        }

        [Fact]
        public void EEPROMImageRoundTripsBlockHeaderAndWordsAndRejectsUnknownIds()
        {
            var block = new MemoryBlockDefinition(6, 16, true);
            block.ParentMemoryType = MemoryTypeID.None;
            block.MemoryType = MemoryTypeID.YRAM;
            block.MemoryGroup = MemoryGroupID.YRAM;
            block.BaseInstrumentAddress = 0x1A0;
            block.Data(0, 0x0001);
            block.Data(1, 0xBEEF);
            block.Data(2, 0x0A00);

            var stream = new MemoryStream();
            using (var writer = new EEPROMImageWriter(stream))
            {
                writer.WriteLine("# comment");
                writer.WriteLine("Platform:\t5,2");
                writer.WriteLine("Firmware:\t9,3");
                writer.WriteLine("End of Header.");
                writer.Write(block);
            }
            string text = System.Text.Encoding.ASCII.GetString(stream.ToArray());
            Assert.Contains("Memory Block:\tYRAM\t" + (int)MemoryTypeID.YRAM, text);
            Assert.Contains("Base Address:\t01A0", text);
            Assert.Contains("BEEF", text);

            using (var reader = new EEPROMImageReader(new MemoryStream(stream.ToArray())))
            {
                var config = reader.ReadElectricalHeader();
                Assert.Equal(5, config.PlatformID);
                Assert.Equal(2, config.PlatformVersion);
                Assert.Equal(9, config.FirmwareID);
                Assert.Equal(3, config.FittingBreakingVersion);

                var target = new MemoryBlockDefinition(6, 16, true);
                target.ParentMemoryType = MemoryTypeID.None;
                target.MemoryType = MemoryTypeID.YRAM;
                target.MemoryGroup = MemoryGroupID.YRAM;
                reader.Read(target);
                Assert.Equal(0xBEEFul, target.Data(1));
                Assert.Equal(0x0A00ul, target.Data(2));
            }

            // A block written for another memory type leaves the target untouched.
            stream = new MemoryStream();
            using (var writer = new EEPROMImageWriter(stream))
            {
                writer.Write(block);
            }
            using (var reader = new EEPROMImageReader(new MemoryStream(stream.ToArray())))
            {
                var other = new MemoryBlockDefinition(6, 16, true);
                other.ParentMemoryType = MemoryTypeID.None;
                other.MemoryType = MemoryTypeID.XRAM;
                other.MemoryGroup = MemoryGroupID.YRAM;
                reader.Read(other);
                Assert.Equal(0ul, other.Data(1));
            }

            using (var reader = new EEPROMImageReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("Memory Block:\tX\t99999\n"))))
            {
                Assert.Throws<ApplicationException>(() => reader.ReadBlockInfo());
            }
        }

        [Fact]
        public void ProgrammerHandleRoundTripsThroughGpbAndItsStringIsParsedIntoHandleInfo()
        {
            var handle = new ProgrammerHandle(ProgrammerType.BLEProgrammer);
            handle.Properties.Add("Name", "Noahlink Wireless 2");
            handle.Properties.Add("SerialNumber", "A1B2");

            // Each property is a tagged key followed by its untagged value; the type survives too.
            var copy = GpbSerializer.Deserialize(GpbSerializer.Serialize(handle), new ProgrammerHandle(ProgrammerType.HIPRO));
            Assert.True(copy == handle);
            Assert.Equal(ProgrammerType.BLEProgrammer, copy.ProgrammerType);

            var info = ProgrammerHandleParser.ParseHandle(handle);
            Assert.Equal(ProgrammerType.BLEProgrammer, info.ProgrammerType);
            Assert.Equal("Noahlink Wireless", info.InvariantName);
            Assert.Equal("A1B2", info.SerialNumber);
            Assert.True(info.IsWireless);
            Assert.False(info.IsRemote);

            // A remote handle reports the host's programmer type and custom name.
            var remote = ProgrammerHandleParser.ParseHandle("Type=RemoteProgrammer,HostProgrammerType=HIPRO,CustomName=Bench,status=Busy");
            Assert.True(remote.IsRemote);
            Assert.True(remote.IsHiPro);
            Assert.Equal("Bench", remote.CustomName);
            Assert.Equal("HiPro", remote.InvariantName);

            // Only version 1 of the stored handle is read.
            var buffer = new byte[CodedOutputStream.ComputeInt32Size(1, 2)];
            new CodedOutputStream(buffer).WriteInt32(1, 2);
            Assert.Throws<System.Data.VersionNotFoundException>(() => GpbSerializer.Deserialize(buffer, new ProgrammerHandle(ProgrammerType.HIPRO)));
        }
    }
}
