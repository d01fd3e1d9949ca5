/*
 * Connection speed levels, where Fast and Slow are aliases with the same values as High and Low.
 */
namespace evlaLio.Bluetooth
{
    public enum ConnectionSpeed
    {
        High = 0,
        Default = 1,
        Low = 2,
        Fast = High,
        Slow = Low
    }
}
