/*
 * Supplies an indicator's warble tone frequencies as an integer array.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IIndicatorFrequency
    {
        int[] GetWarbleToneFrequencies();
    }
}
