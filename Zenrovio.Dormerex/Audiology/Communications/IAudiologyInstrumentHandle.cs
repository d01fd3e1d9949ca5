namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// A connected instrument as the programming service hands it out and takes it back;
    /// AudiologyInstrumentHandle is the plain implementation.
    /// </summary>
    public interface IAudiologyInstrumentHandle
    {
    }
}
