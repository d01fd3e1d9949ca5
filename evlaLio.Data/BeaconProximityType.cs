/*
 * Enumerates four beacon distance classes, numbered 0 (Immediate) to 3 (Unknown).
 */
namespace evlaLio.Data
{
    public enum BeaconProximityType
    {
        Immediate,
        Near,
        Far,
        Unknown
    }
}
