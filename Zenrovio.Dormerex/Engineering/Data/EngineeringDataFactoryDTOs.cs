/*
 * Plain value structs that carry firmware, memory block, platform and database version data
 * between data access code and its callers. The two obsolete structs convert to FirmwareVersion
 * and FirmwareVersionInfo, building a three-part System.Version from Major, Minor and Build.
 */
using System;

namespace Zenrovio.Dormerex.Engineering.Data
{
    [Obsolete("Use FirmwareVersion instead")]
    public struct VersionInfoDTO
    {
        public int FirmwareGroup;
        public int Major;
        public int Minor;
        public int Build;

        public static implicit operator FirmwareVersion(VersionInfoDTO dto)
        {
            return new FirmwareVersion(
                new Version(dto.Major, dto.Minor, dto.Build),
                dto.FirmwareGroup);
        }

        /// <summary>
        /// The conversion is explicit because FirmwareGroup is dropped; Version throws
        /// ArgumentOutOfRangeException if any part is negative.
        /// </summary>
        public static explicit operator Version(VersionInfoDTO dto)
        {
            return new Version(dto.Major, dto.Minor, dto.Build);
        }
    }

    [Obsolete("Use FirmwareVersionInfo instead")]
    public struct FirmwareInfoDTO
    {
        public VersionInfoDTO FirmwareVersion; 
        public VersionInfoDTO MaxVersion;
        public bool CurrentForProduction;
        public string Name;
        public int BinauralCompatibilityVersion;
        public bool ForcibleDownload;
        public int FirmwareGroup;

        /// <summary>
        /// The group comes from FirmwareVersion.FirmwareGroup. Neither this struct's own
        /// FirmwareGroup field nor MaxVersion's group is read here.
        /// </summary>
        public static implicit operator FirmwareVersionInfo(FirmwareInfoDTO dto)
        {
            return new FirmwareVersionInfo(
                new Version(dto.FirmwareVersion.Major, dto.FirmwareVersion.Minor, dto.FirmwareVersion.Build),
                dto.FirmwareVersion.FirmwareGroup)
                {
                    BinauralCompatibilityVersion = dto.BinauralCompatibilityVersion,
                    CurrentForProduction = dto.CurrentForProduction,
                    ForcibleDownload = dto.ForcibleDownload,
                    MaxVersion = new Version(dto.MaxVersion.Major, dto.MaxVersion.Minor, dto.MaxVersion.Build),
                    Name = dto.Name
                }; ;
        }
    }

    public struct MemoryBlockDTO
    {
        public int FirmwareProgramID;
        public string MemoryType;
        public int address;
        public int length;
        /// <summary>
        /// This field is an array reference, so copying the struct shares one byte buffer between
        /// the copies.
        /// </summary>
        public byte[] data;
        public int wordlength;
    }

    public struct DBVersion
    {
        public int Major;
        public int Minor;
    }

    public struct PlatformVersionDTO
    {
        public int PlatformID;
        public int PlatformRevisionID;
        public int FirmwareVersionID;
    }

    public struct FirmwareDefinitionVersionDTO
    {
        public int BreakingVersion;
        public int CompatibleVersion;
    }
}
