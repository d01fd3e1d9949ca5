/*
 * Naming and picture lookup contract; every method returns an IDataReader, which is IDisposable,
 * so callers own and dispose each one.
 */
using System.Data;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyNamingData
    {
        IDataReader LookupCircuitFeaturesForOnePackage(int circuitFeaturePackageID);
        IDataReader LookupMasterProductLineForProductLineInclude(int productLineIncludeID);
        IDataReader LookupUntranslatedCatalogNameForProductLineInclude(int productLineIncludeID);
        IDataReader LookupUntranslatedCatalogNameForCatalogID(int catalogID);
        IDataReader LookupDesignGroupName(int designGroupID);
        IDataReader LookupProductFamilyName(int productFamilyID);
		/// <summary>
		/// Parameter order differs from the other configuration-based methods: style comes after
		/// slope and productLine is last. Since all but slope are int, a misordered call still
		/// compiles.
		/// </summary>
		IDataReader LookupPowerRating(int productFamilyID, int peakOutput, int gain, string slope, int style, int productLine);

        IDataReader GetHearingInstrumentPictureLarge(AudiologyInstrumentConfig config, int hearingInstrumentID, int designGroupID, int circuitFeaturePackageID, Side sideOfImage);
        IDataReader GetHearingInstrumentPictureSmall(AudiologyInstrumentConfig config, int hearingInstrumentID, int designGroupID, int circuitFeaturePackageID, Side sideOfImage);

        IDataReader GetEarmoldPictureData(int productFamily, int style, Side sideOfImage);
        /// <summary>
        /// Overload taking one int; a call with a single int argument binds here, not to the
        /// three-argument form.
        /// </summary>
        IDataReader GetEarmoldPictureData(int optionKey);
    }
}
