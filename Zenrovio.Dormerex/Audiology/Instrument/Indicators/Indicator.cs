/*
 * Builds and holds the playable sounds for one instrument indicator in a given language, and
 * tracks which sound is selected and whether the indicator is enabled. The constructor and
 * RefreshSounds run the same load sequence. A Cue indicator gets a single sound from the first
 * voice-data row, and that sound is also selected. Every other indicator first gets fixed tone
 * entries and then voice entries read from the voice-data source. MemoryChange merges all phrases
 * of one gender into one sound, while other indicators get one sound per row. Changes to the
 * selection and to the enabled flag raise events for listeners.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

using Zenrovio.Dormerex.Engineering.Data;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    public class Indicator
    {
        /// <summary>
        /// Occurs when the selected sound for this indicator changes.
        /// </summary>
        
        public event EventHandler SelectedSoundChanged;

        /// <summary>
        /// Occurs when the available sounds for this indicator changes.
        /// </summary>
        public event EventHandler SoundsChanged;
        
        /// <summary>
        /// Occurs when the enabled state for this indicator changes.
        /// </summary>
        public event EventHandler EnabledChanged;

        protected virtual void OnSelectedSoundChanged(EventArgs e)
        {
            // The event field is null when nobody has subscribed, so this check keeps the raise
            // from throwing NullReferenceException.
            if (SelectedSoundChanged != null)
                SelectedSoundChanged(this, e);
        }

        protected virtual void OnSoundsChanged(EventArgs e)
        {
            if (SoundsChanged != null)
                SoundsChanged(this, e);
        }

        protected virtual void OnEnabledChanged(EventArgs e)
        {
            if (EnabledChanged != null)
                EnabledChanged(this, e);
        }


        private int _languageId;


        private VoiceIndicator _voiceIndicator;
        /// <summary>
        /// Every loader adds to this dictionary with Add, so a second entry with an equal SoundKey
        /// throws ArgumentException. Keys combine the sound type with the id.
        /// </summary>
        private Dictionary<SoundKey, Sound> _sounds;
        private Sound _selectedSound;
        /// <summary>
        /// Indicators start enabled, and the Enabled setter raises EnabledChanged only when the
        /// value actually flips.
        /// </summary>
        private bool _enabled = true;

        /// <summary>
        /// This is static, so the translated text is read once when the class is initialised. It
        /// does not change when RefreshSounds switches LanguageId.
        /// </summary>
        protected static readonly string WarbleTone = AudiologyTranslator.GetString(AudiologyStringKeys.WarbleTone);

        /// <summary>
        /// Initializes a new instance of the <see cref="Indicator"/> class.
        /// </summary>
        protected Indicator()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Indicator"/> class.
        /// </summary>
        /// <param name="voiceIndicator">The voice indicator.</param>
        /// <param name="languageId">The language id.</param>
        public Indicator(VoiceIndicator voiceIndicator, int languageId)
        {
            VoiceIndicator = voiceIndicator;
            LanguageId = languageId;
            // The dictionary must exist before any loader runs, because every loader adds to it.
            Sounds = new Dictionary<SoundKey, Sound>();
            // Cue gets no tone entries, only the sound built from the first voice-data row.
            if (VoiceIndicator == VoiceIndicator.Cue)
            {
                GetCue();
            }
            else
            {
                GetToneSounds();
                if (VoiceIndicator == VoiceIndicator.MemoryChange)
                {
                    GetVoiceSoundsAndPhrases();
                }
                else
                {
                    GetVoiceSounds();
                }
            }
        }


        /// <summary>
        /// The available sounds for this indicator.
        /// </summary>
        public Dictionary<SoundKey, Sound> Sounds
        {
            get { return _sounds; }
            set { _sounds = value; }
        }

        /// <summary>
        /// The selected sound for this indicator
        /// </summary>
        public Sound SelectedSound
        {
            get { return _selectedSound; }
            set
            {
                // The event fires when the old value is null or differs by Equals. Setting null
                // while already null still raises SelectedSoundChanged; setting an equal sound
                // again does not.
                if (_selectedSound == null || !_selectedSound.Equals(value))
                {
                    _selectedSound = value;
                    OnSelectedSoundChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Used to indicate if the voice indicator is in use or not.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnEnabledChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // Cue and any unlisted indicator fall through the switch and get an empty name.
                var name = string.Empty;

                switch (VoiceIndicator)
                {
                    case VoiceIndicator.MemoryChange :                        
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.MemoryChange);
                        break;
                    case VoiceIndicator.Standby :
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.Standby);
                        break;
                    case VoiceIndicator.SelfCheckPass :
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.SelfDiagnosticPass);
                        break;
                    case VoiceIndicator.SelfCheckFail :
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.SelfDiagnosticFail);
                        break;
                    case VoiceIndicator.LowBattery : 
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.LowBattery);
                        break;
                    case VoiceIndicator.Telephone : 
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.Telephone);
                        break;
                    case VoiceIndicator.VolumeControl : 
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.VolumeControl);
                        break;
                    case VoiceIndicator.Shutdown : 
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.Shutdown);
                        break;
                    case VoiceIndicator.Reminder : 
                        name = AudiologyTranslator.GetString(AudiologyStringKeys.Reminder);
                        break;
                }
                return name;
            }
        }

        public VoiceIndicator VoiceIndicator
        {
            get { return _voiceIndicator; }
            protected set { _voiceIndicator = value; }
        }

        public int LanguageId
        {
            get { return _languageId; }
            protected set { _languageId = value; }
        }

        /// <summary>
        /// Stores the languageId argument and reloads the sounds in that language.
        /// </summary>
        internal virtual void RefreshSounds(int languageId)
        {
            // The language is stored before loading because every loader reads LanguageId.
            LanguageId = languageId;
            // Clearing the selection first raises SelectedSoundChanged if a sound was selected, so
            // listeners see the old selection dropped before the list is rebuilt. For Cue, GetCue
            // selects its sound again if a row exists. Enabled is left as it was.
            SelectedSound = null;
            Sounds.Clear();

            if (VoiceIndicator == VoiceIndicator.Cue)
            {
                GetCue();
            }
            else
            {
                GetToneSounds();
                if (VoiceIndicator == VoiceIndicator.MemoryChange)
                {
                    GetVoiceSoundsAndPhrases();
                }
                else
                {
                    GetVoiceSounds();
                }
            }
        }


        protected void GetVoiceSounds()
        {
            // Language supplies the UnTranslatedText used in the mp3 file names.
            var language = new Language(LanguageId);
            var voiceData = new EngineeringDataFactory().Create("IVoiceData") as IVoiceData;
            // The indicator's enum value, cast to int, selects the phrase type. The rows are read
            // through the ID, TEXT, GENDERDESCRIPTION and DATASIZEINBYTES columns.
            var voiceTable = voiceData.GetVoicePhrasePerLanguageAndType(LanguageId, (int)VoiceIndicator);
            foreach (DataRow row in voiceTable.Rows)
            {
                // For a row with TEXT Hello and GENDERDESCRIPTION Female, the entry reads "Hello"
                // - Female, and its file name is the untranslated language text followed by
                // _Female_Hello.mp3. The gender is parsed ignoring case, and an unknown gender
                // value throws ArgumentException.
                var sound = new Sound
                {
                    Id = (int)row["ID"],
                    Text = string.Format(CultureInfo.InvariantCulture, "\"{0}\" - {1}", row["TEXT"], row["GENDERDESCRIPTION"]),
                    Size = (int)row["DATASIZEINBYTES"],
                    SoundType = SoundType.Voice,
                    FileName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2}.mp3", language.UnTranslatedText, row["GENDERDESCRIPTION"], row["TEXT"]),
                    Gender = (Gender)Enum.Parse(typeof(Gender), row["GENDERDESCRIPTION"].ToString(), true)
                };
                Sounds.Add(new SoundKey(sound.SoundType, sound.Id), sound);
            }
        }

        protected void GetVoiceSoundsAndPhrases()
        {
            var language = new Language(LanguageId);
            var voiceData = new EngineeringDataFactory().Create("IVoiceData") as IVoiceData;
            var voiceTable = voiceData.GetVoicePhrasePerLanguageAndType(LanguageId, (int)VoiceIndicator);

            // One combined sound is built per Gender name, and each scans the whole table for that
            // gender's rows.
            var genders = Enum.GetNames(typeof(Gender));
            foreach (var gender in genders)
            {
                var sound = new Sound();
                var text = new StringBuilder();
                var totalSize = 0;
                foreach (DataRow row in voiceTable.Rows)
                {
                    // This match is exact and case-sensitive, unlike the ignore-case parse in
                    // GetVoiceSounds, so a row whose gender text differs only in case is skipped.
                    if (gender == row["GENDERDESCRIPTION"].ToString())
                    {
                        var phrase = new Phrase();
                        phrase.PhraseId = (int)row["ID"];
                        phrase.Size = (int)row["DATASIZEINBYTES"];
                        sound.Phrases.Add(phrase);

                        text.AppendFormat("\"{0}\", ", row["TEXT"]);
                        totalSize = totalSize + (int)row["DATASIZEINBYTES"];
                    }
                }
                // A gender with no matching rows adds nothing.
                if (sound.Phrases.Count > 0)
                {
                    // Drops the separator after the last phrase. For example, rows One and Two for
                    // Male give "One", "Two", which becomes "One", "Two" - Male, and Size is the
                    // sum of both rows' byte counts.
                    if (text.ToString().EndsWith(", "))
                        text.Remove(text.Length - 2, 2);
                    text.AppendFormat(" - {0}", gender);

                    // The sound's id, and therefore its key, comes from the first matching row's
                    // ID.
                    sound.Id = sound.Phrases[0].PhraseId;
                    sound.Text = text.ToString();
                    sound.Size = totalSize;
                    sound.SoundType = SoundType.Voice;
                    // The file name ends in _All.mp3 because the sound stands for every phrase of
                    // that gender.
                    sound.FileName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}_All.mp3", language.UnTranslatedText, gender);
                    sound.Gender = (Gender)Enum.Parse(typeof(Gender), gender);

                    Sounds.Add(new SoundKey(sound.SoundType, sound.Id), sound);
                }
            }
        }

        protected virtual void GetToneSounds()
        {
            // These three indicators offer five fixed tones whose id equals the frequency in
            // hertz. All have zero size and are marked selected and enabled.
            if (VoiceIndicator == VoiceIndicator.VolumeControl || VoiceIndicator == VoiceIndicator.Shutdown ||
                VoiceIndicator == VoiceIndicator.MemoryChange)
            {
                CreateTone(500, "500 Hz", 0, SoundType.Tone, true, true);
                CreateTone(1000, "1000 Hz", 0, SoundType.Tone, true, true);
                CreateTone(1500, "1500 Hz", 0, SoundType.Tone, true, true);
                CreateTone(2000, "2000 Hz", 0, SoundType.Tone, true, true);
                CreateTone(3000, "3000 Hz", 0, SoundType.Tone, true, true);
            }
            else
            {
                // Any other indicator gets a single warble tone with id 0.
                CreateTone(0, WarbleTone, 0, SoundType.Tone, true, true);
            }
        }

        /// <summary>
        /// Tones are keyed by their type and id, so the 500 Hz tone's key is SoundType.Tone with
        /// 500.
        /// </summary>
        private void CreateTone(int id, string text, int size, SoundType soundType, bool selected, bool enabled)
        {
            var sound = new Sound
            {
                Id = id,
                Text = text,
                Size = size,
                SoundType = soundType,
                Selected = selected,
                Enabled = enabled
            };
            Sounds.Add(new SoundKey(soundType, id), sound);
        }

        private void GetCue()
        {
            var voiceData = new EngineeringDataFactory().Create("IVoiceData") as IVoiceData;
            var voiceTable = voiceData.GetVoicePhrasePerLanguageAndType(LanguageId, (int)VoiceIndicator);

            // Only the first row is used. With no rows nothing is added and the selection stays as
            // it was, which is null after RefreshSounds.
            if (voiceTable.Rows.Count > 0)
            {
                // The cue is stored as a Tone with an empty file name, even though its text and
                // size come from the voice-data row.
                var sound = new Sound
                {
                    Id = (int)voiceTable.Rows[0]["ID"],
                    Text = string.Format(CultureInfo.InvariantCulture, "\"{0}\" - {1}", voiceTable.Rows[0]["TEXT"],
                                         voiceTable.Rows[0]["GENDERDESCRIPTION"]),
                    Size = (int)voiceTable.Rows[0]["DATASIZEINBYTES"],
                    SoundType = SoundType.Tone,
                    FileName = string.Empty,
                    Gender =
                        (Gender)Enum.Parse(typeof(Gender), voiceTable.Rows[0]["GENDERDESCRIPTION"].ToString(),
                                           true)
                };
                Sounds.Add(new SoundKey(sound.SoundType, sound.Id), sound);
                // The cue is selected as soon as it is loaded, which raises SelectedSoundChanged.
                SelectedSound = sound;
            }
        }

        internal void SelectSound(SoundKey soundKey)
        {
            // A key that is not in Sounds clears the selection to null instead of throwing.
            SelectedSound = Sounds.ContainsKey(soundKey) ? Sounds[soundKey] : null;
        }
    }
}
