namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines a delegate type to serve as the event handler for memory environment	
    /// change events.
    /// </summary>
    /// <param name="memory"> The IMemory object for which the event occurred.</param>
    /// <param name="newEnvironment"> The memory environment the memory is changing to.</param>
    /// <param name="oldEnvironment"> The memory environment the memory is leaving.</param>
    public delegate void MemoryEnvironmentChangeEventHandler(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment);
}
