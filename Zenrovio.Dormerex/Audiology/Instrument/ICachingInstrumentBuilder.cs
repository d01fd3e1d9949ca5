/*
 * An instrument builder with a settable switch for parameter caching.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface ICachingInstrumentBuilder : IInstrumentBuilder
    {
        bool UseParameterCaching { get; set; }
    }
}
