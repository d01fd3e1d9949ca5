/*
 * Kinds of remote programmer server; Unknown is value 0, the default.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    public enum RemoteProgrammerServerType
    {
        Unknown,
        RegistrationServer,
        ProgrammingServer
    }

}
