using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// A multi-adjustment gives you a conglomeration of adjustments whether 
    /// they lie in the same or different memories.
    /// 
    /// It is mostly intended to be used for a channel multi-adjustment, or a 
    /// group of adjustments at the same frequencies (like adjustment by
    /// point).
    /// 
    /// MultiAdjustments might also be useful for volume, telecoil and ALD
    /// (ALD in particular will be really interesting).
    ///
    /// Note that the adjustments within a MultiAdjustment work much the same
    /// as the MultipleChannelAdjustment used in APEX -- it only calls the
    /// first adjustment for the position, but each adjustment's IUpDown works.
    /// Adjustments are still a flat sequence (not "flattened", let's call it
    /// that) into one IUpDownAdjustment in case someone wants to pick their
    /// adjustment imperitively.
    /// </summary>
    public interface IMultiAdjustment : IDisposable, IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// Move by a count of steps; the bool return reports the outcome.
        /// </summary>
        bool Increment(int incrementCount);

        bool Decrement(int decrementCount);

        /// <summary>
        /// Name and frequency range of the group.
        /// </summary>
        string Name { get; }

        int ModelCenterFrequency { get; }

        int HighFrequency { get; }

        int LowFrequency { get; }

        /// <summary>
        /// Display text.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Flat sequence of the grouped adjustments.
        /// </summary>
        Adjustments<IPositionAdjustment> Adjustments { get; }
    }
}
