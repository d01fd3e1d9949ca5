namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for set to default position
    /// </summary>
    public interface ISetToDefaultPositionExternally
    {
        /// <summary>
        /// Moves to the default position and returns that position.
        /// </summary>
        int SetToDefaultPosition();
    }
}
