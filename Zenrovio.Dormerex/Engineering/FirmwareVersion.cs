using System;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering
{
    /// <summary>
    /// A firmware version (major.minor.build.revision) within a firmware build instrument group.
    /// Parts missing from the version (build, revision) read as -1, as in System.Version; a group
    /// of -1 or 0 means no group is known.
    /// </summary>
    public class FirmwareVersion
    {
        private readonly Version _version;
        private readonly int _group;

        public FirmwareVersion(Version version, int group)
        {
            _version = version;
            _group = group;
        }

        public int Major
        {
            get { return _version.Major; }
        }

        public int Minor
        {
            get { return _version.Minor; }
        }

        public int Build
        {
            get { return _version.Build; }
        }

        public int Revision
        {
            get { return _version.Revision; }
        }

        public int Group
        {
            get { return _group; }
        }

        /// <summary>
        /// The version followed by its group, e.g. "5.1.11.4 (group 3)".
        /// </summary>
        public string ToStringWithGroup()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} (group {1})", _version, _group);
        }

        public override string ToString()
        {
            return _version.ToString();
        }

        public static explicit operator Version(FirmwareVersion firmwareVersion)
        {
            return (Version)firmwareVersion._version.Clone();
        }

        /// <summary>
        /// Orders by version number alone; the group is not compared.
        /// </summary>
        public static bool operator >(FirmwareVersion left, FirmwareVersion right)
        {
            return left._version > right._version;
        }

        public static bool operator <(FirmwareVersion left, FirmwareVersion right)
        {
            return left._version < right._version;
        }
    }
}
