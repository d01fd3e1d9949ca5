namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// IAdjacentChannelConstraintEnforcingAdjustment defines the behavior of an adjustment that can also constrain
    /// the values of other adjustments in a symmetric way between adjacent channels.  An example of this would be taper, where all channels
    /// have to have the same value.  By adjusting one channel to value X, other adjacent channels are constrained in the same way to value X.  This results in all adjacent channels eventually being
    /// set to the same value.
    /// </summary>
    public interface IAdjacentChannelConstraintEnforcingAdjustment : IAdjustment
    {
        /// <summary>
        /// Applies an adjacent channel constraint for the adjustment.
        /// </summary>
        /// <param name="constrainingPosition">Adjustment position to apply to the adjustment.</param>
        void ApplyAdjacentChannelConstraint(int constrainingPosition);
    }
}
