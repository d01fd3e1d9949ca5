using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// A small interface to support swap fit for user control levels.
    /// </summary>
    public interface ISwapFitAction
    {
        /// <summary>
        /// The user control levels read parameters from firmware and try to figure out a position from there.
        /// If there is swap fit, the user control function may actually resolve the source controls since its
        /// not possible to map swap fit controls 1:1 from source parameters.
        /// </summary>
        bool TrySwapFitPosition(IAdjustment sourceAdjustment);

        /// <summary>
        /// Same as the other function, but reverse direction in swap fit -- so when navigating at apex it is possible
        /// to go back and forth between directions of swap fit so implementations should store state properly.
        /// </summary>
        bool PushPositionInto(IAdjustment destinationAdjustment);
    }
}
