/*
 * Instrument builder contract: circuit features by package as a reader and, for one
 * AudiologyInstrumentConfig, either its configuration reader or an error string.
 */
using System.Data;

using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface ILassenInstrumentBuilderData
    {
        IDataReader GetCircuitFeaturesByPackage(int circuitFeatureID);
        IDataReader GetHearingInstrumentConfig(AudiologyInstrumentConfig audiologyInstrumentConfig);
        string GetInstrumentConfigError(AudiologyInstrumentConfig audiologyInstrumentConfig);
    }
}
