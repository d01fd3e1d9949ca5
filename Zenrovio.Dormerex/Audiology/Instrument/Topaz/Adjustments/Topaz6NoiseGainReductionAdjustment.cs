namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    /// <summary>
    /// Class for reading and writing the Topaz6 noise adjustments
    /// </summary>
    public class Topaz6NoiseGainReductionAdjustment : Topaz4NoiseGainReductionAdjustment
    {
    }
}
