using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for control which controls reserve gain
    /// </summary>
    public interface IReserveGain
    {
        /// <summary>
        /// Largest reserve gain available before the response curve shape changes.
        /// </summary>
        int MaxAvailableReserveGainWithoutAffectingResponseCurveShape { get; }

        /// <summary>
        /// Returns through affectedMemories which memories would be affected.
        /// </summary>
        bool WillDesiredReserveAffectResponseCurveShape(double desiredReserve, out IEnumerable<IMemory> affectedMemories);
        /// <summary>
        /// Forces the reserve state to refresh.
        /// </summary>
        void ForceRefresh();
    }
}
