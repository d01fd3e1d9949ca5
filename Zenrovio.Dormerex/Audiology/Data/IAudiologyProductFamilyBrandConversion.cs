/*
 * Contract returning remapped brand information as a DataTable; it takes both source and target
 * family and both old and new circuit feature package.
 */
using System.Data;

using Zenrovio.Dormerex.Audiology.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyProductFamilyBrandConversion
    {
        DataTable GetRemappedProductFamilyBrandInfo(int FromProductFamilyID, int ToProductFamilyID, int StyleID, int PeakOutput, int Gain, int CircuitFeaturePackage, int newCircuitFeaturePackage, int FromProductLineInclude);
    }
}
