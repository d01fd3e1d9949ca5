/*
 * Declares catalog reads that return IDataReader row sets. They range from whole-table loads to
 * lookups keyed by an ID from an earlier result: a platform, then its revisions, then the firmware
 * for a platform revision, then the firmware revisions. Each returned reader is IDisposable, so
 * callers close it when they are done.
 */
using System;
using System.Data;


namespace Zenrovio.Dormerex.Engineering.Data
{
    public interface IEngineeringDataServices
    {

        #region Common Loads
        IDataReader GetAllPlatforms();

        IDataReader GetAllShellCodes();

        IDataReader GetAllParts();

        IDataReader GetPartTypes();

        #endregion Common Loads

        #region Identity Based Loads

        IDataReader GetPlatformRevisions(int PlatformID);

        /// <summary>
        /// Platform and firmware revisions are passed as strings throughout this interface, unlike
        /// the int revisions used in
        /// IEngineeringBuilderData.IdentityFieldsToPlatformFirmwareRevisionID.
        /// </summary>
        IDataReader GetFirmwareByPlatform(int PlatformID, string PlatformRevision);

        IDataReader GetFirmwareRevisionsByPlatformFirmware(int PlatformID, string PlatformRevision, int FirmwareID);

        IDataReader GetModelRevisionsByFirmware(int FirmwareID, string FirmwareRevision);

        #endregion Identity Based Loads

        #region Hardware Configuration Bases Loads

        IDataReader GetPartsByPartType(int PartTypeID);

        IDataReader GetPartPackagesByPart(int PartID);

        IDataReader GetPartPackagesByPartType(int PartTypeID);

        #endregion Hardware Configuration Bases Loads

        #region Part Package Based Loads

        IDataReader GetPartsByPlatform(int PlatformID, string PlatformRevision);


        IDataReader GetPartsByPlatformAndFirmware(int PlatformID, string PlatformRevision, int FirmwareID,
                                                  string FirmwareRevision);

        #endregion Product/Part Based Loads

        #region Model Engineering Based Loads

        IDataReader GetPartPackagesByEngineeringInstrumentID(int EngineeringInstrumentID);
        IDataReader GetMainPartForPartPackage(int PackageId);
        IDataReader GetAssociatedPartsForPartPackage(int PackageId);

        IDataReader GetMeasurementSetsForPartPackage(int PackageId, int ModelRevision);

        IDataReader GetMeasurementsForMeasurementSet(int MeasurementSet);

        #endregion Model Bases Loads

        #region Lookup Loads


        IDataReader GetMeasurementTypes();

        IDataReader GetMeasurementUnits();

        #endregion Lookup Loads

        IDataReader GetAllModelRevisions();

        /// <summary>
        /// This is the only member that does not return a reader; DBVersion carries just Major and
        /// Minor.
        /// </summary>
        DBVersion GetDatabaseVersion();

    }
}
