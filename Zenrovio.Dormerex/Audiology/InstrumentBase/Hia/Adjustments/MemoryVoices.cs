namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Voices of the spoken indicators (values of the VoiceLanguage adjustment) that are
    /// synthetic ("android") voices.
    /// </summary>
    public enum MemoryVoices
    {
        ANDROID = 4401,
        ANDROIDMALECHILD = 4402,
        SPANISHANDROID = 4403,
        SPANISHANDROIDSECONDARY = 4404,
    }
}
