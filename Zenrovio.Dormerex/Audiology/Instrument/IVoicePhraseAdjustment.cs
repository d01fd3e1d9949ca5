namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <remarks>
    /// This interface was designed because of Ask In People Languages for Phone special feature. This special
    /// feature has the ability to either ask in the language of the person on the phone, or to always use the language
    /// of the device. If the feature is set to use the language of the person on the phone, we query the phone after the return
    /// phone has been connected to determine what language they are using. Here's where it gets complicated. Let's say we are allowing
    /// the phone to be programmed in English to Spanish phone to answer yes or no if a voice prompt should be used. This interface, intends
    /// on a parameter paradigm encapsulating all currently set phrase voice/text along with language selection. If the device is set to use
    /// the phone's language, then the Spanish phrase and language will be used if the person on the other end of the phone call has configured
    /// their phone to speak Spanish. If the device is already in the process of sending a Spanish voice prompt and the person on the other end
    /// changes their phone to a different language, the device is first sent a phrase to turn off on the phone change. Then the Spanish phrase to
    /// turn off should begin playing. Finally once the phrase has completed, the Spanish voice can be updated to the new language. Obviously,
    /// English was given as the primary default.
    /// This interface provides an abstraction to these user paramter instances that need to be notified that the devices voice language (not
    /// to be confused with the person on the phone language) has changed. The overriden members of this interface could, under theory, respond
    /// by performing any internal actions which need to be updated according to the new language. For example, a phrase context phrase/voice
    /// state should recognize when the device changes from English to Spanish and potentially sound a spanish voice phrase to turn off the
    /// device to signal the device language change in addition to any of the code that fires the tone tokens.
    /// </remarks>
    public interface IVoicePhraseAdjustment
    {
        /// <summary>
        /// Called when the device voice language changes, not the language of the other caller on
        /// the phone, so phrase and voice state can follow the new language.
        /// </summary>
        void UpdatePhraseSpecificationOnVoiceLanguageChanged();
    }
}
