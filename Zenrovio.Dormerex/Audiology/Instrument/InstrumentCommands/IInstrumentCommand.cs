namespace Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands
{
    /// <summary>
    /// A command an instrument builds for one of its memories (see the memories' BuildCommand);
    /// each command interface adds its own Execute.
    /// </summary>
    public interface IInstrumentCommand
    {
    }
}
