namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines functionality for storing state regarding a correlation between a given voice prompt (with a specific language)
    /// and the associated voice state as defined in the <see cref="Zenrovio.Hia.Audiology.Instrument.VoiceStateToken"/> class.
    /// It can then query the state based on current settings such as device language and perform any transformations such as
    /// setting the individual voice actions to individual mda voice indicator enumeration values.
    /// </summary>
    /// <remarks>
    /// This interface was designed with mixed anguage functioanlity in mind, because it obeys the principle of supporting exactly
    /// one language paired with the current settings at one time.
    /// </remarks>
    public interface IVoiceParameterTokenizer
    {
        /// <summary>
        /// Returns the voice state for the current settings, such as device language.
        /// </summary>
        VoiceStateToken GetCurrentStateToken();

        /// <summary>
        /// Clears the stored voice state so the next token is built afresh.
        /// </summary>
        void ClearVoiceState();
    }
}
