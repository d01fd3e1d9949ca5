/*
 * One frequency channel of a memory. It links back to its parent memory and holds channel and
 * multi adjustments, soft and loud fine tuning adjustments, and a compression ratio adjustment.
 * Low, center and high frequencies, plus augmented low and high bounds, describe its band.
 * Compression and expansion ratio changes raise their own events.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    // Frequencies are all integers!!!
    public interface IChannel
    {
        event EventHandler CompressionRatioChanged;
        event EventHandler ExpansionRatioChanged;

        IMemory ParentMemory { get; }
        ChannelAdjustments Adjustments { get; }
        MultiAdjustments MultiAdjustments { get; }

        IFineTuningAdjustment SoftFineTuningAdjustment { get; }
        IFineTuningAdjustment LoudFineTuningAdjustment { get; }

        // For RT-Pro 1
        IUpDownAdjustment CompressionRatioAdjustment { get; }

        int LowFrequency { get; }
        int ModelCenterFrequency { get; }
        int HighFrequency { get; }

        int AugmentedLowFrequency { get; }
        int AugmentedHighFrequency { get; }
        int ChannelIndex { get; }

        double CompressionRatio { get; }
        double ExpansionRatio { get; }
        double CompressionThresholdPerformanceNumber { get; }

        FrequencyRangeGroupType FrequencyRangeGroupType { get; }

        void MatrixChangeRefresh();
    }
}
