namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Storage members on the IUserParameterStorage for taper and performance strings are so old that they cannot
    /// actually determine what the taper string would be merely based upon the base user parameter values. For example,
    /// all AcousticParameters have a getter and setter for GainHighTaperEnableFlag for instances where the child adjustment
    /// is not enabled. If such an adjustment is not enabled, the taper string will hold the current taper state of the device.
    /// The only case where the taper string will ever be recalculated from the user parameters is a when a user control changes the gain.
    /// The taper string recalculation behavior is incredibly subtle and is quite literally unknowable through inspection of
    /// the storage member setter logic alone... IUserParameter class including their summary comments are misleading here because
    /// they are so incredibly old. Because code in this aggregate has knowledge of which adjustments are enabled and with which side and memory values,
    /// we expose updating the taper string as a public aggregate responsibility on whatever information is known to the aggregate.
    /// 
    /// Known State:
    /// Adjustment enabled
    /// Adjustment not enabled
    /// </summary>
    public interface ITaperAndPerformanceStringUpdateable
    {
        /// <summary>
        /// A null argument means the enabled state of the child adjustment is not known to the
        /// caller; true and false match the two known states listed above.
        /// </summary>
        void UpdateTaperAndPerformanceString(bool? childAdjustmentEnabled);
    }
}
