namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    /// <summary>
    /// Topaz12NX quiet gain reduction: the Topaz12 rule over the Topaz12NX taper.
    /// </summary>
    public class Topaz12NXQuietGainReductionAdjustment : Topaz12QuietGainReductionAdjustment
    {
    }
}
