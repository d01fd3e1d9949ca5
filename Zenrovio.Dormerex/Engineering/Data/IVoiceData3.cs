using System.Dynamic;
using System.Data;

namespace Zenrovio.Dormerex.Engineering.Data
{
    /// <summary>
    /// Has a GetVoiceSetPhrases member with the same signature as in IVoiceData; a class
    /// implementing both can serve them with one method.
    /// </summary>
    public interface IVoiceData3
    {
        /// <summary>
        /// Gets all of the voice set information for the specified voice set.
        /// </summary>
        /// <param name="voiceSetID">
        /// The unique identifier of the voice set to load.
        ///</param>
        ///<returns>
        /// A data table containing all of the voice set information.
        /// </returns>
        DataTable GetVoiceSetData(int voiceSetID);

        /// <summary>
        /// Gets the specified voice set's phrases...
        /// </summary>
        /// <param name="voiceSetID">The unique identifier of the voice set to retreive the phrases for.</param>
        /// <returns>DataTable</returns>
        DataTable GetVoiceSetPhrases(int voiceSetID);
    }
}
