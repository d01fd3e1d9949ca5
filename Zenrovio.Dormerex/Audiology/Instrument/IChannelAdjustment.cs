/*
 * An adjustment bound to one channel, reachable through ParentChannel.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IChannelAdjustment : IAdjustment
    {
        IChannel ParentChannel { get; }

        /// <summary>
        /// Obsolete with error set to true, so any use fails to compile.
        /// </summary>
        [System.Obsolete("This property is obsolete.  Using gain control constrainer on the memory instead", true)]
        bool SuppressWithinChannelGainLimiting { get; set;}
    }
}
