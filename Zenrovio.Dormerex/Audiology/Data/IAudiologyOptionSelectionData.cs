/*
 * Option lookup contract whose results mix IDataReader, DataSet, DataTable, string and int. It
 * extends this namespace's IGenericData, so implementers also provide Initialize(string). That
 * interface is a different type from the Zenrovio.Framework.Data.IGenericData that
 * ProductCatalogDatabaseAccess.CreateClass checks.
 */
using System;
using System.Data;
using System.Data.Common;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Data
{
    /// <summary>
    /// This interface is used to retrieve data from the database about 
    /// audiology options such as Option information, Option images, circuit feature(s), etc.
    /// </summary>
    public interface IAudiologyOptionSelectionData : IGenericData
    {
        IDataReader GetSingleOption(int optionID);

        /// <summary>
        /// The last two parameters are both int, so swapping workOrderType and remakeGroupIDToUnion
        /// still compiles.
        /// </summary>
        DataSet GetOptionSelectionData(int catalogItemID, int designGroupID, DateTime createdDate, bool includeInternalUseOptions, int workOrderType, int remakeGroupIDToUnion);

        IDataReader GetOptionBase64Image(int optionID);

        DataTable GetOptionPropertyImages(string optionValueIDs);

        IDataReader GetCircuitFeaturesWithinCircuitFeaturePackage(int circuitFeaturePackageID);

        IDataReader GetOptionsForGroup(int groupID);

        IDataReader GetOptionByOptionAbbreviation(String optionAbbreviation);

        IDataReader GetAllOptions();

        DataTable SortListOfOptions(String commaSeparatedListOfAbbreviations);

        string GetPartNumber(AudiologyInstrumentConfig aiConfig, int caseColorOptionID);

        /// <summary>
        /// Takes its IDs as one String, while GetCircuitFeaturePackageIDFromCircuitFeatureIDs below
        /// takes an int array.
        /// </summary>
        IDataReader GetCircuitFeatureIDsFromOptionIDs(String commaSeparatedOptionIDList);

        IDataReader GetCircuitFeaturePackageIDFromCircuitFeatureIDs(int[] circuitFeatureIDs);

        int TranslateCircuitFeaturePackageFromOptionLookup(int productFamilyID, int styleID, int mappedCircuitFeaturePackageID);

        DataSet GetDefaultOptions(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope);
    }
}
