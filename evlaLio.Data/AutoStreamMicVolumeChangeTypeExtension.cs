/*
 * Extension methods on AutoStreamMicVolumeChangeType that build an AutoStreamMicVolumeChange
 * through its Create factory and read one property from it. A second group maps
 * AutomaticMemoryType values to localized display names through StringProvider. The methods keep
 * no state, so they can be called in any order.
 */
using evlaLio.Common;

namespace evlaLio.Data
{
    public static class AutoStreamMicVolumeChangeTypeExtension
    {
        public static AutoStreamMicVolumeChange GetVolumeChange(this AutoStreamMicVolumeChangeType value)
        {
            return AutoStreamMicVolumeChange.Create(value);
        }

        public static string GetDescription(this AutoStreamMicVolumeChangeType value)
        {
            // Each call builds a new AutoStreamMicVolumeChange just to read one property; a caller
            // needing several values can call GetVolumeChange once and read them all from it.
            var volumeChange = AutoStreamMicVolumeChange.Create(value);
            return volumeChange.Description;
        }

        public static double GetVolumeMultiplier(this AutoStreamMicVolumeChangeType value)
        {
            var volumeChange = AutoStreamMicVolumeChange.Create(value);
            return volumeChange.VolumeMultiplier;
        }

        public static int GetIndex(this AutoStreamMicVolumeChangeType value)
        {
            return AutoStreamMicVolumeChange.GetIndexForVolumeChangeType(value);
        }

        public static string GetAutomaticMemoryName(this AutomaticMemoryType value)
        {
            switch(value)
            {
                case AutomaticMemoryType.Car:
                    return StringProvider.GetString("car_memory");
                case AutomaticMemoryType.Other:
                    return StringProvider.GetString("other");
                case AutomaticMemoryType.Phone:
                    return StringProvider.GetString("phone");
                case AutomaticMemoryType.IBeacon:
                    return StringProvider.GetString("beacon");
                // Any value without a case gets an empty string rather than an exception, so
                // callers should be ready for a blank name.
                default:
                    return string.Empty;
            }
        }
    }
}
