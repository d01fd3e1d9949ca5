/*
 * Data-access contract that maps configuration values to an engineering instrument ID, and that ID
 * to a reader of fields.
 */
using System.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyAdapterData
    {
        int AudiologyConfigToEngineeringInstrumentID(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID);
        IDataReader EngineeringIDToIndentifyFields(int EngineeringInstrumentID);
    }
}
