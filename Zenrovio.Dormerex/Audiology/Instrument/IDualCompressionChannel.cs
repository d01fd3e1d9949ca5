
/*
 * A channel extension adding an average fine tuning adjustment, a transition compression ratio and
 * a compression threshold.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IDualCompressionChannel : IChannel
    {
        IFineTuningAdjustment AverageFineTuningAdjustment { get; }
        double TransitionCompressionRatio { get; }

        double CompressionThreshold { get; }
    }
}
