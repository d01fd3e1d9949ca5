/*
 * Value type describing one voice-set phrase by IDs, type, master, index and text, plus an
 * optional default environment ID.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{    
    public struct VoiceSetPhrase
    {
        public int Index;
        public string Text;
        public int VoicePhraseID;
        public int VoicePhraseMaster;
        public int VoicePhraseType;
        public int? DefaultEnvironmentID;


        /// <summary>
        /// This shorter constructor chains to the full one, leaving DefaultEnvironmentID null.
        /// </summary>
        public VoiceSetPhrase( int voicePhraseID, string text,
            int voicePhraseType, int voicePhraseMaster, int index )
            : this( voicePhraseID, text, voicePhraseType, voicePhraseMaster, index, null )
        {
        }

        public VoiceSetPhrase(int voicePhraseID, string text,
            int voicePhraseType, int voicePhraseMaster, int index, int? defaultEnvID)
        {
            VoicePhraseID = voicePhraseID;
            Text = text;
            VoicePhraseType = voicePhraseType;
            VoicePhraseMaster = voicePhraseMaster;
            Index = index;
            DefaultEnvironmentID = defaultEnvID;
        }
    }
}
