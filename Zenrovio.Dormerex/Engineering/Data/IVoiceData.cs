using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Zenrovio.Dormerex.Engineering.Data
{
    /// <summary>
    /// Voice prompt data. Tables are returned as DataTable, not as IDataReader as in the other
    /// interfaces.
    /// </summary>
    public interface IVoiceData
    {
        DataTable GetVoiceSetList(int productFamilyId);

        DataTable GetVoiceSetPhrases(int voiceSetID);

        /// <summary>
        /// Use this method to get the full data block for a given voice set.
        /// </summary>
        /// <param name="voiceSetID">ID of the voice set to use.</param>
        /// <param name="voiceIndicatorsVersion">
        ///  The version of the voice indicators that are to be used.
        ///  If the voice indicator fields in the database do not
        ///  match this value, an error will be reported.
        /// </param>
        /// <param name="VoiceNotWaveDataBaseAddress">
        /// This is a relative address for the voice indicator/wave data.
        /// The firmware will determine the actual address and provide
        /// it back through one of the methods for that.
        /// </param>
        /// <param name="MaxVoiceNotWaveDataSizeInBytes">
        /// The maximum number of bytes that can be utilized to store
        /// the voice indicator/wave data.
        /// </param>
        /// <param name="voiceNotificationDirectory">
        ///  The directory entries containing offsets and lengths
        ///  pointing to the indicator and wavedata samples within...
        /// </param>
        /// <param name="voiceNotificationData">
        /// The buffer of voice indicator definitions and wave data embedded
        /// </param>
        void GetVoiceSetDataBlock(
            int voiceSetID,
            UInt32 voiceIndicatorsVersion,
            UInt32 VoiceNotWaveDataBaseAddress,
            UInt32 MaxVoiceNotWaveDataSizeInBytes,
            out Collection<VoiceNotificationDirectoryEntry> voiceNotificationDirectory,
            out UInt16[] voiceNotificationData
            );

        /// <summary>
        /// Gets the specified voice set's phrases...
        /// </summary>
        /// <param name="voiceSetID">The unique identifier of the voice set to retreive the phrases for.</param>
        /// <returns>DataTable</returns>
        DataTable GetVoicePhraseSpectrum(int voiceSetID);

        /// <summary>
        /// Gets the specified voice phrase's spectrum...
        /// </summary>
        /// <param name="voicePhraseID">The unique identifier of the voice phrase to retreive the spectrum for.</param>
        /// <returns>DataTable</returns>
        DataTable GetVoicePhraseSpectrumPerPhrase(int voicePhraseID);

        /// <summary>
        /// Lists the phrases for one language.
        /// </summary>
        DataTable GetVoicePhrasePerLanguage(int voiceLanguageID);

        /// <summary>
        /// Lists the phrases for one language, limited to one phrase type.
        /// </summary>
        DataTable GetVoicePhrasePerLanguageAndType(int voiceLanguageID, int voicePhraseTypeID);

        /// <summary>
        /// Gets the voice set phrase map for engineering samples to voice set phrases.
        /// </summary>
        /// <returns>Data table containing the voice set phrase map.</returns>
        DataTable GetVoiceSetPhraseMap();

        /// <summary>
        /// Gets the voice set id, loc id, and phrase id for an upgraded product
        /// </summary>
        /// <returns>Data table containing a row for each voice set id, loc id, phrase id combination</returns>
        ///
        DataTable GetVoiceSetForUpgradedProduct(int currentVoiceSet, int currentProductFamily, int targetProductFamily);
    }
}
