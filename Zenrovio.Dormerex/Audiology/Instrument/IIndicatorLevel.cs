/*
 * Recomputes the tone levels for one indicator, selected by its ID.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IIndicatorLevel
    {
        void CalculateToneLevels(IndicatorID indicatorId);
    }
}
