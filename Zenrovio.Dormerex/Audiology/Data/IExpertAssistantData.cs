using System.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
    /// <summary>
    /// This interface is used to retrieve data from the database about
    /// Troubleshooting Guide (alias):  Expert Assistant
    /// </summary>
    public interface IExpertAssistantData
    {
        /// <summary>
        /// All three are keyed by family, style and circuit feature package except
        /// GetComplaintActions, which starts from a complaint ID.
        /// </summary>
        DataSet GetCategoriesAndComplaints(int productFamilyID, int styleID, int circuitFeaturePkgID);
        DataSet GetComplaintActions(int complaintStartID);
        DataSet GetProductComplaintMap(int productFamilyID, int styleID, int circuitFeaturePkgID);
    }
}
