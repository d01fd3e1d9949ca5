/*
 * Reads hearing-aid values when the aid may be null. A null aid yields fixed fallbacks: 0 battery,
 * -93 signal strength and float.MinValue volume.
 */
namespace evlaLio.Common
{
    public static class HearingAidExtensions
    {
        public static int SafeGetBatteryLevel(this IHearingAid ha)
        {
            return ha?.BatteryLevel ?? 0;
        }

        public static int SafeGetSignalStrength(this IHearingAid ha)
        {
            return ha?.SignalStrength ?? -93;
        }

        public static float SafeGetVolume(this IHearingAid ha)
        {
            return ha?.Volume ?? float.MinValue;
        }
    }
}
