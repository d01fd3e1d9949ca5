/*
 * Connection states for an instrument, with a handler delegate for reporting changes in them.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    public enum InstrumentConnectionStatus
    {
        NotConnected,
        Connected,
        Error
    }

    #region Delegates and Associated Eventhandlers

    /// <summary>
    /// The InstrumentConnectionStatusEventArgs it takes is declared elsewhere in this namespace.
    /// </summary>
    public delegate void InstrumentConnectionStatusEventHandler(object sender, InstrumentConnectionStatusEventArgs e);

    #endregion Delegates and Associated Eventhandlers
}
