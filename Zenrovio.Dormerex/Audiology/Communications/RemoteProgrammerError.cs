namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Remoting Exception States used to convert a .Net remoting exception into a domain exception.
    /// Since domain exceptions are serializable they can traverse managed bounderies in the client
    /// and server, weather out of or into the server process.
    /// </summary>
    public enum RemoteProgrammerError
    {
        /// <summary>
        /// Unknown is 0, so an error that was never set reads as Unknown. Appending new members
        /// keeps the existing numbers unchanged.
        /// </summary>
        Unknown,
        ProgrammerNotResponding,
        ServerTimeout,
        HostTimeout,
        HostNotAvailable,
        ProgrammerInUse,
        NoProgrammingServerAvailable,
        InitiateProgrammingSessionDenied,
        InitiateProgrammingSessionCancelled,
        RpcError,
        SessionNotEstablished,
        IncompatibleHostVersion,
        IncompatibleClientVersion,
        BadPassword,
        HostDisconnected
    }
}
