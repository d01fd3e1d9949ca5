/*
 * Ways of choosing memory for a write, numbered 0 to 4 starting from SmallestRange.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public enum WriteStrategy : int
    {
        SmallestRange = 0,
        AllModifiedRanges,
        SpecificLocations,
        OverWrite,
        SparseWrite,
    };
}
