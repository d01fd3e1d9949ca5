/*
 * Round-trips saved instrument data through protocol buffers, MDA bit fields through an in-memory
 * byte buffer, and data through encryption and gzip compression. The protocol buffer test checks
 * exact wire bytes and reading back, including an unknown field and a truncated input. The bit
 * field tests write several fields into one shared buffer and check that neighbouring bits
 * survive. The encryption test checks that the detected type matches the one used to encrypt.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Framework;
using Zenrovio.Framework.Encryption;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Serialization;

namespace Tests
{
    // Saved instruments and memory buffers are stored as protocol buffers,
    // MDA records are read as bit fields, and stored data files are compressed and encrypted.
    public class FrameworkTests
    {
        [Fact]
        public void InstrumentContainerIsWrittenInProtocolBufferWireFormatAndReadBack()
        {
            var state = new DataLogState();
            // The second argument is what DecreaseHasBeenApplied reports and the third what
            // IncreaseHasBeenApplied reports, as the assertions below show.
            state.Add(5, true, false);
            state.Add(2, false, true);
            var container = new SerializedInstrumentContainer { ProductFamilyId = 300, InstrumentData = GpbSerializer.Serialize(state) };

            byte[] data = GpbSerializer.Serialize(container);

            // field 1 varint 300 = AC 02; field 2 length-delimited; the state starts with its
            // tagged count (5 memories) followed by untagged index and flag values.
            Assert.Equal(new byte[] { 0x08, 0xAC, 0x02, 0x12, (byte)container.InstrumentData.Length }, data.Take(5).ToArray());
            Assert.Equal(new byte[] { 0x08, 0x05, 0x00, 0x00, 0x00 }, container.InstrumentData.Take(5).ToArray());

            // A field the reader does not know is skipped whole.
            byte[] withUnknownField = data.Concat(new byte[] { 0x7A, 0x02, 0x08, 0x01 }).ToArray();
            // 0x7A is field 15 with wire type 2, so its length byte 2 covers the two bytes 08 01
            // that follow.
            var read = GpbSerializer.Deserialize(withUnknownField, new SerializedInstrumentContainer());
            var readState = GpbSerializer.Deserialize(read.InstrumentData, new DataLogState());

            Assert.Equal(300, read.ProductFamilyId);
            Assert.True(readState.DecreaseHasBeenApplied(5));
            Assert.False(readState.IncreaseHasBeenApplied(5));
            Assert.True(readState.IncreaseHasBeenApplied(2));
            Assert.False(readState.DecreaseHasBeenApplied(0));
            // Dropping the last byte cuts a length-delimited field short, and the reader throws
            // instead of returning partial data.
            Assert.Throws<InvalidDataException>(() => GpbSerializer.Deserialize(data.Take(data.Length - 1).ToArray(), new SerializedInstrumentContainer()));
        }

        [Fact]
        public void MdaBitFieldsReadAndWriteTheirBitsInPlace()
        {
            // All four fields share this one 20-byte buffer, so each write must leave the other
            // fields' bits alone.
            var buffer = new ArrayByteBuffer(new byte[20]);
            var release = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.ReleaseVersion, buffer);
            var development = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.DevelopmentVersion, buffer);
            var branded = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.IsBrandedBySuite, buffer);
            var serial = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.SerialNumber, buffer);

            release.ValueAsUInt = 2;
            development.ValueAsUInt = 5;
            branded.ValueAsBool = true;
            serial.ValueAsUInt64 = 0x123456789AUL;

            // byte 0 bits 7-2 hold 2, byte 0 bits 1-0 and byte 1 bits 7-4 hold 5.
            Assert.Equal(0x08, buffer.Data[0]);
            Assert.Equal(0x50, buffer.Data[1]);
            // The branded flag is the top bit of byte 10.
            Assert.Equal(0x80, buffer.Data[10]);
            Assert.Equal(0x123456789AUL, serial.ValueAsUInt64);
            Assert.Equal(2u, release.ValueAsUInt);
            Assert.Equal(5u, development.ValueAsUInt);
            Assert.True(branded.ValueAsBool);

            // The same place given as start byte and bit offset from the top bit, read only.
            var readOnly = new BitMaskField("DevelopmentVersion", 0, 6, 6, false, buffer);
            Assert.Equal(5u, readOnly.ValueAsUInt);
            Assert.Throws<InvalidOperationException>(() => readOnly.ValueAsUInt = 1);
            // The release field is 6 bits wide (bits 7-2 of byte 0), so 64, which needs 7 bits,
            // overflows.
            Assert.Throws<OverflowException>(() => release.ValueAsUInt = 64);

            // The field starts at bit 4 of byte 2 and is 32 bits wide. Writing two bytes zero-pads
            // the rest, hence "AB\0\0".
            var name = new BitMaskField("CustomerName", 2, 4, 32, true, buffer);
            name.ValueAsByteArray = Encoding.ASCII.GetBytes("AB");
            Assert.Equal("AB\0\0", Encoding.ASCII.GetString(name.ValueAsByteArray));
            // This value sits in bytes 0-1, so the write starting in byte 2 must not disturb it.
            Assert.Equal(5u, development.ValueAsUInt);
        }

        [Fact]
        public void BitFieldEndingInsideAByteKeepsTheBitsAfterIt()
        {
            // Ten bits from bit 4 of byte 0; the last two bits of byte 1 belong to the next field.
            var buffer = new ArrayByteBuffer(new byte[] { 0x00, 0x03 });
            var field = new BitMaskField("Gain", 0, 4, 10, true, buffer);

            // The ten bits are given left-aligned: 0xFF then the top two bits of 0xC0.
            field.ValueAsByteArray = new byte[] { 0xFF, 0xC0 };

            // Byte 0 takes 1111 in its low nibble (0x0F). Byte 1 takes six 1-bits followed by its
            // original low bits 11 from 0x03, giving 0xFF.
            Assert.Equal(new byte[] { 0x0F, 0xFF }, buffer.Data);
            Assert.Equal(new byte[] { 0xFF, 0xC0 }, field.ValueAsByteArray);
        }

        [Fact]
        public void ATranslationManagerWithNoResourcesLoadedFindsNoObject()
        {
            Assert.Null(new Zenrovio.Translation.TranslationManager().GetObject("AnyKey"));
        }

        [Fact]
        public void StoredDataIsCompressedAndEncryptedWithItsTypeInTheHeader()
        {
            // 40 repeats of a 20-character phrase give 800 highly repetitive bytes, which compress
            // well.
            byte[] plain = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("memory 1 volume 12; ", 40)));
            var encryptor = new DataEncryptor();

            foreach (var type in new[] { EncryptionType.CompressedRijndael, EncryptionType.DES })
            {
                byte[] encrypted = encryptor.Encrypt(plain, "hearing-pass", type);
                var detected = EncryptionType.Unknown;
                Assert.Equal(plain, encryptor.Decrypt(encrypted, "hearing-pass", ref detected));
                Assert.Equal(type, detected);
                // Past the first 16 bytes the output must not equal the plain text.
                Assert.NotEqual(plain, encrypted.Skip(16).ToArray());
            }

            // Encryption with the password "short" and CompressedRijndael is rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => encryptor.Encrypt(plain, "short", EncryptionType.CompressedRijndael));

            byte[] zipped = Compressor.GZipCompress(plain, Ionic.Zlib.CompressionLevel.BestCompression);
            // Repetitive input must shrink to under a quarter of its 800 bytes.
            Assert.True(zipped.Length < plain.Length / 4);
            Assert.Equal(plain, Compressor.GZipDecompress(zipped, Ionic.Zlib.CompressionLevel.BestCompression));
        }

        /// <summary>
        /// An in-memory IByteBuffer that exposes its array, so the tests can inspect the raw bytes
        /// a field wrote. Read copies a slice, and Write copies bytes in at the given start.
        /// </summary>
        private class ArrayByteBuffer : IByteBuffer
        {
            public readonly byte[] Data;
            public ArrayByteBuffer(byte[] data) { Data = data; }
            public int Length { get { return Data.Length; } }
            public byte[] Read(int startByte, int length) { return Data.Skip(startByte).Take(length).ToArray(); }
            public void Write(byte[] sourceData, int destinationStartByte) { sourceData.CopyTo(Data, destinationStartByte); }
        }
    }
}
