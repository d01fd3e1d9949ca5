/*
 * Product selection contract over a catalog. Two queries come in pairs: one filtered by an int
 * array of audiology instrument group IDs, and a _ShowAll variant without that array. Results mix
 * IDataReader, DataTable, DataSet, int and List<Int32>. The readers are IDisposable and belong to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IProductSelectionData
    {
        IDataReader GetProductGroupsAndItems(int catalogID, int[] audInstGroupIDs);
        IDataReader GetProductGroupsAndItems_ShowAll(int catalogID);

        DataTable GetAllInstrumentsPerProductItem(int catalogID, int productItemID, int[] audInstGroupIDs);
        DataTable GetAllInstruments(int catalogID);
        DataTable GetAllInstrumentsPerProductItem_ShowAll(int catalogID, int productItemID);
        DataTable GetCircuitFeatureToCircuitFeaturePackageMap();
        IDataReader GetDesignGroupsPerSingleConfiguration(int productLineID, int productFamilyID, int styleID, int peakOutput, int gain, string slope, int circuitFeaturePackageID);
        IDataReader GetStandardFittingRange(FittingRangeRuleCategory fittingRangeCategory, int gain);
        IDataReader GetWarrantyDurations(int hearingInstrumentID);

        int GetProductLineID(LookupDataForProductLineID lookupData);

        List<Int32> GetAudiologyInstrumentGroupIDFromConfig(AudiologyInstrumentConfig config, int catalogID);

        DataTable GetMatricesByProduct(int productFamilyID, int styleID, int circuitFeaturePackage, int catalogID);

        /// <summary>
        /// This and GetAudiologyInstrumentIDFromConfig share a signature, so calling the wrong one
        /// still compiles.
        /// </summary>
        int GetHearingInstrumentIDFromConfig(Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig config);

        int GetAudiologyInstrumentIDFromConfig(Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig config);

        /// <summary>
        /// Unlike GetAudiologyInstrumentIDFromConfig, this signature runs the other way, from ID to
        /// config, and also needs a catalogID.
        /// </summary>
        AudiologyInstrumentConfig GetAudiologyInstrumentConfigFromAudiologyInstrumentID(int audiologyInstrumentID, int catalogID);

        DataSet GetFilterSectionsAndItems(int catalogID);

        DataTable GetProductInitialSelectionData(int catalogID, int[] audInstGroupIDs);
    }
}
