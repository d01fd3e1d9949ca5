/*
 * Shell code lookup by Style; it extends this namespace's IGenericData, so implementers also
 * provide Initialize(string).
 */
using System.Data;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyTargetGenerationData : IGenericData
    {
        IDataReader GetShellCode(Style style);
    }
}
