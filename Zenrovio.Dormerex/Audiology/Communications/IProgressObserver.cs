namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Bonded to communications for reporting progress through the CommunicationAgent object model.
    /// </summary>
	public interface IProgressObserver
    {
        /// <summary>
        /// progressID tells apart concurrent operations reporting through the same observer;
        /// percentComplete runs from 0 to 100.
        /// </summary>
        void UpdateProgress(int percentComplete, int progressID);
    }
}
