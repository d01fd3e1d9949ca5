namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// if the VC functions like DRUC, this interface provides a callback to stop it
    /// </summary>
    public interface IFunctionLikeDRUC
    {
        /// <summary>
        /// starts the DRUC mode. 
        /// </summary>
        /// <param name="newPosition"></param>
        void StartFunctioningLikeDRUC(int newPosition);

        /// <summary>
        /// stops the DRUC mode when the user finishes up.
        /// </summary>
        /// <param name="newPosition"></param>
        void StopFunctioningLikeDRUC(int newPosition);
    }
}
