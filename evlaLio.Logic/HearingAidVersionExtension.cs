/*
 * Extension methods turn an aid's raw firmware bytes into display strings and a numeric hardware
 * id, each reading fixed byte positions and falling back to a default when the aid or array is
 * null or holds fewer than twelve bytes.
 */
using System;
using evlaLio.Common;

namespace evlaLio.Logic
{
    public static class HearingAidVersionExtension
    {
        public static string FirmwareVersionString(this IHearingAid aid)
        {
            string displayString = "Unknown";
            if ((aid != null) && (aid.FirmwareVersion != null) && (aid.FirmwareVersion.Length > 11))
            {
                // the first four bytes hold the version.
                displayString = String.Format(
                    "{0}.{1}.{2}.{3}",
                    aid.FirmwareVersion[0],
                    aid.FirmwareVersion[1],
                    aid.FirmwareVersion[2],
                    aid.FirmwareVersion[3]);
            }
            return displayString;
        }

        /// <summary>
        /// Reads indices 6 through 10 only; indices 4, 5 and 11 never appear in the result.
        /// </summary>
        public static string FirmwareConfigString(this IHearingAid aid)
        {
            string displayString = "Unknown";
            if ((aid != null) && (aid.FirmwareVersion != null) && (aid.FirmwareVersion.Length > 11))
            {
                // bytes six to ten hold the config string 
                displayString = String.Format(
                    "{0}.{1}.{2}.{3}.{4}",
                    aid.FirmwareVersion[6],
                    aid.FirmwareVersion[7],
                    aid.FirmwareVersion[8],
                    aid.FirmwareVersion[9],
                    aid.FirmwareVersion[10]);
            }
            return displayString;
        }

        /// <summary>
        /// Returns 0 for an unusable array, so a result of 0 cannot be told apart from a zero byte
        /// at index 6.
        /// </summary>
        public static int FirmwareConfigPlatformID(this IHearingAid aid)
        {
            // This value identifies the HW configuration of the device.
            int val = 0;
            if ((aid != null) && (aid.FirmwareVersion != null) && (aid.FirmwareVersion.Length > 11))
            {
                // first byte of the config string 
                val = aid.FirmwareVersion[6];
            }
            return val;
        }
    }
}
