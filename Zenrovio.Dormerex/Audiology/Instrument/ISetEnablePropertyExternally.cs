namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for enable by external source
    /// </summary>
    public interface ISetEnablePropertyExternally
    {
        /// <summary>
        /// Sets the enabled state from outside the adjustment.
        /// </summary>
        void Enable(bool enable);
    }
}
