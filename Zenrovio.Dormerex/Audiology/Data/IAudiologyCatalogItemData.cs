/*
 * Contract for catalog item queries returned as DataSets: one looked up by configuration values
 * and a date, one by catalog item ID.
 */
using System;
using System.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyCatalogItemData
    {
        DataSet GetCatalogItem(int ProductLineIncludeID, int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, DateTime createdDate, int workOrderType);
        DataSet GetCatalogItemData(int CatalogItemID);
    }
}
