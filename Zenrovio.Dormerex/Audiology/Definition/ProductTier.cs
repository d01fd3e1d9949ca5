/*
 * Numbers product tiers from EntryLevel 1 to Flagship 5 and Economy 6. Tier1 to Tier6 are second
 * names for those numbers, so a value may print under either name.
 */
namespace Zenrovio.Dormerex.Audiology.Definition
{
    public enum ProductTier
    {
        EntryLevel = 1,
        Low = 2,
        Mid = 3,
        High = 4,
        Flagship = 5,
        Economy = 6,
        NightHawk = 7,
        TeslaGreen = 8,
        TeslaGray = 9,
        TeslaBlack = 10,
        TeslaBlue = 11,
        TeslaBaseline = 12,
        /// <summary>
        /// Five, Four and Three equal Flagship, High and Mid.
        /// </summary>
        Five = 5,
        Four = 4,
        Three = 3,
        Classic = 13,
        FuseII = 14,
        Plus = 15,
        Premium = 16,
        Tier1 = EntryLevel,
        Tier2 = Low,
        Tier3 = Mid,
        Tier4 = High,
        Tier5 = Flagship,
        Tier6 = Economy,
        BasicSetting = 4401,
        GoodSetting = 4402,
        SimplySetting = 4403,
        White = 4404,
        Power = 17,
        Balanced = 18,
        Sophos = 19,
        // Names the Opal files use.
        Standard = 22000,
    }
}
