namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface indicating that this instance is a position 
    /// adjustment that can recalculate its minimum and maximum values.
    /// Typically only true for lowest level thermometer adjustments.
    /// </summary>
    public interface IMinMaxRecalculable
    {
        /// <summary>
        /// By default recalculates only this adjustment's limits; other RecalcFlags widen the
        /// scope.
        /// </summary>
        void RecalculateMinMax(RecalcFlags recalcFlags = RecalcFlags.Self);
    }   
}
