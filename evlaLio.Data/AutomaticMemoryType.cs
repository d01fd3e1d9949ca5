/*
 * Enumerates kinds of automatic memory; members without explicit values take 0 to 3.
 */
namespace evlaLio.Data
{
    public enum AutomaticMemoryType
    {
        Car,
        Other, 
        Phone,
        IBeacon,
        Off = -1,
        AutoStreaming = 4,
        /// <summary>
        /// Shares value 2 with Phone, so the two compare equal.
        /// </summary>
        PhoneAutostreaming = Phone,
        DaysSince = 5,
        WHEREAMI = 6,
        LastIPhoneMemory = 7,
        LastIAudioMemory = 8
    }
}
