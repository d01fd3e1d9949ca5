using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Channel adjustment for music, holding a gain target.
    /// </summary>
    public interface IMusicChannelAdjustment : IChannelAdjustment, IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// Gets or sets the music gain target for a channel.
        /// </summary>
        double GainTarget { get; set; }

        /// <summary>
        /// Gets the average gain across ACD region for the channel, as calculated by music program gain curve.
        /// </summary>
        double AverageGain { get; }

        /// <summary>
        /// Gain limit derived from GainTarget.
        /// </summary>
        double MusicGainLimitFromGainTarget { get; }
    }
}
