namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for adjustments that require an accurate minimum and maximum. 
    /// This interface minmizes the overhead of performing such calculations if not needed.
    /// </summary>
	public interface IMinMaxMeasurableAdjustment
	{
        /// <summary>
        /// Opens the min max measurement scope -- it's important for adjutments to swallow as many
        /// reentrant calls to Begin/EndMinMaxMeasureing as possible. If you're having MPO fitting
        /// issues -- measurability and accuracy issues -- check out this interface if you haven't 
        /// already.
        /// </summary>
        void BeginMinMaxMeasurement();

        /// <summary>
        /// Closes the scope opened by BeginMinMaxMeasurement; calls must be balanced.
        /// </summary>
        void EndMinMaxMeasurement();

        /// <summary>
        /// Move the position to the adjustment's limit.
        /// </summary>
        void SetToMax();

        void SetToMin();
	}
}
