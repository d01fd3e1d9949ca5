/*
 * Models a firmware configuration version as five integers (platform ID, platform version,
 * firmware ID, fitting breaking version and fitting compatible version), written as text in the
 * form P.V.F.B.C. Parse and TryParse read that dotted form through a lazily built regex and
 * DoParse, and the InferFromFilepath overloads also accept an underscore file-name form that ends
 * in an extension. XML serialization goes through the String attribute alone, whose setter parses
 * and overwrites all five numbers. Equality and hashing use all five fields, while CompareTo
 * orders only versions that share a platform ID.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace evlaLio.Logic
{
    [XmlType("FirmwareConfigurationVersion")]
    public sealed class FirmwareConfigurationVersion : IEquatable<FirmwareConfigurationVersion>
    {
        /// <summary>
        /// The setters are private, so only the constructor and the String setter change the five
        /// numbers, and the XmlIgnore attributes leave String as their only serialized form.
        /// </summary>
        [XmlIgnore]          
        public int PlatformID { get; private set; }

        [XmlIgnore]           
        public int PlatformVersion { get; private set; }

        [XmlIgnore]
        public int FirmwareID { get; private set; }

        [XmlIgnore]
        public int FittingBreakingVersion { get; private set; }

        [XmlIgnore]
        public int FittingCompatibleVersion { get; private set; }      

        public FirmwareConfigurationVersion(int platformID, int platformVersion, int firmwareID, int fittingBreakingVersion, int fittingCompatibleVersion)
        {
            PlatformID = platformID;
            PlatformVersion = platformVersion;
            FirmwareID = firmwareID;
            FittingBreakingVersion = fittingBreakingVersion;
            FittingCompatibleVersion = fittingCompatibleVersion;
        }

        /// <summary>
        /// Leaves all five numbers at zero until the String setter fills them.
        /// </summary>
        private FirmwareConfigurationVersion()
        {            
        }
	
        /// <summary>
        /// Round-trips through ToString and Parse: the text 5.1.2.3.4 sets PlatformID to 5 and
        /// FittingCompatibleVersion to 4. Parse runs before any assignment, so a null or unmatched
        /// value throws and leaves the current numbers unchanged.
        /// </summary>
        [XmlAttribute]
        public string String
        {
        	get { return this.ToString();  }
            set 
	        {
                var version = FirmwareConfigurationVersion.Parse(value);
                PlatformID = version.PlatformID;
                PlatformVersion = version.PlatformVersion;
                FirmwareID = version.FirmwareID;
                FittingBreakingVersion = version.FittingBreakingVersion;
                FittingCompatibleVersion = version.FittingCompatibleVersion;
	        }
        }

        /// <summary>
        /// IDs 5, 6, 7, 8, 9 and 12 map to named platforms; any other PlatformID, including 0, 10
        /// and 11, gives Unknown.
        /// </summary>
        public FirmwarePlatform FirmwarePlatform {
            get 
            {
                switch (PlatformID)
                {
                    case 12:
                        return FirmwarePlatform.Roxo;
                    case 5:
                        return FirmwarePlatform.Mersenne;
                    case 6:
                        return FirmwarePlatform.Marconi;
                    case 7:
                        return FirmwarePlatform.Morse;
                    case 8:
                        return FirmwarePlatform.Tesla;
                    case 9:
                        return FirmwarePlatform.Turing;
                }

                return FirmwarePlatform.Unknown;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            if (GetType() != obj.GetType()) {
                return false;
            }

            return Equals((FirmwareConfigurationVersion)obj);
        }

        /// <summary>
        /// Two versions are equal only when all five numbers match; GetHashCode mixes the same
        /// fields, so equal versions hash alike.
        /// </summary>
        public bool Equals(FirmwareConfigurationVersion other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            } 

            return FirmwareID == other.FirmwareID
            && FittingBreakingVersion == other.FittingBreakingVersion
            && FittingCompatibleVersion == other.FittingCompatibleVersion
            && PlatformID == other.PlatformID
            && PlatformVersion == other.PlatformVersion;
        }

        /// <summary>
        /// Folds the fields together by multiplying the running value by 397 and XOR-ing in the
        /// next field, in this order: firmware ID, breaking version, compatible version, platform
        /// ID, platform version.
        /// </summary>
        public override int GetHashCode()
        {
            return ((((FirmwareID * 397) 
                ^ FittingBreakingVersion) * 397 
                ^ FittingCompatibleVersion) * 397 
                ^ PlatformID) * 397 
                ^ PlatformVersion;
        }

        /// <summary>
        /// Returns null, not zero, when other is null or has a different PlatformID, so callers
        /// must treat null separately from equality. Otherwise it compares PlatformVersion, then
        /// FirmwareID, then the two fitting versions, and returns the first nonzero result.
        /// Example: 5.1.2.3.4 against 5.1.2.4.0 ties on the first three fields and returns a
        /// negative value from 3 against 4, even though the last field is larger.
        /// </summary>
        public Int32? CompareTo(FirmwareConfigurationVersion other)
        {
            if (other == null)
            {
                return null;
            }

            if (PlatformID != other.PlatformID)
            {
                return null;
            }

            int result;
            result = PlatformVersion.CompareTo(other.PlatformVersion);
            if (result != 0)
            {
                return result;
            }

            result = FirmwareID.CompareTo(other.FirmwareID);
            if (result != 0)
            {
                return result;
            }

            result = FittingBreakingVersion.CompareTo(other.FittingBreakingVersion);
            if (result != 0)
            {
                return result;
            }

            result = FittingCompatibleVersion.CompareTo(other.FittingCompatibleVersion);
            return result;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}.{4}", PlatformID, PlatformVersion, FirmwareID, FittingBreakingVersion, FittingCompatibleVersion);
        }

        /// <summary>
        /// The regex is not anchored, so the first run of five dot-separated digit groups anywhere
        /// in the text is taken. For example, "v5.1.2.3.4-rc" parses as 5.1.2.3.4, and
        /// "1.2.3.4.5.6" parses as 1.2.3.4.5. A digit group too large for int makes int.Parse in
        /// DoParse throw an OverflowException.
        /// </summary>
        public static FirmwareConfigurationVersion Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var match = DotVersionRegex.Match(value);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid version string.", "value");
            }

            return DoParse(match);
        }

        /// <summary>
        /// Both regexes are built on first use and then kept in these static fields for later
        /// calls.
        /// </summary>
        private static Regex _dotVersionRegex;

        private static Regex DotVersionRegex { get { return _dotVersionRegex ?? (_dotVersionRegex = new Regex(@"(?<PlatformId>(\d)+)\.(?<PlatformVersion>(\d)+)\.(?<FirmwareId>(\d)+)\.(?<FittingBreakingVersion>(\d)+)\.(?<FittingCompatibleVersion>(\d)+)", RegexOptions.Compiled | RegexOptions.CultureInvariant)); } }

        private static Regex _underscoreVersionRegex;

        /// <summary>
        /// Matches NAME_V_F_B_C followed by a dot, letters and the end of the text. Because \w also
        /// covers digits and underscores, the name may contain them: alpha_x_1_2_3_4.xml yields the
        /// name alpha_x. In a path ending in \dir\Alpha_1_2_3_4.xml, the match starts at Alpha,
        /// because the backslash rules out the earlier starting points.
        /// </summary>
        private static Regex UnderscoreVersionRegex { get { return _underscoreVersionRegex ?? (_underscoreVersionRegex = new Regex(@"(?<PlatformName>(\w)+)_(?<PlatformVersion>(\d)+)_(?<FirmwareId>(\d)+)_(?<FittingBreakingVersion>(\d)+)_(?<FittingCompatibleVersion>(\d)+)\.[a-zA-Z]+$", RegexOptions.Compiled | RegexOptions.CultureInvariant)); } }

        /// <summary>
        /// Still throws on null, and an int overflow in DoParse still throws; only text with no
        /// dotted match returns false, with firmwareVersion set to null.
        /// </summary>
        public static bool TryParse(string value, out FirmwareConfigurationVersion firmwareVersion)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var match = DotVersionRegex.Match(value); 

            if (!match.Success)
            {
                firmwareVersion = null;
                return false;
            }
            
            firmwareVersion = DoParse(match);
            return true;
        }

        /// <summary>
        /// Called only after a successful DotVersionRegex match, so every named group is present
        /// and non-empty.
        /// </summary>
        private static FirmwareConfigurationVersion DoParse(Match match)
        {
            int platformID = int.Parse(match.Groups["PlatformId"].Value, CultureInfo.InvariantCulture);
            int platformVersion = int.Parse(match.Groups["PlatformVersion"].Value, CultureInfo.InvariantCulture);
            int firmwareID = int.Parse(match.Groups["FirmwareId"].Value, CultureInfo.InvariantCulture);
            int fittingBreakingVersion = int.Parse(match.Groups["FittingBreakingVersion"].Value, CultureInfo.InvariantCulture);
            int fittingCompatibleVersion = int.Parse(match.Groups["FittingCompatibleVersion"].Value, CultureInfo.InvariantCulture);

            return new FirmwareConfigurationVersion(platformID, platformVersion, firmwareID, fittingBreakingVersion, fittingCompatibleVersion);
        }


        /// <summary>
        /// The dotted form is tried first against the whole path, so a dotted version anywhere in
        /// it, even in a folder name, wins over the file name's underscore form. getPlatformID is
        /// called only for the underscore form, with the captured name, to get the platform ID, and
        /// its exceptions pass through. Example: Alpha_2_3_4_5.bin with a callback that returns 7
        /// yields 7.2.3.4.5.
        /// </summary>
        public static FirmwareConfigurationVersion InferFromFilepath(string filepath, Func<string, int> getPlatformID)
        {
            var match = DotVersionRegex.Match(filepath);
            if (!match.Success)
            {
                match = UnderscoreVersionRegex.Match(filepath);

                if (!match.Success)
                {
                    throw new ArgumentException("The file path does not match the structure xx_xx_xx_xx_xx.[extension].", "filepath");
                }

                var platformName = match.Groups["PlatformName"].Value;
                var platformID = getPlatformID(platformName);
                var platformVersion = int.Parse(match.Groups["PlatformVersion"].Value, CultureInfo.InvariantCulture);             
                var firmwareID = int.Parse(match.Groups["FirmwareId"].Value, CultureInfo.InvariantCulture);
                var fittingBreakingVersion = int.Parse(match.Groups["FittingBreakingVersion"].Value, CultureInfo.InvariantCulture);
                var fittingCompatibleVersion = int.Parse(match.Groups["FittingCompatibleVersion"].Value, CultureInfo.InvariantCulture);

                return new FirmwareConfigurationVersion(platformID, platformVersion, firmwareID, fittingBreakingVersion, fittingCompatibleVersion);
            }

            return DoParse(match);
        }

        /// <summary>
        /// Accepts only the underscore form, never the dotted one, and needs the name part to be a
        /// number. For example, 5_1_2_3_4.xml yields 5.1.2.3.4, while a name made of letters
        /// matches the regex but makes int.Parse throw a FormatException.
        /// </summary>
        public static FirmwareConfigurationVersion InferFromFilepath(string filepath)
        {
            var match = UnderscoreVersionRegex.Match(filepath);

            if (!match.Success)
            {
                throw new ArgumentException("The file path does not match the structure xx_xx_xx_xx_xx.[extension].", "filepath");
            }

            var platformID = int.Parse(match.Groups["PlatformName"].Value, CultureInfo.InvariantCulture);
            var platformVersion = int.Parse(match.Groups["PlatformVersion"].Value, CultureInfo.InvariantCulture);               
            var firmwareID = int.Parse(match.Groups["FirmwareId"].Value, CultureInfo.InvariantCulture);
            var fittingBreakingVersion = int.Parse(match.Groups["FittingBreakingVersion"].Value, CultureInfo.InvariantCulture);
            var fittingCompatibleVersion = int.Parse(match.Groups["FittingCompatibleVersion"].Value, CultureInfo.InvariantCulture);

            return new FirmwareConfigurationVersion(platformID, platformVersion, firmwareID, fittingBreakingVersion, fittingCompatibleVersion);
        }

    }

    /// <summary>
    /// Orders FirmwarePlatform values by their underlying integers. Unknown on either side throws
    /// an ArgumentException, because it has no place in that order.
    /// </summary>
    public static class FirmwarePlatformExtensions
    {
        public static bool IsAtLeast(this FirmwarePlatform firmwarePlatform, FirmwarePlatform otherFirmwarePlatform)
        {
            if (firmwarePlatform == FirmwarePlatform.Unknown || otherFirmwarePlatform == FirmwarePlatform.Unknown)
            {
                throw new ArgumentException("Cannot determine relationship with an unknown platform");
            }

            return (int)firmwarePlatform >= (int)otherFirmwarePlatform;
        }

        public static bool IsAtMost(this FirmwarePlatform firmwarePlatform, FirmwarePlatform otherFirmwarePlatform)
        {
            if (firmwarePlatform == FirmwarePlatform.Unknown || otherFirmwarePlatform == FirmwarePlatform.Unknown)
            {
                throw new ArgumentException("Cannot determine relationship with an unknown platform");
            }

            return (int)firmwarePlatform <= (int)otherFirmwarePlatform;
        }

        /// <summary>
        /// Returns false for an Unknown subject instead of throwing, but Unknown bounds still
        /// throw. The bounds may come in either order: when the first is at least the last they are
        /// swapped, so IsBetween(p, a, b) equals IsBetween(p, b, a), and both ends are inclusive.
        /// </summary>
        public static bool IsBetween(this FirmwarePlatform firmwarePlatform, FirmwarePlatform firstFirmwarePlatform, FirmwarePlatform lastFirmwarePlatform)
        {
            if (firmwarePlatform == FirmwarePlatform.Unknown)
            {
                return false;
            }

            if (firstFirmwarePlatform == FirmwarePlatform.Unknown || lastFirmwarePlatform == FirmwarePlatform.Unknown)
            {
                throw new ArgumentException("Cannot determine relationship with an unknown platform");
            }

            if (firstFirmwarePlatform == lastFirmwarePlatform)
            {
                return firmwarePlatform == firstFirmwarePlatform;
            }

            if (firstFirmwarePlatform.IsAtLeast(lastFirmwarePlatform))
            {
                var temp = firstFirmwarePlatform;
                firstFirmwarePlatform = lastFirmwarePlatform;
                lastFirmwarePlatform = temp;
            }

            return firmwarePlatform.IsAtLeast(firstFirmwarePlatform) && firmwarePlatform.IsAtMost(lastFirmwarePlatform);
        }
    }


    
}
