/*
 * Connection states reported for a programmer; NotConnected, value 0, is the default.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{    
    public enum ProgrammerStatus
    {
        NotConnected,
        Connected,
        Error
    }
}
