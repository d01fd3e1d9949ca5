/*
 * Turns a handle's comma-separated key=value text into a ProgrammerHandleInfo by regex lookups of
 * single properties. Remote handles take their type and name from host properties and yield a
 * RemoteProgrammerHandleInfo. The type string also sets the HiPro and wireless flags and, through
 * GetInvariantName, a fixed family name. A type that doesn't parse becomes Undefined rather than
 * failing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public static class ProgrammerHandleParser
    {
        public static ProgrammerHandleInfo ParseHandle(ProgrammerHandle handle)
        {
            return ParseHandle(handle.ToString());
        }

        public static ProgrammerHandleInfo ParseHandle(string handleString)
        {
            // Null or empty text gives null instead of an info object.
            if (string.IsNullOrEmpty(handleString))
                return null;

            var programmerType = ProgrammerType.Undefined;
            // Missing properties come back as an empty string, so Trim and Replace are safe here.
            var name = FindProgrammerProperty("Name", handleString).Trim();
            var serialNumber = FindProgrammerProperty("serialnumber", handleString);
            var comport = FindProgrammerProperty("comport", handleString).Replace(@"\\.\COM", ""); // Sometimes the com name is reported as "\\.\COM4"
            var status = FindProgrammerProperty("status", handleString); // Status only valid for remote programmer

            var type = FindProgrammerProperty("type", handleString); // Older CF2 Handles do not have type and only return the type
            // E.g. a bare CompactFlash2 string then becomes the type itself.
            if (string.IsNullOrEmpty(type))
                type = handleString;

            var isRemote = (type == "RemoteProgrammer");
            if (isRemote)
            {
                // Remote handles report the host's type and the customName in place of Type and
                // Name.
                type = FindProgrammerProperty("hostprogrammertype", handleString);
                name = FindProgrammerProperty("customName", handleString);
            }

            var isWireless = false;
            if (type == "USBWirelessProgrammer" || type == "BLEProgrammer" || type == "BLEDualProgrammer" || type == "CBProgrammer")
                isWireless = true;
            
            var isHiPro = (type == "HIPRO");

            var bIsHiPro2 = false;
            // A missing or non-boolean ishipro2 leaves the flag false.
            bool.TryParse(FindProgrammerProperty("ishipro2", handleString), out bIsHiPro2);

            try
            {
                // Parsed case-sensitively here, unlike in ProgrammerHandleFactory, and any failure
                // maps to Undefined.
                programmerType = (ProgrammerType)Enum.Parse(typeof(ProgrammerType), type);
            }
            catch (Exception)
            {
                programmerType = ProgrammerType.Undefined;
            }

            var invariantName = GetInvariantName(programmerType, name);
            if (isRemote)
                return new RemoteProgrammerHandleInfo(name, programmerType, invariantName, serialNumber, comport, handleString, isHiPro, bIsHiPro2, isWireless, isRemote, status);
            else
                return new ProgrammerHandleInfo(name, programmerType, invariantName, serialNumber, comport, handleString, isHiPro, bIsHiPro2, isWireless, isRemote);
        }

        public static string FindProgrammerProperty(string propertyName, string programmerHandle)
        {
            // Captures everything after name= up to the next comma, allowing spaces round '=';
            // e.g. comport in Type=HIPRO,comport=3 gives 3. The pattern is unanchored and
            // case-insensitive, so the leftmost key ending in the name matches, such as customName
            // for Name.
            var expression = new Regex(string.Format(CultureInfo.InvariantCulture, @"{0}\s*=\s*([^,]+)", propertyName), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            var match = expression.Match(programmerHandle);
            if (!match.Success)
                return String.Empty;
            return match.Groups[1].Value;
        }

        /// <summary>
        /// Maps each known type to a fixed family name; BLE handles whose name contains noahlink in
        /// any case get their own, and other types fall back to the enum name.
        /// </summary>
        private static string GetInvariantName(ProgrammerType programmerType, string name)
        {
            switch (programmerType)
            {
                case ProgrammerType.HIPRO:
                    return "HiPro";
                case ProgrammerType.Noahlink:
                    return "NOAHlink";
                case ProgrammerType.CompactFlash2:
                    return "PFSConnect";
                case ProgrammerType.USBWirelessProgrammer:
                    return "SurfLink";
                case ProgrammerType.SpeedPortProgrammer:
                    return "SpeedPort";
                case ProgrammerType.BLEProgrammer:
                    if (name.ToLowerInvariant().Contains("noahlink"))
                        return "Noahlink Wireless";
                    else
                        return "BLEProgrammer";
                default:
                    return programmerType.ToString();
            }
        }
    }
}
