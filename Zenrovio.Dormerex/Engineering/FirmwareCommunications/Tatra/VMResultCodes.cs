namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    /// <summary>
    /// Codes are sparse: 0x02 and the values from 0x05 to 0x0C are not defined, so an unknown
    /// result should not be cast and treated as valid.
    /// </summary>
    public enum VMResultCodes
    {
        VMRC_OK = 0x00,
        VMRC_BootloaderChecksumInvalid = 0x01,    // boot loader checksum is invalid
                                                           // (this would include the 2-word header at the start)
        VMRC_SDAChecksumInvalid = 0x03,    // self-diagnostics application checksum is invalid
        VMRC_FATChecksumInvalid = 0x04,    // factory test application checksum is invalid
        VMRC_FirmwareChecksumInvalid = 0x09,    // firmware application checksum is invalid
        VMRC_EndOfAppMarkerMissing = 0x0D,    // marker placed at end of all application data not present
    }
}
