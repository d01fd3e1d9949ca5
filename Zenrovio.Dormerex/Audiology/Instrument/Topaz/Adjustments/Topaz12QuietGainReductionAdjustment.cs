namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;

    /// <summary>
    /// Topaz12 quiet gain reduction: every channel takes the expansion ratio the taper gives for
    /// the position.
    /// </summary>
    public class Topaz12QuietGainReductionAdjustment : TatraQuietGainReductionAdjustment
    {
        /// <summary>
        /// Get Parameter Values for the expansion ratio of all channels at this position
        /// </summary>
        /// <param name="position">expansion position</param>
        /// <returns>one expansion ratio per channel</returns>
        protected override double[] GetParameterValuesForExpansionRatioForAllChannelsAtPosition(int position)
        {
            return Enumerable.Repeat(Taper[position], ParentMemory.Channels.Count).ToArray();
        }

        /// <summary>
        /// Get LTASS Offset per position
        /// </summary>
        /// <returns>zero offsets, one per position: the thresholds stay at the catalog values</returns>
        protected override double[] GetLTASSOffsetsByPosition()
        {
            return new double[NumberOfPositionsForThisProduct()];
        }
    }
}
