/*
 * Decides whether the CPED feature is available for a given platform number and firmware version,
 * and builds a per-user file path named after it. CPEDSupported tries the version rule in
 * IsCompatibleCPEDVersion first. It then checks a date cutoff read through the Today provider, and
 * finally treats a missing or major-zero firmware version as supported.
 */
namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.IO;

    public static class AudienceLocaleSupportedFeature
    {
        /// <summary>
        /// Today is a public static mutable field, so assigning a different provider changes the
        /// clock seen by every call to CPEDSupported.
        /// </summary>
        public static ICurrentDateTimeProvider Today = new CurrentDateTimeProvider();
        public static bool CPEDSupported(int platform, Version firmwareVersion = null)
        {
            if (IsCompatibleCPEDVersion(platform, firmwareVersion))
            {
                return true;
            }

            var dateDrivenFeatures = new DateDrivenFeatures();
            // Once the current time passes the feature date, every platform and version returns
            // true.
            if (Today.Now > dateDrivenFeatures.DateTimeOfFeature(DateDrivenFeatures.Feature.CPEDAvailable))
                {
                    return true;
                }

            if (firmwareVersion == null)
            {
                return true;
            }

            if (firmwareVersion != null && firmwareVersion.Major == 0)
            {
                return true;
            }

            return false;
        }

        public static bool IsCompatibleCPEDVersion(int platform, Version firmwareVersion)
        {
            if (firmwareVersion != null && firmwareVersion.Major == 2 && platform == 6)
            {
                // Platform 6 with firmware 2.6.50 or 2.7.50 passes, 2.6.49 fails, and 2.8.0 passes
                // through Minor > 7; a two-part version such as 2.7 has Build -1 and fails.
                if ((firmwareVersion.Minor == 6 && firmwareVersion.Build >= 50) || (firmwareVersion.Minor == 7 && firmwareVersion.Build >= 50) || (firmwareVersion.Minor > 7))
                {
                    return true;
                }
            }
            else if (firmwareVersion != null && platform == 8)
            {
                // Platform 8 accepts any non-null firmware version.
                return true;
            }

            return false;
        }

        public static string DisplayCPEDPath()
        {
            // Only the path under the user's local application data folder is built; the file is
            // neither checked nor read.
            return Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Zenrovio Laboratories"), "InspireOS"), "DisplayCPED.txt");
        }
    }
}
