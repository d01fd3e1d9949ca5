/*
 * Decodes firmware details from wireless vendor data. TrySplitTlvVendorData reads a version byte
 * and, for version 0x60, splits the rest into type-length-value entries keyed by type.
 * DecodeTlvFirmwareData then takes entry 0x2, reads its own version byte and, for version 1, runs
 * each FirmwareV1Encoding field decoder on it to build a name-to-value map. Every read uses a
 * definition that addresses the buffer by byte offset, most significant bit index and bit count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Data;
using System.Globalization;
namespace evlaLio.Logic
{
	public static class WirelessFirmwareDataDecoder
	{
		private static UnsignedIntegerBitIndexedDefinition _versionEncoding;
		public const string ApplicationIDKey = "Application ID";

		public static UnsignedIntegerBitIndexedDefinition VersionEncoding
		{
			get {
				// Built on first use from byte 0, starting at bit index 7 over 8 bits, so the
				// whole first byte is the version.
				return _versionEncoding ?? (_versionEncoding = new UnsignedIntegerBitIndexedDefinition (0, 7, 8, true, 0, UInt32.MaxValue));
			}
		}

		public static uint GetVendorDataVersion (IRandomAccessBuffer bytes)
		{
			return VersionEncoding.DecodeValue (bytes);
		}

		public static bool TrySplitTlvVendorData (IRandomAccessBuffer bits, out IDictionary<uint, byte[]> result)
		{
			result = new Dictionary<uint, byte[]> ();
			//Version is in first byte, beginning of data is at index 1
			uint version = VersionEncoding.DecodeValue (bits);
			// Only 0x60 is parsed: a higher version throws, and a lower one means the data is not
			// TLV, so the method returns false with result left empty.
			if (version > 0x60) {
				throw new InvalidOperationException (string.Format (CultureInfo.InvariantCulture, "TLV Vendor data version {0} is not supported", version));
			} else if (version < 0x60) {//not TLV
				return false;
			}
			var i = 1;
			// Each entry is a type byte, a length byte and that many value bytes. For example, 60
			// 02 03 AA BB CC yields key 2 mapped to AA BB CC, and i goes from 1 to 6, ending the
			// loop.
			while (i < bits.ByteCount) {
				var len = new UnsignedIntegerBitIndexedDefinition (i, 7, 8, true, UInt32.MinValue, UInt32.MaxValue).DecodeValue (bits);
				var segLength = new UnsignedIntegerBitIndexedDefinition (i + 0x1, 7, 8, true, UInt32.MinValue, UInt32.MaxValue).DecodeValue (bits);
				var buf = new ArrayParameterDefinition (i + 0x2, (int)segLength, 1, Endianness.LittleEndian).DecodeValue (bits);
				// A repeated type makes Dictionary.Add throw ArgumentException.
				result.Add (len, buf.ToArray ());
				// i increment by n bytes per parameter so Value byte offset plus Length and Value
				i = i + (int)segLength + 2;
			}
			return true;
		}

		public static IDictionary<string, object> DecodeTlvFirmwareData (IDictionary<uint, byte[]> vendorDataDict, ICategorizedLogger logger)
		{
			// Entry 0x2 must be present, and its value carries its own version byte at offset 0,
			// separate from the TLV version.
			if (!vendorDataDict.ContainsKey (0x2)) {
				throw new ArgumentException ("Invalid vendor data", "vendorDataDict");
			}
			var buf = new ArrayBackedRandomAccessBuffer (vendorDataDict [0x2]);
			var result = FirmwareFieldsFor (VersionEncoding.DecodeValue (buf)).ToDictionary (kvp => kvp.Key, kvp => kvp.Value (buf));
			// The Application ID decoder returns a boxed UInt32, so this unboxing cast matches it.
			var appID = (uint)result [ApplicationIDKey];
			logger.Debug (string.Format (CultureInfo.InvariantCulture, "Decoded firmware application ID {0} from wireless vendor data.", appID));
			return result;
		}

		private static IDictionary<string, Func<IRandomAccessBuffer, object>> FirmwareFieldsFor (uint version)
		{
			// Version 1 is the only known layout; any other version throws
			// ArgumentOutOfRangeException.
			if (version == 1) {
				return FirmwareV1Encoding;
			}
			throw new ArgumentOutOfRangeException ("version", string.Format (CultureInfo.InvariantCulture, "Wireless Discovery firmware data version {0} is not supported.", version));
		}

		private static IDictionary<string, Func<IRandomAccessBuffer, object>> FirmwareV1Encoding
		{
			// A new dictionary is built on each access. In entry 0x2, byte 0 is the version, bytes
			// 1 to 5 the firmware version, bytes 7 to 11 the configuration version and byte 12 the
			// application ID; no field reads byte 6.
			get {
				return new Dictionary<string, Func<IRandomAccessBuffer, object>> {
					{ "Firmware Version", (buf) => {
							var v1 = new ByteParameterDefinition(0x1, 0, Byte.MaxValue, 0x0, 0x4);
							var v2 = new ByteParameterDefinition(0x2, 0, Byte.MaxValue, 0x0, 0x4);
							var v3 = new ByteParameterDefinition(0x3, 0, Byte.MaxValue, 0x0, 0x4);
							var v4 = new ByteParameterDefinition(0x4, 0, Byte.MaxValue, 0x0, 0x4);
							var v5 = new ByteParameterDefinition(0x5, 0, Byte.MaxValue, 0x0, 0x4);
							return new FirmwareVersion (v1.DecodeValue (buf), v2.DecodeValue (buf), v3.DecodeValue (buf), v4.DecodeValue (buf), v5.DecodeValue (buf));
						}
						},
					{ "Firmware Configuration Version", (buf) => {
							var v1 = new ByteParameterDefinition(0x7, 0, Byte.MaxValue, 0, 0x4);
							var v2 = new ByteParameterDefinition(0x8, 0, Byte.MaxValue, 0, 0x4);
							var v3 = new ByteParameterDefinition(0x9, 0, Byte.MaxValue, 0, 0x4);
							var v4 = new ByteParameterDefinition(0xA, 0, Byte.MaxValue, 0, 0x4);
							var v5 = new ByteParameterDefinition(0xB, 0, Byte.MaxValue, 0, 0x4);
							return new FirmwareConfigurationVersion (v1.DecodeValue (buf), v2.DecodeValue (buf), v3.DecodeValue (buf), v4.DecodeValue (buf), v5.DecodeValue (buf));
						}
						},
					{ ApplicationIDKey, CreateUInt32DecoderFunc (0xC, 7, 8) }

				};
			}
		}

		public static Func<IRandomAccessBuffer, object> CreateUInt32DecoderFunc (int byteOffset, byte mostSignificantBitIndex, byte integerBits)
		{
			// The parameters are captured, and decoding waits until the returned function is given
			// a buffer.
			return buf => DecodeUInt32 (byteOffset, mostSignificantBitIndex, integerBits, buf);
		}

		public static UInt32 DecodeUInt32 (int byteOffset, byte mostSignificantBitIndex, byte integerBits, IRandomAccessBuffer buffer)
		{
			return new UnsignedIntegerBitIndexedDefinition (byteOffset, mostSignificantBitIndex, integerBits, true, UInt32.MinValue, UInt32.MaxValue).DecodeValue (buffer);
		}
	}

    public enum Endianness
    {
        CurrentPlatform,
        BigEndian,
        LittleEndian,
        TargetPlatform,
        Unknown
    }

    public enum AddressUnit
    {
        Bit,
        Byte
    }
}
