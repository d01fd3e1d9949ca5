using System;
using System.Xml.Linq;

namespace Zenrovio.Dormerex.Engineering.Firmware.Specification
{
    /// <summary>
    /// A firmware configuration as the configurations file lists it, with the files that define
    /// and build it: parameter definitions (base, private, wireless, monitor), the firmware image
    /// and its verify and REM variants, and the FBC initialization extension. Files are named
    /// relative to the engineering SDK configuration folder.
    /// </summary>
    public class FirmwareConfigFileEntry : FirmwareConfig
    {
        public string ParameterDefinitionFile { get; set; }

        public string ParameterPrivateDefinitionFile { get; set; }

        public string WirelessParameterDefinitionFile { get; set; }

        public string MonitorDefinitions { get; set; }

        public string FirmwareFilename { get; set; }

        public string VerifyFirmware { get; set; }

        public string REMFirmware { get; set; }

        /// <summary>
        /// The definition file that adds the FBC initialization blocks (FBCInitData ...) to the
        /// configuration's definition.
        /// </summary>
        public string FirmwareDefinitionExtension { get; set; }

        /// <summary>
        /// Reads an entry from a FirmwareConfig element of the configurations file; attributes
        /// that are missing leave their file null.
        /// </summary>
        internal static FirmwareConfigFileEntry FromElement(XElement element)
        {
            FirmwareConfigFileEntry entry = new FirmwareConfigFileEntry();
            entry.ReadFrom(element);
            entry.FirmwareDatabaseVersion = ReadInt(element, "FirmwareDatabaseVersion", 0);
            entry.ParameterDefinitionFile = (string)element.Attribute("ParameterDefinitionFile");
            entry.ParameterPrivateDefinitionFile = (string)element.Attribute("ParameterPrivateDefinitionFile");
            entry.WirelessParameterDefinitionFile = (string)element.Attribute("WirelessParameterDefinitionFile");
            entry.MonitorDefinitions = (string)element.Attribute("MonitorDefinitions");
            entry.FirmwareFilename = (string)element.Attribute("FirmwareFilename");
            entry.VerifyFirmware = (string)element.Attribute("VerifyFirmware");
            entry.REMFirmware = (string)element.Attribute("REMFirmware");
            entry.FirmwareDefinitionExtension = (string)element.Attribute("FirmwareDefinitionExtension");
            return entry;
        }
    }
}
