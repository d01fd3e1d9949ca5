/*
 * Declares lookups that relate an engineering instrument ID, the firmware and platform identity
 * fields, hardware configurations, parts, shell codes and firmware feature packages. Row sets come
 * back as IDataReader and single keys as int. Results with several values come back through ref
 * parameters, with a bool result.
 */
using System;
using System.Data;
using Zenrovio.Framework.Data;

namespace Zenrovio.Dormerex.Engineering.Data
{
    public interface IEngineeringBuilderData
    {
        /// <summary>
        /// Revisions are ints here, while IdentifyFieldsToPlatform takes and returns them as
        /// strings.
        /// </summary>
        int IdentityFieldsToPlatformFirmwareRevisionID(int FirmwareID, int FirmwareRevision, int PlatformID, int PlatformRevision);
        int EngineeringInstrumentIDToPlatformFirmwareRevisionID(int EngineeringInstrumentID, int PlatformRevisionId);
        bool EngineeringIDToIdentityFields(int EngineeringInstrumentID, ref int FirmwareID, ref int FirmwareRevision, ref int PlatformID, ref int ModelRevisionID, ref int HardwareConfigurationID);

        // Part related
        bool IdentifyFieldsToPlatform(int PartPackageID, int FirmwareID, string FirmwareRevision, ref int PlatformID, ref string PlatformRevision);

        IDataReader GetPartsByHardwareConfigID(int HardwareConfiguration);

        IDataReader GetPartsByInstrumentID(int EngineeringInstrument);

        // Product related
        ShellCode LocateShellCode(int EngineeringInstrumentID);

        ShellCode LocateShellCodeByHardwareConfiguration(int HardwareConfigurationID);

        // Feature related
        IDataReader GetFirmwareFeatures(int EngineeringInstrumentID);

        int GetFirmwareFeaturePackage(int EngineeringInstrumentID);

        IDataReader GetFirmwareFeaturesByPackageId(int FirmwareFeaturePackageID);

        /// <summary>
        /// Takes the four identity fields plus two arrays of feature IDs, one for each array name.
        /// </summary>
        int GetNewFirmwareFeaturePackageID(int FirmwareID, int FirmwareRevision, int PlatformID, int PlatformRevision,
                                           int[] HaveFeatures, int[] DontHaveFeatures);

        int GetFirmwareMemoryCount(int FirmwareID, int FirmwareRevision, int PlatformID, int PlatformRevision);
    }
}
