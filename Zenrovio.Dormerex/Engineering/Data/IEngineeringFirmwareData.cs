/*
 * Declares firmware queries keyed by engineering instrument or by firmware version: current
 * production firmware, firmware group, memory block images, version lists, and bootloader,
 * definition and platform versions. The obsolete overloads take separate major, minor and build
 * ints or a VersionInfoDTO and return arrays; their replacements take a FirmwareVersion and return
 * sequences. Passing a VersionInfoDTO binds to the obsolete overload, because an exact match wins
 * over the implicit conversion to FirmwareVersion. The Logic alias names the parent namespace that
 * holds FirmwareVersion and FirmwareVersionInfo.
 */
using System.Collections.Generic;
using Logic = Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.Engineering.Data
{
    public interface IEngineeringFirmwareData
    {
        int GetCurrentProductionFirmware(int EngineeringInstrumentID);

        /// <summary>
        ///  Gets the FIRMWARE_GROUP for a given instrument
        /// </summary>
        uint GetFirmwareGroup(int engineeringInstrumentId);

        /// <summary>
        /// Unlike the FirmwareVersion overload below it, this form carries no firmware group, only
        /// the three version numbers.
        /// </summary>
        [System.Obsolete("Use the overload taking a FirmwareVersion")]
        MemoryBlockDTO[] GetFirmwareImages(int EngineeringInstrumentID, int FirmwareMajorVersion,
                                           int FirmwareMinorVersion, int FirmwareBuildVersion, bool production);

        IEnumerable<MemoryBlockDTO> GetFirmwareImages(int EngineeringInstrumentID, Logic.FirmwareVersion firmwareVersion, bool production);

        [System.Obsolete("Use the overload taking a FirmwareVersion")]
        MemoryBlockDTO[] GetFirmwareImages(int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, bool production);

        IEnumerable<MemoryBlockDTO> GetFirmwareImages(Logic.FirmwareVersion firmwareVersion, bool production);

        /// <summary>
        /// The HybridLab variants mirror the GetFirmwareImages overloads, both with and without an
        /// instrument ID.
        /// </summary>
        [System.Obsolete("Use the overload taking a FirmwareVersion")]
        MemoryBlockDTO[] GetHybridLabFirmwareImages(int EngineeringInstrumentID, int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, bool production);

        IEnumerable<MemoryBlockDTO> GetHybridLabFirmwareImages(int EngineeringInstrumentID, Logic.FirmwareVersion firmwareVersion, bool production);

        [System.Obsolete("Use the overload taking a FirmwareVersion")]
        MemoryBlockDTO[] GetHybridLabFirmwareImages(int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, bool production);

        IEnumerable<MemoryBlockDTO> GetHybridLabFirmwareImages(Logic.FirmwareVersion firmwareVersion, bool production);

        [System.Obsolete("Use the overload taking a FirmwareVersion")]
        MemoryBlockDTO[] GetFirmwareImages(int EngineeringInstrumentID, int FirmwareMajorVersion,
                                           int FirmwareMinorVersion, int FirmwareBuildVersion,
                                           int memBlockImageTypeId, bool production);

        IEnumerable<MemoryBlockDTO> GetFirmwareImages(int EngineeringInstrumentID, Logic.FirmwareVersion firmwareVersion,
                                           int memBlockImageTypeId, bool production);

        /// <summary>
        /// Here production comes before memBlockImageTypeId, the reverse of the instrument overload
        /// above. Putting the image type last, as in (major, minor, build, type, production),
        /// instead matches the five-argument overload and binds major as the instrument ID.
        /// </summary>
        [System.Obsolete("Use the overload taking a FirmwareVersion object")]
        MemoryBlockDTO[] GetFirmwareImages(int FirmwareMajorVersion,
                                              int FirmwareMinorVersion, int FirmwareBuildVersion, bool production,
                                              int memBlockImageTypeId);

        /// <summary>
        /// The FirmwareVersion form keeps the same order, production and then memBlockImageTypeId,
        /// while the instrument form above takes the image type first.
        /// </summary>
        IEnumerable<MemoryBlockDTO> GetFirmwareImages(Logic.FirmwareVersion firmwareVersion, bool production, int memBlockImageTypeId);

        IEnumerable<Logic.FirmwareVersionInfo> GetFirmwareVersions(int EngineeringInstrumentID);

        /// <summary>
        /// The breaking and compatible versions match the two fields of the
        /// FirmwareDefinitionVersionDTO returned by GetFirmwareDefinitionVersion.
        /// </summary>
        IEnumerable<Logic.FirmwareVersion> GetFirmwareVersionsByFirmwareConfig(int platformId, int platformVersion, int firmwareId, int fittingBreakingVersion, int fittingCompatibleVersion);

        /// <summary>
        /// Gets the bootloader firmware version.
        /// </summary>
        [System.Obsolete("Use the overload that takes a FirmwareVersion and returns System.Version")]
        VersionInfoDTO FirmwareBootLoaderVersion(VersionInfoDTO firmware, bool production);

        /// <summary>
        /// Gets the bootloader firmware version.
        /// </summary>
        System.Version FirmwareBootLoaderVersion(Logic.FirmwareVersion firmware, bool production);

        /// <summary>
        /// Gets the firmware definition versions.
        /// </summary>
        [System.Obsolete("Use the overload that takes a FirmwareVersion")]
        FirmwareDefinitionVersionDTO GetFirmwareDefinitionVersion(VersionInfoDTO firmwareVersion);
        /// <summary>
        /// Gets the firmware definition versions.
        /// </summary>
        FirmwareDefinitionVersionDTO GetFirmwareDefinitionVersion(Logic.FirmwareVersion firmwareVersion);

        /// <summary>
        /// Gets the platform for a given firmware.
        /// </summary>
        [System.Obsolete("Use the overload that takes a FirmwareVersion")]
        PlatformVersionDTO GetPlatformForFirmware(VersionInfoDTO firmwareVersion);
        /// <summary>
        /// Gets the platform for a given firmware.
        /// </summary>
        PlatformVersionDTO GetPlatformForFirmware(Logic.FirmwareVersion firmwareVersion);
        /// <summary>
        /// Keyed by a single revision int instead of a version object, and returns the same
        /// platform, platform revision and firmware version IDs.
        /// </summary>
        PlatformVersionDTO GetPlatformForFirmwareRevision(int firmwareRevision);
    }
}
