/*
 * Routes analytics calls either to the Google Analytics wrapper or to Flurry, depending on
 * IsPlayServicesAvailable. The Google path needs GoogleAnalyticsWrapper.Initialize to have run
 * first, or GetInstance throws.
 */
using System.Collections.Generic;
using Android.Gms.Common;
using Flurry.Analytics;
using evlaLio.Common.Android;

namespace evlaLio.Common
{
    public class AnalyticsWrapper
    {
        /// <summary>
        /// Set by the app; while it is false, events go to Flurry.
        /// </summary>
        public static bool IsPlayServicesAvailable;

        public static void Log(string key)
        {
            if (IsPlayServicesAvailable)
            {
                GoogleAnalyticsWrapper.GetInstance().LogEvent(key);
            }
            else
            {
                FlurryAgent.LogEvent(Logger.GetKeyForLog(key));
            }
        }

        public static void Log(string key, Dictionary<string, string> data)
        {
            if (IsPlayServicesAvailable)
            {
                GoogleAnalyticsWrapper.GetInstance().LogEvent(key, data);
            }
            else
            {
                FlurryAgent.LogEvent(key, DictionaryMapper.ToPlatformDictionary(data));
            }
        }

        /// <summary>
        /// Without Play services, screen names are not logged at all.
        /// </summary>
        public static void LogScreen(string screenName)
        {
            if (IsPlayServicesAvailable)
            {
                GoogleAnalyticsWrapper.GetInstance().SetScreenName(screenName);
            }
        }

        /// <summary>
        /// Calls are likewise dropped when Play services are unavailable.
        /// </summary>
        public static void Log(string category, string value)
        {
            if (IsPlayServicesAvailable)
            {
                GoogleAnalyticsWrapper.GetInstance().LogEvent(category, value);
            }
        }
    }
}
