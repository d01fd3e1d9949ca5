/*
 * Declares reads of model measurement sets, scalars, receiver IDs, gains and acoustic plumbing
 * items. They are keyed by engineering instrument ID, hardware configuration, part packages, or
 * the firmware, platform and model revision identity fields. Row sets come back as IDataReader,
 * lookups as int or double values, and plumbing items as typed objects.
 */
using System;
using System.Data;


namespace Zenrovio.Dormerex.Engineering.Data
{
    public interface IModelFactoryData
    {
        IDataReader GetScalars(int EngineeringInstrumentID);

        IDataReader GetModelMeasurementSets(int EngineeringInstrumentID);

        IDataReader GetModelMeasurementSetsByIndentifyFields(int FirmwareID, string FirmwareRevision, int PlatformID,
                                                             string PlatformRevision, int ModelRevisionID);

        /// <summary>
        /// The PartPackageIds array narrows the identity-based lookup to the listed part packages.
        /// </summary>
        IDataReader GetModelMeasurementSetsByIndentityLimitedByParts(int FirmwareID, string FirmwareRevision,
                                                                     int PlatformID,
                                                                     string PlatFormRevision, int ModelRevisionID,
                                                                     int[] PartPackageIds);

        IDataReader GetModelMeasurementSets_ElectricalUseCase(int FirmwareID,
                                                              string FirmwareRevision, int PlatformID,
                                                              string PlatformRevision, int ModelRevisionID);

        IDataReader GetModelMeasurementSets_ManufactoringUseCase(int EngineeringInstrumentID);

        /// <summary>
        /// Needs all seven fields, including the hardware configuration and feature package, to
        /// resolve one instrument ID; revisions are strings here.
        /// </summary>
        int GetEngineeringIDFromIdentityFields(int FirmwareID, string FirmwareRevision,
                                               int PlatformID, string PlatformRevision,
                                               int ModelRevisionID,
                                               int HardwareConfigurationId, int FirmwareFeaturePackageId);

        int GetFirmwareIDFromEngineeringInstrumentID(int EngineeringInstrumentID);

        int GetReceiverByInstrumentID(int EngineeringInstrument);

        IDataReader GetScalarsByIndentifyFields(int FirmwareID, string FirmwareRevision,
                                                int PlatformID, string PlatformRevision,
                                                int ModelRevisionID);

        IDataReader GetModelMeasurementSets_AcousticUseCase(int FirmwareID,
                                                            string FirmwareRevision, int PlatformID,
                                                            string PlatformRevision, int ModelRevisionID, int[] PartPackageIds);


        IDataReader GetModelMeasurementSetsByHardwareConfig(int HardwareConfiguration, int ModelRevision);

        IDataReader GetModelMeasurementSet(int SetID);

        int GetReceiverByHardwareConfigID(int HardwareConfiguration);

        /// <summary>
        /// The result is nullable, so a missing gain can be told apart from a gain of zero.
        /// </summary>
        double? GetPreAmpGainByInstrumentID(int engineeringInstrumentID);

        double? GetDecimationFilterGainByInstrumentID(int engineeringInstrumentID);

        int GetReceiverByPartPackages(int[] PartPackages);

        IDataReader GetAcousticPlumbingItemFilterData(int AcousticPlumbingItemID);

        /// <summary>
        /// Both plumbing item reads take an fwconfigString alongside the ID; the item ID also keys
        /// the filter data and the double array returned by GetAdrsParameters.
        /// </summary>
        AcousticPlumbingItem[] GetAvailableAcousticPlumbingItems(int EngineeringInstrumentID, string fwconfigString);

        AcousticPlumbingItem GetAcousticPlumbingItem(int AcousticPlumbingItemID, string fwconfigString);

        double[] GetAdrsParameters(int AcousticPlumbingItemID);
    }
}
