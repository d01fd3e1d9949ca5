namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// What a speech phrase of the voice array is mapped to.
    /// </summary>
    public enum SpeechMappingSources
    {
        NOTAPPLICABLE = 0,
        PHONECROS = 1,
        PHONEBICROS = 2,
    }
}
