/*
 * Fills an indicator's sounds from an instrument's adjustments. The constructor stores the
 * instrument and both adjustment names, then GetSounds adds either one tone per value in the
 * frequency adjustment's taper or a single warble tone, and, when the instrument has a
 * VoiceLanguage adjustment, voice sounds too, with the memory-change indicator using
 * GetVoiceSoundsAndPhrases instead of GetVoiceSounds. Sounds is keyed by SoundKey, so each type
 * and id pair may appear once.
 */
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    public class InstrumentIndicator : Indicator
    {
        #region Fields

        private IAudiologyInstrument _instrument;
        private string _enabledAdjustmentName;
        private string _frequencyAdjustmentName;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Get/set the instrument containing this indicators data.
        /// </summary>
        public IAudiologyInstrument Instrument
        {
            get { return _instrument; }
            private set { _instrument = value; }
        }

        /// <summary>
        /// Get/set the name of the enabled adjustment.
        /// </summary>
        public string EnabledAdjustmentName
        {
            get { return _enabledAdjustmentName; }
            set { _enabledAdjustmentName = value; }
        }

        /// <summary>
        /// Get/set the name of the frequency adjustment.
        /// </summary>
        public string FrequencyAdjustmentName
        {
            get { return _frequencyAdjustmentName; }
            set { _frequencyAdjustmentName = value; }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="voiceIndicator"></param>
        /// <param name="languageId"></param>
        /// <param name="enabledAdjustementName"></param>
        /// <param name="frequenceAdjustmentName"></param>
        public InstrumentIndicator( IAudiologyInstrument instrument, VoiceIndicator voiceIndicator, int languageId, string enabledAdjustementName, string frequenceAdjustmentName )
        {
            Instrument = instrument;
            VoiceIndicator = voiceIndicator;
            LanguageId = languageId;
            EnabledAdjustmentName = enabledAdjustementName;
            FrequencyAdjustmentName = frequenceAdjustmentName;
            // Sounds must exist before GetSounds runs, since every loader adds into it.
            Sounds = new Dictionary<SoundKey, Sound>();
			GetSounds();
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Get sounds.
        /// </summary>
        void GetSounds()
        {
            // Tone entries and the warble tone are exclusive, which keeps the warble's id 0 from
            // clashing with a tone key.
            if ( HasTones() )
            {
                GetToneSounds();
            }
            else
            {
                GetWarbleToneSound();
            }
            
            if ( Instrument.Adjustments["VoiceLanguage"] != null )
            {
                if ( VoiceIndicator == VoiceIndicator.MemoryChange )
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
        /// Determine if this indicator has tones associated with it.
        /// </summary>
        /// <returns>true or false</returns>
        bool HasTones()
        {
            if ( Instrument.Adjustments[FrequencyAdjustmentName] != null )
            {
                // A taper holding only 0.0 counts as no tones: [0.0] gives false, while [0.0,
                // 500.0] gives true.
                if ( Instrument.Adjustments[FrequencyAdjustmentName].Taper.Count == 1 && Instrument.Adjustments[FrequencyAdjustmentName].Taper[0] == 0.0 )
                {
                    return false;
                }

                if ( Instrument.Adjustments[FrequencyAdjustmentName].Taper.Count == 0 )
                {
                    return false;
                }

                return true;
            }
            // A missing frequency adjustment also means no tones, so the warble tone is used.
            return false;
        }

        /// <summary>
        /// Populate tone sounds.
        /// </summary>
        protected override void GetToneSounds()
        {
            foreach ( double freq in Instrument.Adjustments[FrequencyAdjustmentName].Taper )
            {
                Sound sound = new Sound();
                // The frequency is truncated, e.g. 1500.7 gives id 1500 and text "1500"; two
                // values with the same integer part give one key and Add throws ArgumentException.
                sound.Id = (int)freq;
                // Invariant culture keeps the digits the same whatever the current culture.
                sound.Text = ((int)freq).ToString( CultureInfo.InvariantCulture );
                // Size 0 adds nothing to the occupied total in Indicators, and since 0 never
                // exceeds the remaining memory the tone always stays enabled.
                sound.Size = 0;
                sound.SoundType = SoundType.Tone;
                sound.Selected = false;
                sound.Enabled = true;

                Sounds.Add( new SoundKey( sound.SoundType, sound.Id ), sound );
            }
        }

        /// <summary>
        /// Populate warble tone sounds.
        /// </summary>
        void GetWarbleToneSound()
        {
            Sound sound = new Sound();
            sound.Id = 0;
            // Id 0 with type Tone; HasTones returned false, so no tone entry holds this key.
            sound.Text = Indicator.WarbleTone;
            sound.Size = 0;
            sound.SoundType = SoundType.Tone;
            sound.Selected = false;
            sound.Enabled = true;
            
            Sounds.Add( new SoundKey( sound.SoundType, sound.Id ), sound );
        }
        #endregion Methods
    }
}
