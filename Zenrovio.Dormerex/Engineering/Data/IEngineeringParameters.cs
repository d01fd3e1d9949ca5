/*
 * Declares reads of basic and feature parameter sets as strings. They are keyed either by
 * engineering instrument ID, optionally with a version, or by firmware and platform identity
 * fields with string revisions. The feature form keyed by identity fields also needs a feature
 * package ID.
 */
using System;


namespace Zenrovio.Dormerex.Engineering.Data
{
    public interface IEngineeringParameters
    {
        #region Basic/Standard Parameters

        string GetBasicParameterSet(int EngineeringInstrumentID);

        string GetBasicParameterSet(int EngineeringInstrumentID, int Version);

        #endregion Basic/Standard Parameters

        #region Feature Parameters

        string GetFeatureParameterSet(int EngineeringInstrumentID);

        string GetFeatureParameterSet(int EngineeringInstrumentID, int Version);

        #endregion Feature Parameters

        string GetBasicParameterSet(int FirmwareID, string FirmwareRevision, int PlatformID, string PlatformRevision);

        string GetFeatureParameterSet(int FirmwareID, string FirmwareRevision, int PlatformID, string PlatformRevision, int FirmwareFeaturePackageID);
    }
}
