using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Identifies a firmware configuration: DSP platform and its version, firmware and the fitting
    /// breaking/compatible versions. Two configurations are equal when these five numbers are.
    /// FirmwareDatabaseVersion selects which definition of the configuration to use; -1 means
    /// the newest one available.
    /// </summary>
    public class FirmwareConfig : IComparable
    {
        private const string ElementName = "FirmwareConfig";

        public FirmwareConfig()
        {
            FirmwareDatabaseVersion = -1;
        }

        public int PlatformID { get; set; }

        public int PlatformVersion { get; set; }

        public int FirmwareID { get; set; }

        public int FittingBreakingVersion { get; set; }

        public int FittingCompatibleVersion { get; set; }

        public int FirmwareDatabaseVersion { get; set; }

        /// <summary>
        /// Reads and writes this configuration's numbers in protocol buffer form.
        /// </summary>
        public IGpbSerializable Serializer
        {
            get { return new ConfigSerializer(this); }
        }

        /// <summary>
        /// The configurations file entry for this configuration (the configuration itself when it
        /// is one), or null when the configurations file lists none.
        /// </summary>
        public FirmwareConfigFileEntry FirmwareConfigFileEntry
        {
            get { return (this as FirmwareConfigFileEntry) ?? FirmwareSpecificationCollection.LoadConfigFileEntry(this); }
        }

        /// <summary>
        /// True when both run on the same DSP platform version.
        /// </summary>
        public bool PlatformEqual(FirmwareConfig other)
        {
            return other != null && PlatformID == other.PlatformID && PlatformVersion == other.PlatformVersion;
        }

        /// <summary>
        /// The configuration as an XML element, without an XML declaration.
        /// </summary>
        public string Serialize()
        {
            XElement element = new XElement(ElementName);
            CopyTo(element);
            return element.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads a configuration written by Serialize; the element may be the root or nested
        /// anywhere in the given XML.
        /// </summary>
        public static FirmwareConfig Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                throw new FirmwareDefinitionException("FirmwareConfig.Deserialize: no firmware configuration given.");

            XElement root = XElement.Parse(xml.Trim());
            XElement element = (root.Name.LocalName == ElementName) ? root : root.Descendants(ElementName).FirstOrDefault();
            if (element == null)
                throw new FirmwareDefinitionException("FirmwareConfig.Deserialize: no " + ElementName + " element found.");

            FirmwareConfig config = new FirmwareConfig();
            config.ReadFrom(element);
            return config;
        }

        internal void CopyTo(XElement element)
        {
            element.SetAttributeValue("PlatformID", PlatformID.ToString(CultureInfo.InvariantCulture));
            element.SetAttributeValue("PlatformVersion", PlatformVersion.ToString(CultureInfo.InvariantCulture));
            element.SetAttributeValue("FirmwareID", FirmwareID.ToString(CultureInfo.InvariantCulture));
            element.SetAttributeValue("FittingBreakingVersion", FittingBreakingVersion.ToString(CultureInfo.InvariantCulture));
            element.SetAttributeValue("FittingCompatibleVersion", FittingCompatibleVersion.ToString(CultureInfo.InvariantCulture));
        }

        internal void ReadFrom(XElement element)
        {
            PlatformID = ReadInt(element, "PlatformID", 0);
            PlatformVersion = ReadInt(element, "PlatformVersion", 0);
            FirmwareID = ReadInt(element, "FirmwareID", 0);
            FittingBreakingVersion = ReadInt(element, "FittingBreakingVersion", 0);
            FittingCompatibleVersion = ReadInt(element, "FittingCompatibleVersion", 0);
        }

        internal static int ReadInt(XElement element, string name, int defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? defaultValue : int.Parse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            FirmwareConfig other = obj as FirmwareConfig;
            return other != null
                && PlatformID == other.PlatformID
                && PlatformVersion == other.PlatformVersion
                && FirmwareID == other.FirmwareID
                && FittingBreakingVersion == other.FittingBreakingVersion
                && FittingCompatibleVersion == other.FittingCompatibleVersion;
        }

        public override int GetHashCode()
        {
            return (PlatformID << 24) ^ (PlatformVersion << 16) ^ (FirmwareID << 8) ^ (FittingBreakingVersion << 4) ^ FittingCompatibleVersion;
        }

        /// <summary>
        /// Orders by platform, platform version, firmware, breaking and compatible version.
        /// </summary>
        public int CompareTo(object obj)
        {
            FirmwareConfig other = obj as FirmwareConfig;
            if (other == null)
                return 1;
            int result = PlatformID.CompareTo(other.PlatformID);
            if (result == 0) result = PlatformVersion.CompareTo(other.PlatformVersion);
            if (result == 0) result = FirmwareID.CompareTo(other.FirmwareID);
            if (result == 0) result = FittingBreakingVersion.CompareTo(other.FittingBreakingVersion);
            if (result == 0) result = FittingCompatibleVersion.CompareTo(other.FittingCompatibleVersion);
            return result;
        }

        public static bool operator <(FirmwareConfig config1, FirmwareConfig config2)
        {
            return Compare(config1, config2) < 0;
        }

        public static bool operator >(FirmwareConfig config1, FirmwareConfig config2)
        {
            return Compare(config1, config2) > 0;
        }

        // Orders as CompareTo does, with null before any configuration.
        private static int Compare(FirmwareConfig config1, FirmwareConfig config2)
        {
            if ((object)config1 == null)
                return (object)config2 == null ? 0 : -1;
            return config1.CompareTo(config2);
        }

        #region Feature predicates

        /// <summary>
        /// The SA&amp;SSI firmware, which the Tatra feature checks leave out of the hearing aid
        /// features.
        /// </summary>
        private const int SaSSIFirmwareID = 31;

        /// <summary>
        /// Orders this configuration against a firmware definition version: its numbers are
        /// compared in turn with the configuration's PlatformID, PlatformVersion, FirmwareID,
        /// FittingBreakingVersion and FittingCompatibleVersion, as many as the version has.
        /// Less than zero when the configuration is older, zero when it is that version, greater
        /// than zero when it is newer.
        /// </summary>
        public int CompareFWDefVersion(FWDefVersion version)
        {
            if (version == null)
                throw new ArgumentNullException("version");

            int[] own = { PlatformID, PlatformVersion, FirmwareID, FittingBreakingVersion, FittingCompatibleVersion };
            int[] numbers = version.Numbers;
            for (int i = 0; i < numbers.Length; i++)
            {
                int result = own[i].CompareTo(numbers[i]);
                if (result != 0)
                    return result;
            }
            return 0;
        }

        /// <summary>
        /// True for a configuration of the second Tatra-class platform (the Denver and Duluth
        /// firmware).
        /// </summary>
        public bool IsTatra2FWconfig()
        {
            return PlatformID == AllegroPlatform.TATRA2;
        }

        /// <summary>
        /// The first firmware of the Evanston, Florence and Geneva generations on the Mersenne
        /// (Tatra 1) and Marconi (Tatra 2) platforms; each generation runs up to the next one.
        /// </summary>
        private const int MersenneEvanstonFirmwareID = 5;
        private const int MersenneFlorenceFirmwareID = 9;
        private const int MersenneGenevaFirmwareID = 11;
        private const int MarconiEvanstonFirmwareID = 5;
        private const int MarconiFlorenceFirmwareID = 10;
        private const int MarconiGenevaFirmwareID = 12;

        /// <summary>
        /// True when this is firmware of the given platform from the first firmware ID up to
        /// (not including) the last; the SA&amp;SSI firmware is none of them.
        /// </summary>
        private bool IsPlatformFirmware(int platformID, int firstFirmwareID, int endFirmwareID)
        {
            return PlatformID == platformID && FirmwareID >= firstFirmwareID && FirmwareID < endFirmwareID && !IsSaSSI;
        }

        /// <summary>True for the Evanston firmware on the Mersenne platform.</summary>
        public bool IsMersenneFWconfig()
        {
            return IsPlatformFirmware(AllegroPlatform.TATRA1, MersenneEvanstonFirmwareID, MersenneFlorenceFirmwareID);
        }

        /// <summary>True for the Florence firmware on the Mersenne platform.</summary>
        public bool IsMersenneFlorenceFWconfig()
        {
            return IsPlatformFirmware(AllegroPlatform.TATRA1, MersenneFlorenceFirmwareID, MersenneGenevaFirmwareID);
        }

        /// <summary>True for the Geneva (and later) firmware on the Mersenne platform.</summary>
        public bool IsMersenneGenevaFWconfig()
        {
            return IsPlatformFirmware(AllegroPlatform.TATRA1, MersenneGenevaFirmwareID, int.MaxValue);
        }

        /// <summary>True for the Evanston firmware on the Marconi platform.</summary>
        public bool IsMarconiFWconfig()
        {
            return IsPlatformFirmware(AllegroPlatform.TATRA2, MarconiEvanstonFirmwareID, MarconiFlorenceFirmwareID);
        }

        /// <summary>True for the Florence firmware on the Marconi platform.</summary>
        public bool IsMarconiFlorenceFWconfig()
        {
            return IsPlatformFirmware(AllegroPlatform.TATRA2, MarconiFlorenceFirmwareID, MarconiGenevaFirmwareID);
        }

        /// <summary>True for the Geneva (and later) firmware on the Marconi platform.</summary>
        public bool IsMarconiGenevaFWconfig()
        {
            return IsPlatformFirmware(AllegroPlatform.TATRA2, MarconiGenevaFirmwareID, int.MaxValue);
        }

        /// <summary>True for firmware of the Tesla platform.</summary>
        public bool IsTeslaFWconfig()
        {
            return PlatformID == AllegroPlatform.TATRA4;
        }

        /// <summary>True for firmware of the Turing platform.</summary>
        public bool IsTuringFWconfig()
        {
            return PlatformID == AllegroPlatform.TATRA5;
        }

        /// <summary>True for firmware of the Faraday platform.</summary>
        public bool IsFaradayFWconfig()
        {
            return PlatformID == AllegroPlatform.FARADAY;
        }

        /// <summary>
        /// True for the SA&amp;SSI firmware: an instrument that is not fitted as a hearing aid of
        /// its own, so the other side's fitting and vent are not taken from it.
        /// </summary>
        public bool IsSaSSI
        {
            get { return FirmwareID == SaSSIFirmwareID; }
        }

        /// <summary>
        /// True when the firmware keeps release 16 of the engineering identity: the Tatra-class
        /// platforms do; Roxo keeps release 1 of the manufacturable identity.
        /// </summary>
        public bool SupportsEngineeringIdentityV16()
        {
            return AllegroPlatform.IsTatra(PlatformID);
        }

        #endregion

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}.{4}",
                PlatformID, PlatformVersion, FirmwareID, FittingBreakingVersion, FittingCompatibleVersion);
        }

        /// <summary>
        /// Protocol buffer form of a configuration; reading fills the configuration it was taken
        /// from.
        /// </summary>
        private sealed class ConfigSerializer : IGpbSerializable
        {
            private const int VersionField = 1;
            private const int Version = 1;
            private const int PlatformIDField = 2;
            private const int PlatformVersionField = 3;
            private const int FirmwareIDField = 4;
            private const int FittingBreakingVersionField = 5;
            private const int FittingCompatibleVersionField = 6;
            private const int FirmwareDatabaseVersionField = 7;

            private readonly FirmwareConfig _config;

            public ConfigSerializer(FirmwareConfig config)
            {
                _config = config;
            }

            public int ComputeSize()
            {
                return CodedOutputStream.ComputeInt32Size(VersionField, Version)
                    + CodedOutputStream.ComputeInt32Size(PlatformIDField, _config.PlatformID)
                    + CodedOutputStream.ComputeInt32Size(PlatformVersionField, _config.PlatformVersion)
                    + CodedOutputStream.ComputeInt32Size(FirmwareIDField, _config.FirmwareID)
                    + CodedOutputStream.ComputeInt32Size(FittingBreakingVersionField, _config.FittingBreakingVersion)
                    + CodedOutputStream.ComputeInt32Size(FittingCompatibleVersionField, _config.FittingCompatibleVersion)
                    + CodedOutputStream.ComputeInt32Size(FirmwareDatabaseVersionField, _config.FirmwareDatabaseVersion);
            }

            public void Serialize(CodedOutputStream stream)
            {
                stream.WriteInt32(VersionField, Version);
                stream.WriteInt32(PlatformIDField, _config.PlatformID);
                stream.WriteInt32(PlatformVersionField, _config.PlatformVersion);
                stream.WriteInt32(FirmwareIDField, _config.FirmwareID);
                stream.WriteInt32(FittingBreakingVersionField, _config.FittingBreakingVersion);
                stream.WriteInt32(FittingCompatibleVersionField, _config.FittingCompatibleVersion);
                stream.WriteInt32(FirmwareDatabaseVersionField, _config.FirmwareDatabaseVersion);
            }

            public void BeginDeserialize(CodedInputStream stream)
            {
                stream.BeginDeserialize(DeserializeField);
            }

            public void DeserializeField(int fieldNumber, CodedInputStream stream)
            {
                switch (fieldNumber)
                {
                    case VersionField:
                        if (stream.ReadInt32() != Version)
                            throw new System.Data.VersionNotFoundException("FirmwareConfig.DeserializeField: Version Mismatch");
                        break;
                    case PlatformIDField:
                        _config.PlatformID = stream.ReadInt32();
                        break;
                    case PlatformVersionField:
                        _config.PlatformVersion = stream.ReadInt32();
                        break;
                    case FirmwareIDField:
                        _config.FirmwareID = stream.ReadInt32();
                        break;
                    case FittingBreakingVersionField:
                        _config.FittingBreakingVersion = stream.ReadInt32();
                        break;
                    case FittingCompatibleVersionField:
                        _config.FittingCompatibleVersion = stream.ReadInt32();
                        break;
                    case FirmwareDatabaseVersionField:
                        _config.FirmwareDatabaseVersion = stream.ReadInt32();
                        break;
                    default:
                        throw new EngineeringException("FirmwareConfig: DeSerialization error.");
                }
            }

            public void EndDeserialize()
            {
            }
        }
    }
}
