/*
 * Holds a firmware version in two shapes and parses, prints, orders and serializes it. Parse
 * splits on dots and picks a constructor by token count, and ToString writes the same shape back,
 * so a version made by Parse or a constructor prints and parses again to an equal value. Equals
 * and CompareTo work part by part, and the null Milestone and Revision of the three-part form
 * decide both the ordering and FirmwarePlatform. For XML only the String attribute is stored; its
 * setter parses the text and copies every part into this instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace evlaLio.Logic
{
    /// <summary>
    /// Either Platform.Program.Milestone.Revision[.Build] or a three-part Platform.Program.Build
    /// with no milestone or revision.
    /// </summary>
    [Serializable]
    public sealed class FirmwareVersion : IEquatable<FirmwareVersion>, IComparable<FirmwareVersion>
    {
        public FirmwareVersion(int platform, int program, int milestone, int revision)
        {
            Platform = platform;
            Program = program;
            Milestone = milestone;
            Revision = revision;
            Build = 0;
        }

        public FirmwareVersion(int platform, int program, int milestone, int revision, int build)
        {
            Platform = platform;
            Program = program;
            Milestone = milestone;
            Revision = revision;
            Build = build;
        }

        /// <summary>
        /// Milestone and Revision stay null, which marks the three-part form.
        /// </summary>
        public FirmwareVersion(int major, int minor, int build)
        {
            Platform = major;
            Program = minor;
            Build = build;
        }

        /// <summary>
        /// Leaves every part at its default, zeros with Milestone and Revision null, which is the
        /// three-part form 0.0.0 until the String setter fills it.
        /// </summary>
        private FirmwareVersion()
        {            
        }

        /// <summary>
        /// Only the String attribute is serialized; these parts are skipped by XmlSerializer and
        /// restored through that setter.
        /// </summary>
        [XmlIgnore]
        public int Platform
        {
            get;
            set;
        }

        [XmlIgnore]
        public int Program
        {
            get;
            set;
        }

        /// <summary>
        /// Null here and in Revision marks the three-part form, which FirmwarePlatform, CompareTo
        /// and ToString each treat apart.
        /// </summary>
        [XmlIgnore]
        public int? Milestone
        {
            get;
            set;
        }

        [XmlIgnore]
        public int? Revision
        {
            get;
            set;
        }

        [XmlIgnore]
        public int Build
        {
            get;
            set;
        }

        [XmlAttribute]
        public string String
        {
        	get { return this.ToString();  }
            set 
	        {
		       // Parse runs before any field is assigned, so a malformed value throws and leaves
		       // this object as it was.
		       var version = FirmwareVersion.Parse(value);
                Platform = version.Platform;
                Program = version.Program;
                Milestone = version.Milestone;
                Revision = version.Revision;
                Build = version.Build;
	        }
        }

        public FirmwarePlatform FirmwarePlatform {
            get {
                // The three-part form, with no milestone or revision, is always treated as Roxo
                // whatever Platform holds.
                if (this.Milestone == null && this.Revision == null) {
                    return FirmwarePlatform.Roxo;
                }

                // Platform codes 1 to 5 map to named platforms; 0, negative codes or codes above 5
                // give Unknown.
                switch (Platform)
                {
                    case 1:
                        return FirmwarePlatform.Mersenne;
                    case 2:
                        return FirmwarePlatform.Marconi;
                    case 3:
                        return FirmwarePlatform.Morse;
                    case 4:
                        return FirmwarePlatform.Tesla;
                    case 5:
                        return FirmwarePlatform.Turing;
                    default:
                        return FirmwarePlatform.Unknown;
                }
            }
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as FirmwareVersion);
        }

        public bool Equals(FirmwareVersion other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            
            // Nullable parts use lifted equality, so null equals null but not 0: three-part 1.2.3
            // differs from 1.2.0.0.3 even though Build is 3 in both.
            if (Platform == other.Platform
                && Program == other.Program
                && Milestone == other.Milestone
                && Revision == other.Revision
                && Build == other.Build)
            {
                return true;
            }

            return false;
        }

        public int CompareTo(FirmwareVersion other)
        {
            // Any version sorts after null.
            if (other == null)
            {
                return 1;
            }

            int result;

            result = Platform.CompareTo(other.Platform);
            if (result != 0)
            {
                return result;
            }

            result = Program.CompareTo(other.Program);

            if (result != 0)
            {
                return result;
            }

            // A version missing Milestone or Revision sorts before one that has it; when both
            // sides have them they are compared before Build.
            if (Milestone.HasValue != other.Milestone.HasValue)
            {
                return Milestone.HasValue ? 1 : -1;
            }

            if (Milestone != null && other.Milestone != null)
            {
                result = Milestone.Value.CompareTo(other.Milestone.Value);
                if (result != 0)
                {
                    return result;
                }
            }

            // Reached only when the milestones match or both are missing; having a revision then
            // decides the order the same way.
            if (Revision.HasValue != other.Revision.HasValue)
            {
                return Revision.HasValue ? 1 : -1;
            }

            if (Revision != null && other.Revision != null)
            {
                result = Revision.Value.CompareTo(other.Revision.Value);
                if (result != 0)
                {
                    return result;
                }
            }

            result = Build.CompareTo(other.Build);
            return result;
        }

        public override int GetHashCode()
        {
            // Shifted fields may overlap, which only makes hash collisions likelier; equal
            // versions still hash alike.
            return (Platform << 28) ^ (Program << 20) ^ ((Milestone ?? 0) << 16) ^ ((Revision ?? 0) << 8) ^ (Build);
        }

        public override string ToString()
        {
            var builder = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Platform, Program));
            // With milestone and revision present, Build is written only when it is not zero, so
            // a four-part version still prints as four parts.
            if (Milestone != null && Revision != null)
            {
                builder.AppendFormat(".{0}.{1}", Milestone, Revision);
                if (Build != 0)
                {
                    builder.AppendFormat(".{0}", Build);
                }
            }
            else
            {
                // Three-part form: new FirmwareVersion(1, 2, 3) prints 1.2.3; a version with only
                // one of Milestone or Revision set through the properties also lands here and
                // prints without it.
                builder.AppendFormat(".{0}", Build);
            }

            return builder.ToString();
        }


        public static FirmwareVersion Parse(string version)
        {
            // Attempt to parse version string into integers
            string[] words = version.Split('.');

            int[] parts;
            // int.Parse accepts surrounding whitespace and a leading sign, so tokens like "-1"
            // pass; a token beyond int range raises OverflowException, which this catch does not
            // turn into ArgumentException.
            try
            {
                // Any token that is not numeric, including an empty one from "1..2", turns into an
                // ArgumentException.
                parts = words.Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            }
            catch (FormatException)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Incorrect FirmwareVersion format {0}. Use numeric values in the format \"Platform.Program[.Milestone[.Revision]].Build\"", version));
            }

            // The version string must have either 3, 4, or 5 tokens
            switch (parts.Length)
            {
                case 5:
                    return new FirmwareVersion(parts[0], parts[1], parts[2], parts[3], parts[4]);
                // Four tokens fill Milestone and Revision and leave Build 0; three tokens give the
                // three-part form with no milestone or revision.
                case 4:
                    return new FirmwareVersion(parts[0], parts[1], parts[2], parts[3]);
                case 3:
                    return new FirmwareVersion(parts[0], parts[1], parts[2]);
            }

            // Token counts of 1, 2 or more than 5 end here, such as "1.2" or "1.2.3.4.5.6".
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Incorrect FirmwareVersion format {0}. Use numeric values in the format \"Platform.Program[.Milestone[.Revision]].Build\"", version));

        }
    }
}
