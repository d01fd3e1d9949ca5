/*
 * Plain data holder for one voice language: its IDs, gender and language descriptions, and phrase
 * types.
 */
using System.Collections.Generic;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class VoiceLanguageData
    {
        public List<AdjustmentPhraseType> AdjustmentTypes;
        public string GenderDescription;
        public string LanguageDescription;
        public int VoiceLanguageID;
        public int VoiceSetID;
    }
}
