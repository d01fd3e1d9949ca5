namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Runs a real ear measurement on the instrument of a protocol that supports it.
    /// </summary>
    public interface IREMOrchestrator
    {
    }
}
