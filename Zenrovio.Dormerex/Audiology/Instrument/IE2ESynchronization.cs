/*
 * Synchronizes with another given instrument in a single call.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IE2ESynchronization
    {
        void SynchronizeWithInstrument(IAudiologyInstrument instrument);
    }
}
