namespace Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices
{
    /// <summary>
    /// A service an instrument offers to reach its own functions by type
    /// (see IAudiologyInstrument.GetInstrumentService).
    /// </summary>
    public interface IInstrumentService
    {
    }
}
