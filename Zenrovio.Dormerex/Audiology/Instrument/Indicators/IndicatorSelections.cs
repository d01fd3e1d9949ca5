/*
 * Holds a language id and a map from each voice indicator to the SoundKey of its chosen sound. The
 * map starts empty and callers fill it through Selections.
 */
using System.Collections.Generic;

using Zenrovio.Dormerex.Engineering.Data;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    public class IndicatorSelections
    {
        /// <summary>
        /// The dictionary is returned by reference from Selections, so entries that callers add or
        /// change land here directly.
        /// </summary>
        private Dictionary<VoiceIndicator, SoundKey> _Selections = new Dictionary<VoiceIndicator, SoundKey>();

        public IndicatorSelections(int languageId) :
            this(languageId, true)
        {
        }

        internal IndicatorSelections(int languageId, bool setDefaultSelections)
        {
            _LanguageId = languageId;
        }

        public IndicatorSelections(int languageId, Gender gender)
        {
            _LanguageId = languageId;
        }

        private int _LanguageId;
        public int LanguageId
        {
            get { return _LanguageId; }
        }

        public Dictionary<VoiceIndicator, SoundKey> Selections
        {
            get { return _Selections; }
        }

        public bool Equals(IndicatorSelections selections)
        {
            return false;
        }
    }
}
