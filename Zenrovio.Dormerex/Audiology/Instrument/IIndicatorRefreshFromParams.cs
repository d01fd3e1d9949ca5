/*
 * Resynchronizes the indicator with the given ID from its parameters.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IIndicatorRefreshFromParams
    {
        void SyncIndicatorWithParams(IndicatorID indicatorID);
    }
}
