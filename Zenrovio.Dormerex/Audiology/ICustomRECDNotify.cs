using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Interface for ICustomRECDNotify
    /// </summary>
    public interface ICustomRECDNotify
    {
        /// <summary>
        /// Takes no arguments. Receivers must fetch any state they need again themselves.
        /// </summary>
        void Refresh();
    }
}
