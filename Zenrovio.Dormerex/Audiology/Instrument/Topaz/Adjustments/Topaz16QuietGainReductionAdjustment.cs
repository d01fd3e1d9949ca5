namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    /// <summary>
    /// Topaz16 quiet gain reduction: the Topaz12 rule over the Topaz16 taper.
    /// </summary>
    public class Topaz16QuietGainReductionAdjustment : Topaz12QuietGainReductionAdjustment
    {
    }
}
