namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    /// <summary>
    /// Class for reading and writing the Topaz8 noise adjustments
    /// </summary>
    public class Topaz8NoiseGainReductionAdjustment : Topaz4NoiseGainReductionAdjustment
    {
    }
}
