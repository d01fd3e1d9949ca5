/*
 * Adds the average tinnitus stimulus level to the version 2 memory log.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IDataLogMemoryV3 : IDataLogMemoryV2
    {
        double AverageTinnitusStimulusLevel { get; }
    }
}
