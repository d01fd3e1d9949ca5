/*
 * Delegate for REM progress events, with the usual sender and event-arguments signature.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public delegate void REMProgressEventHandler(object sender, REMProgressEventArgs e);
}
