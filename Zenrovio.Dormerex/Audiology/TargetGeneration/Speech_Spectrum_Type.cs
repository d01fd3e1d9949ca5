namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// The speech spectrum given to the engines (TargetInputs.SpeechSpectrumType).
    /// </summary>
    public enum Speech_Spectrum_Type
    {
        SSIF = 0
    }
}
