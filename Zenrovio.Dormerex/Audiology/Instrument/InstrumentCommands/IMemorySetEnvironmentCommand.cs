/*
 * Instrument command contract for moving a memory to a new environment and for asking whether
 * executing it leaves the target matched.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands
{
    /// <summary>
    /// This instrument command can set a memory to a given memory environment. 
    /// </summary>
    public interface IMemorySetEnvironmentCommand : IInstrumentCommand
    {
        /// <summary>
        /// Also receives the source memory index and flags for an ongoing target match and a
        /// binaural operation.
        /// </summary>
        void Execute
            (
                MemoryBase memoryBase,
                MemoryBaseEnvironmentSettingsHelper environmentSettings,
                MemoryEnvironment nextMemoryEnvironment,
                int sourceMemoryIndex,
                bool targetMatchInProgress,
                bool isBinauralOperation
                );

        bool IsTargetMatchedOnExecute(MemoryEnvironment targetMemoryEnvironment, IAudiologyInstrument instrument);
    }
}
