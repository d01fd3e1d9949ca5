/*
 * Checks how firmware parameters become bit fields in memory blocks, how window blocks share the
 * words of a parent block, and how blocks track what differs from the instrument's copy. The
 * constructor writes the XML definition and loads a FirmwareSpecification from it, and Dispose
 * removes the folder again. Every parameter test goes through that specification. FirmwareData
 * needs its ParameterValues and MemoryBlockCollection attached before use, which NewFirmwareData
 * does. Block sizes here count bytes, as the assertions bear out: a 16-bit block of Length 20
 * holds words 0 to 9.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Serialization;

namespace Tests
{
    // Firmware parameters live as bit fields in memory blocks; windows map blocks onto the words of
    // a parent block, and both sides are kept against the instrument's copy of the memory.
    public class FirmwareMemoryTests : IDisposable
    {
        /// <summary>
        /// Sizes count bytes, so RAM_Memory1 holds eight 16-bit words and TestOutput at address 7
        /// sits in the last one. TestGain lists TestGainCopy as a dependent, so setting it also
        /// writes the copy's field. Memory1 is a two-word window into RAM_Shared starting at parent
        /// word 4. RAM_Memory1 names EEPROM_Memory1 as its EEPROM copy.
        /// </summary>
        private const string Definition =
            "<FirmwareDefinition>" +
            "<MemoryBlock Name='RAM_Memory1' Length='16' BitsPerWord='16' BigEndian='true' Eeprom='EEPROM_Memory1' />" +
            "<MemoryBlock Name='EEPROM_Memory1' Length='16' BitsPerWord='16' BigEndian='true' />" +
            "<MemoryBlock Name='RAM_Shared' Length='16' BitsPerWord='16' BigEndian='true' />" +
            "<MemoryBlock Name='Memory1' Parent='RAM_Shared' BaseAddress='4' Length='4' BitsPerWord='16' BigEndian='true' />" +
            "<Parameter Name='TestGain' Memory='RAM_Memory1' Address='1' BitOffset='4' Bits='6' Signed='true' Step='0.5' Min='-10' Max='10' Default='1.2' Dependents='TestGainCopy' />" +
            "<Parameter Name='TestGainCopy' Memory='RAM_Memory1' Address='3' Bits='8' Signed='true' Step='0.5' Min='-10' Max='10' />" +
            "<Parameter Name='TestWide' Memory='RAM_Memory1' Address='4' BitOffset='8' Bits='16' Min='0' Max='65535' />" +
            "<Parameter Name='TestOutput' Memory='RAM_Memory1' Address='7' Bits='16' Min='0' Max='100' ReadOnly='true' />" +
            "<Parameter Name='TestLevel' Memory='Memory1' Address='1' Bits='16' Offset='-50' Min='-50' Max='50' />" +
            "</FirmwareDefinition>";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fwmemory-" + Guid.NewGuid().ToString("N"));
        private readonly FirmwareSpecification _specification;

        public FirmwareMemoryTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "TestDefinition.xml"), Definition);
            // The definition file is named relative to the folder passed as the second argument.
            _specification = new FirmwareSpecification(new FirmwareConfigFileEntry { ParameterDefinitionFile = "TestDefinition.xml", PlatformID = 99 }, _folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Turns a block name from the definition into the id that the memory API takes.
        /// </summary>
        private static MemoryTypeID Mem(string name)
        {
            return (MemoryTypeID)MemoryBlockDefinition.GetIdOfMemoryString(name);
        }

        /// <summary>
        /// Does the same for parameter names.
        /// </summary>
        private static ParamIdentifier Param(string name)
        {
            return (ParamIdentifier)ParamDefinition.GetParameterIdForName(name);
        }

        /// <summary>
        /// ParameterValues and the block collection each take the FirmwareData they belong to, so
        /// they can only be made once it exists.
        /// </summary>
        private FirmwareData NewFirmwareData()
        {
            var data = new FirmwareData(_specification) { FirmwareConfig = _specification.FirmwareConfigFileEntry };
            data.ParameterValues = new ParameterValues(data);
            data.MemoryBlockCollection = new MemoryBlockDataCollection(data);
            return data;
        }

        [Fact]
        public void ChildBlocksMapTheirWordsOntoParentWords()
        {
            // A root block: with ParentMemoryType None it holds its own words, and the children
            // below are mapped onto it.
            var parent = new MemoryBlockDefinition(16, 16, true) { ParentMemoryType = MemoryTypeID.None };

            // 24-bit words over a 16-bit parent: three child words take four and a half parent
            // words, and writing one keeps the neighbouring child word intact.
            var wide = new MemoryBlockDefinition { Length = 6, BitsPerWord = 24, IsBigEndian = true };
            wide.AssignBlock(parent);
            // Child word 3 starts at bit 3*24 = 72, inside parent word 72/16 = 4. Word 0 spans
            // bits 0-23 (parent words 0-1) and word 1 bits 24-47 (words 1-2). Three words span
            // bits 0-71, which is words 0-4, five in all.
            Assert.Equal(4u, wide.CalcParentAddress(3));
            Assert.Equal(2u, wide.CalcParentRangeLength(0, 1));
            Assert.Equal(2u, wide.CalcParentRangeLength(1, 1));
            Assert.Equal(5u, wide.CalcParentRangeLength(0, 3));
            // Words 0 and 1 share parent word 1, so rewriting word 0 after word 1 checks that only
            // word 0's bits change.
            wide.Data(0, 0x123456);
            wide.Data(1, 0xABCDEF);
            wide.Data(0, 0x654321);
            Assert.Equal(0x654321ul, wide.Data(0));
            Assert.Equal(0xABCDEFul, wide.Data(1));

            // An 8-bit child at base 4 reads byte 4*16/8 + 3 = 11 of the parent, in parent byte order.
            var narrow = new MemoryBlockDefinition { Length = 4, BitsPerWord = 8, IsBigEndian = true, BaseInstrumentAddress = 4 };
            narrow.AssignBlock(parent);
            parent.Data(5, 0xA1B2);
            Assert.Equal(0xB2ul, narrow.Data(3));
            narrow.Data(2, 0x7F);
            // Child byte 2 is parent byte 10, the high byte of word 5 in big-endian order, so the
            // low byte 0xB2 stays.
            Assert.Equal(0x7FB2ul, parent.Data(5));

            // Byte order of an allocated block's words, per word width.
            var block = (IByteBuffer)MemoryBlockBase.CreateTemporaryBlock(new MemoryBlockSpecification { Length = 9, BitsPerWord = 24, IsBigEndian = true }, null);
            ((IMemoryBlockData)block).Data(1, 0x123456);
            // Word 1 of 24-bit words starts at byte 3, and big-endian order puts the most
            // significant byte first.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, block.Read(3, 3));
            var little = (IMemoryBlockData)MemoryBlockBase.CreateTemporaryBlock(new MemoryBlockSpecification { Length = 4, BitsPerWord = 16, IsBigEndian = false }, null);
            little.Data(1, 0x1234);
            Assert.Equal(new byte[] { 0x34, 0x12 }, little.Read(2, 2));
            // Length 4 at 16 bits is two words, so index 2 is past the end.
            Assert.Throws<IndexOutOfRangeException>(() => little.Data(2));
            Assert.Equal(0x78563412ul, UintBE32.SwapBytes(0x12345678));
        }

        [Fact]
        public void BlocksTrackWhatDiffersFromTheInstrumentCopy()
        {
            var block = new MemoryBlockDefinition(20, 16, true) { ParentMemoryType = MemoryTypeID.None };
            // Before any instrument data is known, no location counts as dirty.
            Assert.False(block.IsLocationDirty(2));

            // The final true argument makes these zeros the instrument's copy, as the assertions
            // below show: later writes then count as modified against them.
            block.SetDataRange(0, new byte[20], 0, 20, true);
            block.Data(2, 1);
            block.Data(3, 1);
            block.Data(6, 1);
            var ranges = block.FindModifiedRanges();
            // The adjacent modified words 2 and 3 merge into one range, and word 6 stands apart.
            Assert.Equal(new[] { (2u, 2u), (6u, 1u) }, ranges.Select(r => (r.StartAddress, r.Length)));
            var smallest = block.FindSmallestModifiedRange();
            // The smallest single range covering every change runs from word 2 through word 6.
            // That is five words, including the unmodified 4 and 5.
            Assert.Equal((2u, 5u), (smallest.StartAddress, smallest.Length));

            // Marking that range as held by the instrument clears every modified range.
            block.UpdateInstrumentState(smallest, false);
            Assert.Empty(block.FindModifiedRanges());
            Assert.True(block.IsBlockStateKnown());
        }

        [Fact]
        public void WordsThatFillTheBlockToItsEndAreAllCopied()
        {
            var block = new MemoryBlockDefinition(20, 16, true) { ParentMemoryType = MemoryTypeID.None };
            block.CopyFrom(new ushort[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 2);
            // Eight words copied from word 2 fill words 2 to 9, the last of the ten, so the last
            // value lands in word 9.
            Assert.Equal(8ul, block.Data(9));
        }

        [Fact]
        public void ARangeReadBackKeepsTheNameOfItsMemoryType()
        {
            var range = new MemoryRange { MemoryTypeID = MemoryTypeID.EEPROM_Memory1, Length = 1 };
            var back = GpbSerializer.Deserialize(GpbSerializer.Serialize(range), new MemoryRange());
            Assert.Equal(range.MemoryTypeName, back.MemoryTypeName);
        }

        [Fact]
        public void ParametersAreEncodedIntoAndDecodedFromTheirBits()
        {
            var data = NewFirmwareData();
            var ram = Mem("RAM_Memory1");
            var block = data.MemoryBlockCollection.CreateOrFind(ram);

            // Unset parameters read as their quantized default; set values snap to the step grid.
            Assert.Equal(1.0, data.GetParamValue(ram, Param("TestGain"), 0));
            // -3.6 / 0.5 = -7.2 steps, which gives -7 steps and returns -3.5. The default 1.2
            // above is 2.4 steps and reads as 2 steps, 1.0.
            Assert.Equal(-3.5, data.SetParamValue(ram, Param("TestGain"), 0, -3.6));
            // -3.5 is -7 steps: six bits 0x39 at bit 4; the dependent takes the value in its own field.
            Assert.Equal(0x0390ul, block.Data(1));
            // In the eight-bit copy, -7 is 0xF9 in two's complement.
            Assert.Equal(0xF9ul, block.Data(3));
            Assert.Equal(-3.5, data.GetParamValue(ram, Param("TestGainCopy"), 0));

            // A field that runs over a word boundary continues in the next word.
            data.SetParamValue(ram, Param("TestWide"), 0, 0xABCD);
            Assert.Equal(0xABul, block.Data(4));
            // With BitOffset 8, the high byte 0xAB fills the low byte of word 4 and 0xCD fills the
            // high byte of word 5.
            Assert.Equal(0xCD00ul, block.Data(5));

            // Memory written directly is decoded back; bits beyond the limits read as the limit.
            block.Data(3, 0x12);
            // 0x12 is 18 steps of 0.5, which is 9.
            Assert.Equal(9.0, data.GetParamValue(ram, Param("TestGainCopy"), 0));
            block.Data(1, 0x1F0);
            // 0x1F0 shifted down by 4 gives the six-bit field 0x1F. That is 31 steps or 15.5,
            // above Max 10, so 10 is read.
            Assert.Equal(10.0, data.GetParamValue(ram, Param("TestGain"), 0));

            // Setting a value out of range throws instead, and the exception carries the nearest
            // allowed value; the clipping setter below stores that value.
            var ex = Assert.Throws<OutOfBoundsException>(() => data.SetParamValue(ram, Param("TestGain"), 0, 12));
            Assert.Equal(10.0, ex.ClosestValidValue);
            Assert.Equal(-10.0, data.ParameterValues.SetParamValueClipIfOutOfBounds(ram, Param("TestGain"), 0, -11));
            // Read-only fields refuse the normal setter, while the override setter writes them.
            Assert.Throws<WriteToReadOnlyException>(() => data.SetParamValue(ram, Param("TestOutput"), 0, 5));
            Assert.Equal(5.0, data.ParameterValues.SetParamValueOverrideReadOnly(ram, Param("TestOutput"), 0, 5));
            // Index 1 of TestGain does not exist, and that is reported as a missing definition.
            Assert.Throws<ParamDefNotFoundException>(() => data.SetParamValue(ram, Param("TestGain"), 1, 0));

            // A window's parameter lands in the parent at the window base: word 4 + 1.
            var shared = data.MemoryBlockCollection.CreateOrFind(Mem("RAM_Shared"));
            data.SetParamValue(Mem("Memory1"), Param("TestLevel"), 0, -20);
            // Offset -50 stores the value minus the offset: -20 - (-50) = 30. Reading adds the
            // offset back: 75 - 50 = 25.
            Assert.Equal(30ul, shared.Data(5));
            shared.Data(5, 75);
            Assert.Equal(25.0, data.GetParamValue(Mem("Memory1"), Param("TestLevel"), 0));
        }

        [Fact]
        public void StandardDefinitionKeepsParametersAndBlocksInStep()
        {
            var definition = new FirmwareDefinition(_specification);
            var ram = Mem("RAM_Memory1");
            var eeprom = Mem("EEPROM_Memory1");
            var block = definition.MemoryBlocks.Find(ram);

            definition.SetParamValue(ram, Param("TestGain"), 0, 2);
            // A value of 2 is 4 steps, and 4 << 4 = 0x0040 in word 1.
            Assert.Equal(0x0040ul, block.Data(1));

            // A read transaction brings instrument data in: values follow it, and the EEPROM copy
            // takes the RAM block when asked to.
            var read = definition.CreateReadTransaction(new[] { ram }, true);
            var readBlock = read.MemoryBlocks.Find(ram);
            // Data set with the final true argument counts as what the instrument holds. Word 3
            // then gets 0x08, which is 8 steps of 0.5, or 4.0.
            readBlock.SetDataRange(0, Enumerable.Repeat((byte)0, 16).ToArray(), 0, 16, true);
            readBlock.Data(3, 0x08);
            definition.ApplyReadTransaction(read);
            Assert.Equal(4.0, definition.GetParamValue(ram, Param("TestGainCopy"), 0));
            // RAM_Memory1 names EEPROM_Memory1 as its EEPROM in the definition, and that is where
            // the copy goes.
            Assert.Equal(0x08ul, definition.MemoryBlocks.Find(eeprom).Data(3));
            // Applying the read leaves the working block equal to the instrument's copy.
            Assert.True(block.IsBlockStateKnown());
            Assert.Empty(block.FindModifiedRanges());

            // A write transaction holds the state before the write; a failed write is undone.
            definition.SetParamValue(ram, Param("TestGainCopy"), 0, -1);
            // -1 is -2 steps in word 3, the only word that differs from the read data.
            Assert.Equal(3u, block.FindModifiedRanges().Single().StartAddress);
            // Capturing moves the pending changes into the transaction: the transaction holds them
            // while the block shows none.
            var write = definition.CaptureWriteTransaction(new[] { ram }, WriteTransactionTarget.Volatile, false);
            Assert.Equal(new[] { "RAM_Memory1" }, write.BlocksToWrite);
            Assert.Single(write.MemoryBlocks.Find(ram).FindModifiedRanges());
            Assert.Empty(block.FindModifiedRanges());
            // Restoring after a failed write brings the modified range back, so the block again
            // differs from the instrument's copy.
            definition.RestoreInstrumentStateGivenFailedTransaction(write);
            Assert.Single(block.FindModifiedRanges());

            // Saved and read back: values, data and what the instrument holds come back.
            definition.SetParamValue(ram, Param("TestWide"), 0, 0x1234);
            // The copy is deserialized into a fresh definition of the same specification.
            var copy = GpbSerializer.Deserialize(GpbSerializer.Serialize(definition), new FirmwareDefinition(_specification));
            var copyBlock = copy.MemoryBlocks.Find(ram);
            Assert.Equal(0x1234, copy.GetParamValue(ram, Param("TestWide"), 0));
            Assert.Equal(-1.0, copy.GetParamValue(ram, Param("TestGainCopy"), 0));
            Assert.Equal(0x12ul, copyBlock.Data(4));
            // TestWide changed words 4 and 5, next to word 3, so they join the restored change in
            // one range starting at 3.
            Assert.Equal(new[] { 3u }, copyBlock.FindModifiedRanges().Select(r => r.StartAddress));
        }

        [Fact]
        public void SerializationUsesProtocolBufferWireFormat()
        {
            var range = new MemoryRange { MemoryTypeID = MemoryTypeID.EEPROM, StartAddress = 300, Length = 2 };
            // The expected bytes fix the exact wire encoding of MemoryRange, so changing its
            // fields or their order fails here.
            Assert.Equal(new byte[] { 0x08, 0x01, 0x10, 0x01, 0x18, 0xAC, 0x02, 0x20, 0x02 }, GpbSerializer.Serialize(range));
            var back = GpbSerializer.Deserialize(GpbSerializer.Serialize(range), new MemoryRange());
            Assert.Equal((300u, 2u, "EEPROM"), (back.StartAddress, back.Length, back.MemoryTypeName));
            // This two-byte input is refused with VersionNotFoundException from System.Data, which
            // is why that namespace is imported.
            Assert.Throws<VersionNotFoundException>(() => GpbSerializer.Deserialize(new byte[] { 0x08, 0x02 }, new MemoryRange()));

            var data = NewFirmwareData();
            var ram = Mem("RAM_Memory1");
            data.SetParamValue(ram, Param("TestGain"), 0, 4.5);
            data.MemoryBlockCollection.CreateOrFind(ram).Data(6, 0xBEEF);

            var copy = NewFirmwareData();
            // Deserialize takes the target object as its second argument, so a ParameterValues
            // bound to copy is made for it and then attached.
            var values = GpbSerializer.Deserialize(GpbSerializer.Serialize((IGpbSerializable)data.ParameterValues), new ParameterValues(copy));
            copy.ParameterValues = values;
            Assert.Equal(4.5, copy.GetParamValue(ram, Param("TestGain"), 0));
            var blocks = GpbSerializer.Deserialize(GpbSerializer.Serialize((IGpbSerializable)data.MemoryBlockCollection), new MemoryBlockDataCollection(copy));
            // Equals holds between these two separate collections, so it compares their content.
            Assert.True(blocks.Equals(data.MemoryBlockCollection));
            // Word 6 is used by no parameter in the definition, and it is read back exactly as
            // stored.
            Assert.Equal(0xBEEFul, ((ISetTranslatedData)blocks.CreateOrFind(ram)).GetDataWithoutParameterUpdate(6));
        }
    }
}
