/*
 * Delegate type of the ProgressEvent that IFBCInitializationOrchestrator raises.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public delegate void FBCInitProgressEventHandler(object sender, FBCInitProgressEventArgs e);
}
