namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// How the instruments of a fitting are set up by best fit: Normal (the pairing decides), as
    /// one aid, as a pair, as a pair kept in sync, or with the NAL-RP settings.
    /// </summary>
    public enum BestFitFitting
    {
        Normal = 0,
        Monaural = 1,
        Binaural = 2,
        BinauralSync = 3,
        BestFit_NAL_RP = 4
    }
}
