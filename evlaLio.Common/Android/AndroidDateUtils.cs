/*
 * Converts between DateTime and millisecond counts since the Unix epoch at midnight UTC on 1
 * January 1970, returning local time on the way in and converting to UTC on the way out.
 */
using System;

namespace evlaLio.Common.Android
{
    public static class AndroidDateUtils
    {
        public static DateTime FromAndroidDate(long time)
        {
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // For example, 86400000 gives 2 January 1970 00:00 UTC, which is then shifted to the
            // device's local zone.
            date = date.AddMilliseconds(time);
            date = date.ToLocalTime();
            return date;
        }

        public static long ToAndroidDate(DateTime time)
        {
            time = time.ToUniversalTime();
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The cast truncates any fractional millisecond toward zero.
            return (long)(time - date).TotalMilliseconds;
        }
    }
}
