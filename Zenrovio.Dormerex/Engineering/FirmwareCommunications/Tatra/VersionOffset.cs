/*
 * Offsets 0 to 5 of the version fields, where the last two are named VersionLength and
 * CapabilitiesLength.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public enum VersionOffset
    {
        PlatformID = 0,
        PlatformVersionFirmwareID = 1,
        FirmwareBreakingVersion = 2,
        FirmwareCompatibleVersion = 3,
        VersionLength = 4,
        CapabilitiesLength = 5,
    }
}
