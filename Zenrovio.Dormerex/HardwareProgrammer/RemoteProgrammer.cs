/*
 * Declares two enums for remote programming: error codes a remote programmer can report, and the
 * server roles involved. Every member has an explicit number, so a code's value stays fixed if
 * members are reordered or added.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer
{
  #region Remote Programmer Enums and Constants

  public enum RemoteProgrammerError
  {
    /// <summary>
    /// Zero is the default of an uninitialized enum value, so such values read as Unknown.
    /// </summary>
    Unknown                               = 0,
    ProgrammerNotResponding               = 1,
    ServerTimeout                         = 2,
    HostTimeout                           = 3,
    HostNotAvailable                      = 4,
    ProgrammerInUse                       = 5,
    NoProgrammingServerAvailable          = 6,
    InitiateProgrammingSessionDenied      = 7,
    InitiateProgrammingSessionCancelled   = 8,
    RpcError                              = 9,
    SessionNotEstablished                 = 10,
    IncompatibleHostVersion               = 11,
    IncompatibleClientVersion             = 12,
    BadPassword                           = 13,
    HostDisconnected                      = 14,
  }

  public enum RemoteProgrammerServerType
  {
    Unknown                           = 0,
    RegistrationServer                = 1,
    ProgrammingServer                 = 2
  }
  #endregion
}
