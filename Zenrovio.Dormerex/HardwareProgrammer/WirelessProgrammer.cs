/*
 * Declares wireless programmer status and protocol enums.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer
{
  #region Wireless Programmer Enums and Constants
  public enum WirelessOperation
  {
    BatteryLow = 0,
    PowerOff = 1,
    ChannelError = 2,
    SystemError = 3
  }

  public enum WirelessProtocolIdentifers
  {
    Protocol_None = 0,
    /// <summary>
    /// Implicitly 1, with later members counting up, so inserting a member renumbers those after
    /// it.
    /// </summary>
    Protocol_NEARLINK,
    Protocol_PROCOM,
    Protocol_STARCOM
  };
  #endregion
}
