/*
 * Single-method contract returning memory environment offsets as a DataSet for a family,
 * environment and style.
 */
using System.Data;

using Zenrovio.Dormerex.Audiology.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyMemoryEnvironmentData
    {
        DataSet GetMemoryEnvironmentOffsets(int productFamilyID, int environmentID, int styleID);
    }
}
