/*
 * Decodes a vendor data byte block into a dictionary that maps field names to boxed values.
 * DecodeVendorData first asks WirelessFirmwareDataDecoder to split the bytes into tagged entries.
 * If that works, tag 1 is decoded with one of two tagged tables and merged with the firmware
 * decoder's fields. Otherwise the version read from the buffer picks one of seven fixed bit
 * layouts. Each layout is a table of per-field decoder lambdas built from bit-indexed definitions,
 * and DecodeFields runs one table over one buffer. The only state is the logger each instance
 * creates, which the static methods receive as an argument.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace evlaLio.Logic
{
    /// <summary>
    /// Instances hold nothing but a logger, and all decoding is done by static members, so one
    /// instance can decode any number of buffers in turn.
    /// </summary>
    public class VendorDataFieldDecoder
    {
        /// <summary>
        /// Set once in the constructor and handed to the static decode methods, which have no
        /// logger of their own.
        /// </summary>
        ICategorizedLogger _logger;

        public VendorDataFieldDecoder()
        {
            // Each instance creates its own logger here. This constructor offers no way to pass a
            // different logger in.
            _logger = new MobileLogger();
        }

        /// <summary>
        /// Picks the layout: tagged data is split and decoded field by field, otherwise the version
        /// in the raw buffer chooses a fixed bit layout. Any unsupported version or missing field
        /// throws instead of returning partial fields.
        /// </summary>
        public IDictionary<string, object> DecodeVendorData(IEnumerable<byte> vendorData)
        {
            // Filled by exactly one of the two branches below, and returned unchanged.
            IDictionary<string, object> fields;
            // The whole sequence is copied into an array once, so both the tagged split and the
            // fixed-layout path read the same bytes. A null sequence throws ArgumentNullException
            // from ToArray before any decoding starts.
            ArrayBackedRandomAccessBuffer vendorDataBuffer = new ArrayBackedRandomAccessBuffer(vendorData.ToArray());
            // Receives the tag-to-bytes map only when the split succeeds. In the fixed-layout
            // branch it is not read.
            IDictionary<uint, byte[]> vendorDataDict;
            // The tagged form is tried first, so a buffer that passes as tagged data is never read
            // as a fixed layout.
            if (WirelessFirmwareDataDecoder.TrySplitTlvVendorData(vendorDataBuffer, out vendorDataDict))
            {
                // The instance logger goes to the static tagged decoder, which passes it on to
                // both the MDA decode and the firmware decode.
                fields = DecodeTlvVendorData(vendorDataDict, _logger);
            }
            else
            {
                // Versions 1 to 7 are accepted here. The tagged path accepts only 6 and 7 and uses
                // different tables for those numbers.
                fields = DecodeFields(GetVendorDataFieldDecoders(WirelessFirmwareDataDecoder.GetVendorDataVersion(vendorDataBuffer)), vendorDataBuffer, false, _logger);
            }
            // The keys present depend on the chosen table. For example, "Wireless Address" exists
            // only for versions 5 to 7 of the fixed layout.
            return fields;
        }

        /// <summary>
        /// Decodes the tagged form. Tag 1 holds the wireless MDA block with its own version header,
        /// and the whole tag map goes on to the firmware decoder.
        /// </summary>
        static IDictionary<string, object> DecodeTlvVendorData(IDictionary<uint, byte[]> vendorDataDict, ICategorizedLogger logger)
        {
            // Both tags 1 and 2 must be present. Without this check the indexer on the next line
            // would throw KeyNotFoundException with a less useful message.
            if (!vendorDataDict.ContainsKey(1u) ||
                !vendorDataDict.ContainsKey(2u))
            {
                // Thrown before any field is decoded, so a map with tag 1 but no tag 2 yields no
                // partial result.
                throw new ArgumentException("Invalid vendor data", "vendorDataDict");
            }
            // The version used for tag 1 is read from these inner bytes, not from the outer
            // buffer, so the inner block must start with its own version header.
            ArrayBackedRandomAccessBuffer wirelessMdaVendorDataBuffer = new ArrayBackedRandomAccessBuffer(vendorDataDict[1u]);
            // Only versions 6 and 7 have tables here. Any other version throws
            // ArgumentOutOfRangeException from the lookup before DecodeFields runs.
            IDictionary<string, System.Func<IRandomAccessBuffer, object>> wirelessMdaDecoders =
                GetWirelessMdaFieldDecodersForTlvFormat(WirelessFirmwareDataDecoder.GetVendorDataVersion(wirelessMdaVendorDataBuffer));
            // The MDA fields are decoded before the firmware fields. An unsupported or short MDA
            // block therefore throws before the firmware decoder is ever called.
            IDictionary<string, object> parsedWirelessMdaVendorData = DecodeFields(wirelessMdaDecoders, wirelessMdaVendorDataBuffer, true, logger);
            // Receives the full map, including tag 1, and adds its own fields alongside the MDA
            // fields.
            IDictionary<string, object> parsedFirmwareVendorData = WirelessFirmwareDataDecoder.DecodeTlvFirmwareData(vendorDataDict, logger);
            // ToDictionary throws ArgumentException if the MDA fields and the firmware fields
            // share a key. Names added to either table must stay distinct from the other table.
            return parsedWirelessMdaVendorData.Concat(parsedFirmwareVendorData).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Runs every decoder in the table against the same buffer. One decoder that throws aborts
        /// the whole decode, and no partial result is returned.
        /// </summary>
        static IDictionary<string, object> DecodeFields(IDictionary<string, Func<IRandomAccessBuffer, object>> fieldDecoders, IRandomAccessBuffer vendorDataBuffer, bool isFromStarcomTlvFormat, ICategorizedLogger logger)
        {
            // All decoders run eagerly. A buffer too short for any field in the table fails here,
            // even if the caller only needs a few fields.
            IDictionary<string, object> fields = fieldDecoders.ToDictionary(kvp => kvp.Key, kvp => kvp.Value(vendorDataBuffer));
            // Every decoder table must contain "Version" returning a uint and "Is Right Side Aid"
            // returning a bool. Otherwise these unboxing casts or lookups throw.
            uint version = (uint)fields["Version"];
            // A table whose boolean decoder returns anything other than a boxed bool fails on this
            // cast, even after every field has decoded.
            bool isRightSide = (bool)fields["Is Right Side Aid"];
            // The Debug helper is called as a static method with the logger as its first argument.
            // The invariant culture keeps the logged version digits the same on any device locale.
            ExtendCategorizedLogger.Debug(logger, string.Format(CultureInfo.InvariantCulture, "Decoded wireless MDA version {0} from vendor data of {1} aid.",
                version, isRightSide ? "right" : "left"));
            // The same dictionary built by ToDictionary is returned. The two lookups above only
            // read it.
            return fields;
        }

        #region Private Methods and Properties

        /// <summary>
        /// Maps the version read from an untagged buffer to its layout table: 1 to 4 give Starcom
        /// tables and 5 to 7 give Bluetooth tables. For example, a buffer whose version reads as 5
        /// is decoded with BluetoothV5Decoders.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> GetVendorDataFieldDecoders(uint vendorDataVersion)
        {
            // Every call builds a fresh table through the property getters, so callers never share
            // a dictionary.
            switch (vendorDataVersion)
            {
                // Versions 1 to 4 keep the paired address as a 22-bit binary number, decoded as
                // null or a uint.
                case 1:
                    return StarcomV1Decoders;
                case 2:
                    return StarcomV2Decoders;
                case 3:
                    return StarcomV3Decoders;
                case 4:
                    return StarcomV4Decoders;
                // Versions 5 to 7 add a 20-byte ASCII wireless address and read the paired address
                // as ASCII digits, decoded as null or a ulong. Consumers of "Paired Aid Address"
                // must therefore handle both uint and ulong.
                case 5:
                    return BluetoothV5Decoders;
                case 6:
                    return BluetoothV6Decoders;
                case 7:
                    return BluetoothV7Decoders;
                default:
                    // Versions 0 and 8 and above end up here. The exception is not caught in this
                    // class, so it reaches the caller of DecodeVendorData.
                    throw new ArgumentOutOfRangeException("vendorDataVersion", string.Format(CultureInfo.InvariantCulture,
                                                                                             "Wireless discovery MDA data version {0} is not supported.",
                                                                                             vendorDataVersion));
            }
        }

        /// <summary>
        /// Chooses the table for the inner tag-1 block. These tables differ from the untagged
        /// tables with the same version numbers.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> GetWirelessMdaFieldDecodersForTlvFormat(uint version)
        {
            switch (version)
            {
                // The tagged version 6 table uses the same field positions as untagged version 4.
                case 6:
                    return StarcomV6Decoders;
                case 7:
                    return StarcomV7Decoders;
                // Untagged-only versions 1 to 5 are rejected here even when the inner header
                // carries them.
                default:
                    throw new ArgumentOutOfRangeException("version", string.Format(CultureInfo.InvariantCulture,
                                                                                   "Starcom wireless discovery MDA data version {0} is not supported.",
                                                                                   version));
            }
        }

        /// <summary>
        /// Decodes an unsigned field in which zero means "no value". For example, a paired aid
        /// address of 0 becomes null and 0x1234 stays 0x1234.
        /// </summary>
        static System.Func<IRandomAccessBuffer, object> CreateNullableUInt32DecoderFunc(int byteOffset, byte mostSignificantBitIndex, byte integerBits)
        {
            // The offset and bit parameters are captured by the closure. Each call of the returned
            // function decodes the buffer again.
            return buf =>
            {
                // The uint result converts implicitly to uint?, so the zero check below can
                // replace it with null.
                uint? value = WirelessFirmwareDataDecoder.DecodeUInt32(byteOffset, mostSignificantBitIndex, integerBits, buf);
                // The comparison is on uint?, so only an actual zero maps to null.
                if (value == 0)
                {
                    // The sentinel is lost. A field that really holds 0 cannot be told apart from
                    // an unset one.
                    value = null;
                }
                // Boxing a null uint? gives a null reference and a non-null one gives a boxed
                // uint, so the dictionary holds either null or a uint, never a Nullable wrapper.
                return value;
            };
        }

        /// <summary>
        /// The value is boxed as ulong and covers the full 0 to ulong.MaxValue range. A 40-bit
        /// field can hold at most 2^40 - 1.
        /// </summary>
        static System.Func<IRandomAccessBuffer, object> CreateUInt64DecoderFunc(int byteOffset, byte mostSignificantBitIndex, byte integerBits)
        {
            // A new definition is built on every call. For a 35-bit serial number the largest
            // decodable value is 2^35 - 1 = 34359738367, well inside the stated range.
            return buf => new UnsignedLongBitIndexedDefinition(byteOffset, mostSignificantBitIndex, integerBits, true, 0ul, ulong.MaxValue).DecodeValue(buf);
        }

        /// <summary>
        /// Returns the single bit as a boolean, limited to 0 and 1.
        /// </summary>
        static System.Func<IRandomAccessBuffer, object> CreateBooleanDecoderFunc(int byteOffset, byte mostSignificantBitIndex)
        {
            // A new definition is built on every call, and the 0 to 1 range matches a single bit.
            return buf => new BitIndexedBooleanParameterDefinition(byteOffset, mostSignificantBitIndex, true, 0u, 1u).DecodeValue(buf);
        }

        #region StarcomDecoders

        /// <summary>
        /// Each decoder property builds a new dictionary and new definitions on every access. The
        /// definitions captured by the lambdas are not shared between calls.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> StarcomV1Decoders
        {
            // In version 1 the version is a 6-bit field at byte 0 bit 7, read directly, while
            // later tables use the shared VersionEncoding. Product Line ID shares byte 0 with it.
            get
            {
                // The name runs 40 bytes from byte 17 bit 5, so its last byte starts at byte 56
                // and ends in byte 57. Show Auto Path UI at byte 57 bit 5 begins right after it.
                ParameterDefinition<List<byte>> patientNameDefinition = CreateByteArrayDefinition(17, 5, 40);
                // This is the only table with a "Firmware Version" entry. Its paired address is
                // the last field, 22 bits from byte 58 bit 6.
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(0, 7, 6)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(0, 1, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(2, 2, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(3, 2, 7)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(4, 3, 6)},
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 5, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(5, 1, 40)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(10, 1, 10)},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(12, 7, 13)},
                    {"Circuit Feature Package ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(13, 2, 8)},
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(14, 2)},
                    {"Firmware Version", buf =>
                        {
                            // The major version is 4 bits sharing byte 14 with the right-side flag
                            // at bit 2, so it ranges from 0 to 15.
                            uint majorVersion = WirelessFirmwareDataDecoder.DecodeUInt32(14, 1, 4, buf);
                            // Like the byte runs, an 8-bit value starting at bit 5 reaches into
                            // the next byte, so the minor version spans bytes 15 and 16.
                            uint minorVersion = WirelessFirmwareDataDecoder.DecodeUInt32(15, 5, 8, buf);
                            // The build number likewise starts at byte 16 bit 5 and ends in byte
                            // 17, where the patient name begins at bit 5.
                            uint buildNumber = WirelessFirmwareDataDecoder.DecodeUInt32(16, 5, 8, buf);
                            // The int casts are lossless because the parts are at most 15, 255 and
                            // 255. For example, parts 2, 10 and 3 give FirmwareVersion(2, 10, 3).
                            return new FirmwareVersion((int)majorVersion, (int)minorVersion, (int)buildNumber);
                        }
                    },
                    {"Patient Name", buf => UnicodeToString(patientNameDefinition.DecodeValue(buf))},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(57, 5)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(57, 4, 6)},
                    {"Paired Aid Address", CreateNullableUInt32DecoderFunc(58, 6, 22)}
                };
            }
        }

        /// <summary>
        /// Version 2 has no patient name and no paired address. Its serial number is 35 bits and
        /// shares byte 12 with the 4-bit serial number length.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> StarcomV2Decoders
        {
            // Built on every access, like the other tables.
            get
            {
                // The field order here does not matter to decoding. Each lambda reads its own
                // fixed position, and ToDictionary in DecodeFields keeps only the keys.
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", buf => WirelessFirmwareDataDecoder.VersionEncoding.DecodeValue(buf)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(1, 3, 10)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(2, 1, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(4, 2, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 2, 7)},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(8, 1, 13)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(10, 4, 6)},
                    {"Circuit Feature Package ID", buf =>
                        {
                            // In this layout the Circuit Feature Package ID is split in two. The
                            // low 8 bits are at byte 11 and the top 2 bits are at byte 18, giving
                            // a 10-bit value from 0 to 1023. For example, a = 0x34 and b = 2 give
                            // 0x234 = 564.
                            uint a = WirelessFirmwareDataDecoder.DecodeUInt32(11, 6, 8, buf);
                            uint b = WirelessFirmwareDataDecoder.DecodeUInt32(18, 6, 2, buf);
                            return a + (b << 8);
                        }
                    },
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(12, 6, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(12, 2, 35)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(19, 5, 6) },
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(20, 3)},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(21, 1)}
                };
            }
        }

        /// <summary>
        /// Version 3 keeps every version 2 position and adds a patient name and a 22-bit paired
        /// address after it.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> StarcomV3Decoders
        {
            // Built on every access, like the other tables.
            get
            {
                // Forty bytes from byte 22 bit 5 end in byte 62, which is where the paired address
                // starts at bit 5.
                ParameterDefinition<List<byte>> patientNameDefinition = CreateByteArrayDefinition(22, 5, 40);
                // Shares the version 2 layout for bytes 0 to 21. Only the name and paired address
                // are new.
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", buf => WirelessFirmwareDataDecoder.VersionEncoding.DecodeValue(buf)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(1, 3, 10)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(2, 1, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(4, 2, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 2, 7)},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(8, 1, 13)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(10, 4, 6)},
                    {"Circuit Feature Package ID", buf =>
                        {
                            // Same split as in version 2: the 8 low bits plus 2 high bits at byte
                            // 18, shifted left by 8.
                            uint a = WirelessFirmwareDataDecoder.DecodeUInt32(11, 6, 8, buf);
                            uint b = WirelessFirmwareDataDecoder.DecodeUInt32(18, 6, 2, buf);
                            return a + (b << 8);
                        }
                    },
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(12, 6, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(12, 2, 35)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(19, 5, 6) },
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(20, 3)},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(21, 1)},
                    {"Patient Name", buf => UnicodeToString(patientNameDefinition.DecodeValue(buf))},
                    {"Paired Aid Address", CreateNullableUInt32DecoderFunc(62, 5, 22)}
                };
            }
        }

        /// <summary>
        /// Version 4 adds Matrix Slope, a second flag in byte 21 and a 2-bit update status. It also
        /// moves the right-side flag to byte 20 bit 1 and Show Auto Path UI to byte 21 bit 4.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> StarcomV4Decoders
        {
            // Built on every access, like the other tables.
            get
            {
                // The name moves one byte later than in version 3 to make room for the update
                // status at byte 22, so the paired address moves from 62 to 63.
                ParameterDefinition<List<byte>> patientNameDefinition = CreateByteArrayDefinition(23, 5, 40);
                // Matrix Slope builds its two-byte definition inside its lambda on each call. The
                // patient name instead uses the definition captured above. For example, slope
                // bytes 0x31 and 0x32 decode to the string "12".
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", buf => WirelessFirmwareDataDecoder.VersionEncoding.DecodeValue(buf)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(1, 3, 10)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(2, 1, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(4, 2, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 2, 7)},
                    {"Matrix Slope", buf => AsciiToString(new CollectionParameterDefinition<byte>(new[]
                                                                                                      {
                                                                                                          new BitIndexedByteDefinition(6, 3, true),
                                                                                                          new BitIndexedByteDefinition(7, 3, true)
                                                                                                      }).DecodeValue(buf))},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(8, 1, 13)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(10, 4, 6)},
                    {"Circuit Feature Package ID", buf =>
                        {
                            // Same 10-bit split as the other Starcom layouts: a + (b << 8), at
                            // most 255 + 768 = 1023.
                            uint a = WirelessFirmwareDataDecoder.DecodeUInt32(11, 6, 8, buf);
                            uint b = WirelessFirmwareDataDecoder.DecodeUInt32(18, 6, 2, buf);
                            return a + (b << 8);
                        }
                    },
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(12, 6, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(12, 2, 35)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(19, 5, 6) },
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(20, 1)},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(21, 4)},
                    {"Allowed To Be Read By Any Zenrovio Inspire", CreateBooleanDecoderFunc(21, 3)},
                    {"Firmware Update Status", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(22, 3, 2) },
                    {"Patient Name", buf => UnicodeToString(patientNameDefinition.DecodeValue(buf))},
                    {"Paired Aid Address", CreateNullableUInt32DecoderFunc(63, 5, 22)}
                };
            }
        }

        #endregion

        #region BluetoothDecoders

        /// <summary>
        /// Version 5 follows version 4 up to byte 22. It widens the serial number to 40 bits and
        /// moves Fitting Formula to byte 19 bit 3.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> BluetoothV5Decoders
        {
            // Built on every access, like the other tables.
            get
            {
                // Same 40-byte name position as version 4, from byte 23 bit 5 to byte 63.
                ParameterDefinition<List<byte>> patientNameDefinition = CreateByteArrayDefinition(23, 5, 40);
                // Starting at bit 7 makes every byte line up with one buffer byte, so the wireless
                // address is plain bytes 67 to 86.
                ParameterDefinition<List<byte>> deviceIdDefinition = CreateByteArrayDefinition(67, 7, 20);
                // Plain bytes 87 to 106 hold the paired address as ASCII digits, so this layout
                // needs at least 107 bytes.
                ParameterDefinition<List<byte>> pairedAidAddressDefinition = CreateByteArrayDefinition(87, 7, 20);
                // Wireless Address trims only trailing nulls, so an all-zero address becomes an
                // empty string rather than null.
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", buf => WirelessFirmwareDataDecoder.VersionEncoding.DecodeValue(buf)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(1, 3, 10)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(2, 1, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(4, 2, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 2, 7)},
                    {"Matrix Slope", buf => AsciiToString(new CollectionParameterDefinition<byte>(new[]
                                                                                                      {
                                                                                                          new BitIndexedByteDefinition(6, 3, true),
                                                                                                          new BitIndexedByteDefinition(7, 3, true)
                                                                                                      }).DecodeValue(buf))},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(8, 1, 13)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(10, 4, 6)},
                    {"Circuit Feature Package ID", buf =>
                        {
                            // Same 10-bit split as the Starcom layouts, even though the serial
                            // number here is 40 bits wide rather than 35.
                            uint a = WirelessFirmwareDataDecoder.DecodeUInt32(11, 6, 8, buf);
                            uint b = WirelessFirmwareDataDecoder.DecodeUInt32(18, 6, 2, buf);
                            return a + (b << 8);
                        }
                    },
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(12, 6, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(12, 2, 40)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(19, 3, 6)},
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(20, 1)},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(21, 4)},
                    {"Allowed To Be Read By Any Zenrovio Inspire", CreateBooleanDecoderFunc(21, 3)},
                    {"Firmware Update Status", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(22, 3, 2) },
                    {"Patient Name", buf => UnicodeToString(patientNameDefinition.DecodeValue(buf))},
                    {"Wireless Address", buf => AsciiToString(deviceIdDefinition.DecodeValue(buf))},
                    {"Paired Aid Address", buf => AsciiToNullableUInt64(pairedAidAddressDefinition.DecodeValue(buf))}
                };
            }
        }

        /// <summary>
        /// Version 6 repacks the header. Product Family ID grows to 12 bits, and Circuit Feature
        /// Package ID becomes one 10-bit field at byte 15 instead of the split form.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> BluetoothV6Decoders
        {
            // Built on every access, like the other tables.
            get
            {
                // Byte-aligned at bit 7, so the name is plain bytes 19 to 58.
                ParameterDefinition<List<byte>> patientNameDefinition = CreateByteArrayDefinition(19, 7, 40);
                // The wireless address is plain bytes 62 to 81.
                ParameterDefinition<List<byte>> deviceIdDefinition = CreateByteArrayDefinition(62, 7, 20);
                // The paired address digits are plain bytes 82 to 101, the last bytes this layout
                // reads.
                ParameterDefinition<List<byte>> pairedAidAddressDefinition = CreateByteArrayDefinition(82, 7, 20);
                // Byte 17 is packed completely: update status in bits 7 to 5, the read permission
                // at 4, the device type in bits 3 to 2, the right side at 1 and Show Auto Path UI
                // at 0.
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", buf => WirelessFirmwareDataDecoder.VersionEncoding.DecodeValue(buf)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(1, 3, 12)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(3, 6, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 7, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(6, 6, 7)},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(7, 4, 13)},
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(9, 6, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(9, 2, 40)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(15, 7, 6)},
                    {"Circuit Feature Package ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(15, 1, 10)},
                    {"Firmware Update Status", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(17, 7, 3) },
                    {"Allowed To Be Read By Any Zenrovio Inspire", CreateBooleanDecoderFunc(17, 4)},
                    {"CROS/BiCROS Device Type", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(17, 3, 2) },
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(17, 1)},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(17, 0)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(18, 5, 6) },
                    {"Patient Name", buf => UnicodeToString(patientNameDefinition.DecodeValue(buf))},
                    {"Wireless Address", buf => AsciiToString(deviceIdDefinition.DecodeValue(buf))},
                    {"Paired Aid Address", buf => AsciiToNullableUInt64(pairedAidAddressDefinition.DecodeValue(buf))}
                };
            }
        }

        /// <summary>
        /// Version 7 uses the same bit positions as version 6, so any change to one layout must be
        /// checked against the other.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> BluetoothV7Decoders
        {
            // Built on every access, like the other tables.
            get
            {
                // Name, address and paired address definitions are built exactly as in version 6.
                ParameterDefinition<List<byte>> patientNameDefinition = CreateByteArrayDefinition(19, 7, 40);
                ParameterDefinition<List<byte>> deviceIdDefinition = CreateByteArrayDefinition(62, 7, 20);
                ParameterDefinition<List<byte>> pairedAidAddressDefinition = CreateByteArrayDefinition(82, 7, 20);
                // The key set matches version 6, so consumers see the same fields for both
                // versions.
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", buf => WirelessFirmwareDataDecoder.VersionEncoding.DecodeValue(buf)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(1, 3, 12)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(3, 6, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 7, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(6, 6, 7)},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(7, 4, 13)},
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(9, 6, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(9, 2, 40)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(15, 7, 6)},
                    {"Circuit Feature Package ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(15, 1, 10)},
                    {"Firmware Update Status", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(17, 7, 3) },
                    {"Allowed To Be Read By Any Zenrovio Inspire", CreateBooleanDecoderFunc(17, 4)},
                    {"CROS/BiCROS Device Type", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(17, 3, 2) },
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(17, 1)},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(17, 0)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(18, 5, 6) },
                    {"Patient Name", buf => UnicodeToString(patientNameDefinition.DecodeValue(buf))},
                    {"Wireless Address", buf => AsciiToString(deviceIdDefinition.DecodeValue(buf))},
                    {"Paired Aid Address", buf => AsciiToNullableUInt64(pairedAidAddressDefinition.DecodeValue(buf))}
                };
            }
        }

        #endregion

        #region StarcomDecoders

        /// <summary>
        /// Used only for a tag-1 block whose inner version is 6. Its positions repeat untagged
        /// version 4 field for field.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> StarcomV6Decoders
        {
            // Built on every access, like the other tables.
            get
            {
                // The name sits at byte 23 bit 5, as in untagged version 4, and ends in byte 63.
                ParameterDefinition<List<byte>> patientNameDefinition = CreateByteArrayDefinition(23, 5, 40);
                // Unlike the Bluetooth tables, the paired address here is the 22-bit binary form,
                // so its value is null or a uint.
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", buf => WirelessFirmwareDataDecoder.VersionEncoding.DecodeValue(buf)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(1, 3, 10)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(2, 1, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(4, 2, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 2, 7)},
                    {"Matrix Slope", buf => AsciiToString(new CollectionParameterDefinition<byte>(new[]
                                                                                                      {
                                                                                                          new BitIndexedByteDefinition(6, 3, true),
                                                                                                          new BitIndexedByteDefinition(7, 3, true)
                                                                                                      }).DecodeValue(buf))},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(8, 1, 13)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(10, 4, 6)},
                    {"Circuit Feature Package ID", buf =>
                        {
                            // Same 10-bit split as the raw Starcom layouts: the low byte at 11 and
                            // 2 high bits at byte 18.
                            uint a = WirelessFirmwareDataDecoder.DecodeUInt32(11, 6, 8, buf);
                            uint b = WirelessFirmwareDataDecoder.DecodeUInt32(18, 6, 2, buf);
                            return a + (b << 8);
                        }
                    },
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(12, 6, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(12, 2, 35)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(19, 5, 6) },
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(20, 1)},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(21, 4)},
                    {"Allowed To Be Read By Any Zenrovio Inspire", CreateBooleanDecoderFunc(21, 3)},
                    {"Firmware Update Status", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(22, 3, 2) },
                    {"Patient Name", buf => UnicodeToString(patientNameDefinition.DecodeValue(buf))},
                    {"Paired Aid Address", CreateNullableUInt32DecoderFunc(63, 5, 22)}
                };
            }
        }

        /// <summary>
        /// The tagged version 7 block matches Bluetooth version 7 for the leading fields. It has no
        /// wireless address, and the paired address is a 22-bit number at byte 59.
        /// </summary>
        static IDictionary<string, System.Func<IRandomAccessBuffer, object>> StarcomV7Decoders
        {
            // Built on every access, like the other tables.
            get
            {
                // Byte-aligned name in plain bytes 19 to 58, so the paired address can start in
                // byte 59.
                ParameterDefinition<List<byte>> patientNameDefinition = CreateByteArrayDefinition(19, 7, 40);
                // The key set lacks "Wireless Address", so tagged results for version 7 have one
                // key fewer than untagged version 7.
                return new Dictionary<string, System.Func<IRandomAccessBuffer, object>>
                {
                    {"Version", buf => WirelessFirmwareDataDecoder.VersionEncoding.DecodeValue(buf)},
                    {"Product Family ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(1, 3, 12)},
                    {"Product Line ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(3, 6, 15)},
                    {"Matrix Peak Output", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(5, 7, 8)},
                    {"Matrix Gain", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(6, 6, 7)},
                    {"Design Group ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(7, 4, 13)},
                    {"Serial Number Length", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(9, 6, 4)},
                    {"Serial Number", CreateUInt64DecoderFunc(9, 2, 40)},
                    {"Style ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(15, 7, 6)},
                    {"Circuit Feature Package ID", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(15, 1, 10)},
                    {"Firmware Update Status", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(17, 7, 3) },
                    {"Allowed To Be Read By Any Zenrovio Inspire", CreateBooleanDecoderFunc(17, 4)},
                    {"CROS/BiCROS Device Type", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(17, 3, 2) },
                    {"Is Right Side Aid", CreateBooleanDecoderFunc(17, 1)},
                    {"Show Auto Path UI", CreateBooleanDecoderFunc(17, 0)},
                    {"Fitting Formula", WirelessFirmwareDataDecoder.CreateUInt32DecoderFunc(18, 5, 6) },
                    {"Patient Name", buf => UnicodeToString(patientNameDefinition.DecodeValue(buf))},
                    {"Paired Aid Address", CreateNullableUInt32DecoderFunc(59, 5, 22)}
                };
            }
        }

        #endregion

        /// <summary>
        /// Builds a run of whole bytes that may start at any bit inside a byte. Each byte keeps the
        /// same start bit index and moves one byte further, so a start bit below 7 makes each byte
        /// span two buffer bytes.
        /// </summary>
        static ParameterDefinition<List<byte>> CreateByteArrayDefinition(int byteOffset, byte mostSignificantBitIndex, int byteLength)
        {
            // Holds one single-byte definition per byte, in buffer order, so the decoded list
            // keeps that order.
            List<ParameterDefinition<byte>> definitions = new List<ParameterDefinition<byte>>();
            // byteLength bytes are read. For example, 40 bytes at offset 17 and bit 5 use offsets
            // 17 to 56 as start bytes.
            for (int i = 1; i <= byteLength; i++)
            {
                // The definition is created before the position moves, so the first byte starts
                // exactly at the caller's offset and bit.
                definitions.Add(new BitIndexedByteDefinition(byteOffset, mostSignificantBitIndex, true));
                // Adding 8 and then taking the quotient and remainder by 8 always advances by
                // exactly one byte and leaves the bit index unchanged. For example, bit 5 becomes
                // 13, so the offset goes up by 1 and the bit is 13 % 8 = 5 again.
                mostSignificantBitIndex += 8;
                // The sum is between 8 and 15 for any start bit from 0 to 7, so the quotient is
                // always 1.
                byteOffset += mostSignificantBitIndex / 8;
                // With a start bit of 7, as in the version 6 and 7 names, the index stays 7 and
                // every byte is one whole buffer byte.
                mostSignificantBitIndex %= 8;
            }

            // A byteLength of 0 or less skips the loop and yields an empty collection.
            return new CollectionParameterDefinition<byte>(definitions);
        }

        /// <summary>
        /// Patient names are UTF-16 little-endian, so 40 bytes give 20 characters. Only trailing
        /// spaces are trimmed, and any null characters stay in the string.
        /// </summary>
        static string UnicodeToString(IEnumerable<byte> bytes)
        {
            // Encoding.Unicode is UTF-16 little-endian. For example, bytes 41 00 6E 00 20 00
            // decode to "An " and trim to "An".
            return Encoding.Unicode.GetString(bytes.ToArray()).TrimEnd(' ');
        }

        /// <summary>
        /// Only trailing nulls are trimmed, so an all-zero field becomes an empty string.
        /// </summary>
        static string AsciiToString(IEnumerable<byte> bytes)
        {
            // Encoding.ASCII turns bytes above 0x7F into '?', and nulls inside the text stay. For
            // example, "12\0\0" becomes "12".
            return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\0');
        }

        static uint? AsciiToNullableUInt32(IEnumerable<byte> bytes)
        {
            string str = Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\0');
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            return uint.Parse(str, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An empty or all-null field gives null. Otherwise the text must be decimal digits,
        /// because ulong.Parse throws FormatException on other characters and OverflowException
        /// above 18446744073709551615.
        /// </summary>
        static ulong? AsciiToNullableUInt64(IEnumerable<byte> bytes)
        {
            // Used for the 20-byte paired address of the Bluetooth tables. For example, "12345"
            // followed by fifteen nulls trims to "12345".
            string str = Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\0');
            // Because only trailing nulls are trimmed, a field that starts with a null and holds
            // digits later does not reach this empty case.
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            // The invariant culture keeps parsing independent of the device locale. The result
            // converts implicitly to ulong? and is boxed as a ulong in the field dictionary.
            return ulong.Parse(str, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
