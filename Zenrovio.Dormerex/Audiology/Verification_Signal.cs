namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The test signal targets are verified with; its number is what the DSL library takes as the
    /// verification signal.
    /// </summary>
    public enum Verification_Signal
    {
        SPEECH = 0,
        FLAT = 1,
        CARROT_BRSA = 2
    }
}
