/*
 * Describes a beacon region by UUID, 16-bit major and minor numbers, identifier and proximity
 * choice.
 */
namespace evlaLio.Data
{
    public interface IBeaconRegion
    {
        string ProximityUUID { get; set; }
        ushort Major { get; set; }
        ushort Minor { get; set; }
        string Identifier { get; set; }
        int ProximityChoice { get; set; }
    }
}
