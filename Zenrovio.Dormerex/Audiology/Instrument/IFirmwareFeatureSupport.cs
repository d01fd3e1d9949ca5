/*
 * Read-only flags telling callers which named firmware feature sets an instrument supports.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IFirmwareFeatureSupport
    {
        bool SupportsEvanstonFeatures { get; }
        bool SupportsFlorenceFeatures { get; }
        bool SupportsOrela2_5Features { get; }
        bool SupportsTatra1_2Features { get; }
    }
}
