namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The kind of earpiece on an instrument; Unknown (0), also None, is none chosen. Mould is the
    /// earmold.
    /// </summary>
    public enum EarpieceType
    {
        Unknown = 0,
        Earbud = 1,
        Earmold = 2,
        CustomAP = 3,
        EarMoldModelingVents = 4,
        EarMoldStandardVents = 5,
        Silicone = 6,
        Standard = 7,
        Mould = Earmold,
        CustomEarmold = CustomAP,
        Undefined = Unknown,
        None = Unknown
    }
}
