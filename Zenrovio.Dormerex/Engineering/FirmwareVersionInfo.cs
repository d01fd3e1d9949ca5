using System;

namespace Zenrovio.Dormerex.Engineering
{
    /// <summary>
    /// A firmware version with what the firmware data says about it: name, highest version it can
    /// move to, binaural compatibility, and whether it is forcible and current for production.
    /// </summary>
    public class FirmwareVersionInfo : FirmwareVersion
    {
        public FirmwareVersionInfo(Version version, int group)
            : base(version, group)
        {
        }

        public string Name { get; set; }

        public Version MaxVersion { get; set; }

        public int BinauralCompatibilityVersion { get; set; }

        public bool ForcibleDownload { get; set; }

        public bool CurrentForProduction { get; set; }
    }
}
