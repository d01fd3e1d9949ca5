namespace Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands
{
    /// <summary>
    /// This instrument command can calculate the memory parameters for a given target memory index.
    /// </summary>
    public interface ICalculateMemoryIntentCommand : IInstrumentCommand
    {
        /// <summary>
        /// Despite the parameter name, this takes a memory object; returns whether the calculation
        /// succeeded.
        /// </summary>
        bool Execute(IMemory memoryIndex);
    }
}
