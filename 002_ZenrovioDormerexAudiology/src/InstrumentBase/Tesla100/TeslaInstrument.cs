namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tesla100
{
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

    /// <summary>
    /// Tesla instrument: a Tatra instrument on the Tesla platform.
    /// </summary>
    public class TeslaInstrument : TatraInstrument
    {
        protected internal TeslaInstrument(AudiologyInstrumentDefinition definition) : base(definition)
        {
        }
    }
}
