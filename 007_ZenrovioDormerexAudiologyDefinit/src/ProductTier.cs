namespace Zenrovio.Dormerex.Audiology.Definition
{
    public enum ProductTier
    {
        /// <summary>
        /// The tiers start at 1, so a default of 0 matches no tier.
        /// </summary>
        EntryLevel = 1,
        Low = 2,
        Mid = 3,
        High = 4,
        Flagship = 5,
        /// <summary>
        /// Economy is 6, above Flagship, so numeric order is not a ranking of tiers.
        /// </summary>
        Economy = 6,
        NightHawk = 7,
        TeslaGreen = 8,
        TeslaGray = 9,
        TeslaBlack = 10,
        TeslaBlue = 11,
        TeslaBaseline = 12,
        Five = 5,
        Four = 4,
        Three = 3,
        Classic = 13,
        FuseII = 14,
        Plus = 15,
        Premium = 16,
        Power = 17,
        Balanced = 18,
        Sophos = 19,
    }
}
