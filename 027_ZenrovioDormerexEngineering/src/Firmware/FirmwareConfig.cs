using System;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Identifies the firmware of an instrument: platform and its version, firmware id and the
    /// fitting breaking and compatible versions.
    /// </summary>
    public class FirmwareConfig
    {
        public int PlatformID { get; set; }

        public int PlatformVersion { get; set; }

        public int FirmwareID { get; set; }

        public int FittingBreakingVersion { get; set; }

        public int FittingCompatibleVersion { get; set; }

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

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}.{4}",
                PlatformID, PlatformVersion, FirmwareID, FittingBreakingVersion, FittingCompatibleVersion);
        }
    }
}
