namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the indicator play type that is used if multiple play types are supported. If
    /// the preferred indicator type is not supported the instrument will fall back to the default.
    /// </summary>
    public enum IndicatorPresentationType
    {
        /// <summary>Indicator is presented with a pure tone sound</summary>
        PureTone = 0,

        /// <summary>Indicator is presented with a warble tone sound</summary>
        WarbleTone,

        /// <summary>Indicator is presented with a voice sound</summary>
        Voice,

        /// <summary>Indicator is presented with a voice numbers sound (1,2,3,...)</summary>
        VoiceNumbers,
        Off,

        /// <summary>Indicators presented with a tone of either kind, as one group</summary>
        Tone = PureTone,
        Normal = 1100,
        Phrase = 1101,
        PureTone1K = 1102,
        SPEECH_ALERT = 1103,
        ToneOnly = 1104,
        VOICE = Voice,
        VoiceAndTone = 1105,
        VoiceFullList = 1106,
        Warble = WarbleTone,
    }
}
