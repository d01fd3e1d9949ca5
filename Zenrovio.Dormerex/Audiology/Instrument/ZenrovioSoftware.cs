namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Code of the software that branded an instrument, stored in the V1 audiology identity MDA.
    /// A cleared MDA reads as Unknown.
    /// </summary>
    public enum ZenrovioSoftware
    {
        Unknown = 0
    }
}
