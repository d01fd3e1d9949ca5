using System;
using System.Xml;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Manufacturer data area read during wireless discovery, with XML round trip for undo.
    /// </summary>
    public interface IWirelessDiscoveryMda : IManufacturerDataArea
    {
        /// <summary>
        /// Serializes the MDA into the given writer
        /// </summary>
        /// <param name="writer">Undo context writer object</param>
        void WriteXmlForUndo(XmlWriter writer);

        /// <summary>
        /// Deserializes xml in the given reader into the MDA
        /// </summary>
        /// <param name="reader">Undo context reader object</param>
        void DeserializeIntoForUndo(XmlReader reader);

        /// <summary>
        /// Major version of the MDA structure
        /// </summary>
        int Version { get; set; }

        /// <summary>
        /// Hearing instrument product line
        /// </summary>
        int ProductLineId { get; set; }

        /// <summary>
        /// Matrix PO setting of the device
        /// </summary>
        int MatrixPeakOutput { get; set; }

        /// <summary>
        /// Matrix Gain setting of the device
        /// </summary>
        int MatrixGain { get; set; }

        /// <summary>
        /// Matrix Slope setting of the device
        /// </summary>
        string MatrixSlope { get; set; }

        /// <summary>
        /// Hearing instrument style consisting of a grouping of physical attributes.
        /// </summary>
        int StyleId { get; set; }

        /// <summary>
        /// Length of the device Serial Number
        /// </summary>
        int SerialNumberLength { get; set; }

        /// <summary>
        /// Hearing instrument serial number string
        /// </summary>
        string SerialNumber { get; set; }

        /// <summary>
        /// Hearing instrument Product family that maps to the default part number.
        /// </summary>
        int ProductFamilyId { get; set; }

        /// <summary>
        /// Hearing instrument design group.
        /// </summary>
        int DesignGroupId { get; set; }

        /// <summary>
        /// Hearing instrument circuit feature package grouping of circuit elements
        /// </summary>
        int CircuitFeaturePackageId { get; set; }

        /// <summary>
        /// Physical device side
        /// </summary>
        Side Side { get; set; }

        /// <summary>
        /// hearing instrument fw major version
        /// </summary>
        int FirmwareVersionMajor { get; set; }
        
        /// <summary>
        /// hearing instrumen fw minor version
        /// </summary>
        int FirmwareVersionMinor { get; set; }
        
        /// <summary>
        /// hearing instrucment fw build version
        /// </summary>
        int FirmwareVersionBuild { get; set; }

        /// <summary>
        /// hearing instrumen fw revision number
        /// </summary>
        int FirmwareVersionRevision { get; set; }

        /// <summary>
        /// Customer name
        /// </summary>
        string CustomerName { get; set; }

        /// <summary>
        /// ShowAutoPath UI
        /// </summary>
        int ShowAutoPathUI { get; set; }

        /// <summary>
        /// Fitting formula stored in the data area.
        /// </summary>
        int FittingFormulaID { get; set; }

        /// <summary>
        /// starcom address for binaural discovery, needs to be 6 per protocol so its chars 7-12
        /// </summary>
        string PairStarcomAddress { get; set; }

        /// <summary>
        /// TRUE if this instrument is being fitted with FFU
        /// </summary>
        bool FFUInProgress { get; set; }

        /// <summary>
        /// Firmware identity and fitting compatibility values, read together with the firmware
        /// version fields above.
        /// </summary>
        int FirmwareID { get; set; }

        int FittingBreakingVersion { get; set; }

        int FittingCompatibleVersion { get; set; }

        int PlatformID { get; set; }

        int PlatformVersion { get; set; }

        /// <summary>
        /// Read-only values derived from the data area rather than set by callers.
        /// </summary>
        bool AllowedToBeReadByAnyZenrovioInspire { get; }

        string DeviceID { get; }

        int AppId { get; }

        /// <summary>
        /// Tells whether the device is a CROS or BiCROS transmitter.
        /// </summary>
        CrosBiCrosDeviceType CrosBiCrosDeviceType { get; }

        /// <summary>
        /// Flag set during loadSettings
        /// </summary>
        bool IsResetSettingsInProgress { get; set; }

        /// <summary>
        /// Flag indicating that the device is 'owned' by the Zenrovio branded AI.  Determined at 
        /// load time and timestamp comparison of firmware compile time to a configured branding
        /// date.
        /// </summary>
        bool IsBrandedBySuite { get; set; }

        /// <summary>
        /// DWA specific function to determine when no touch connectivity setting is set
        /// </summary>
        bool IsBluetooth { get; }
    }
}
