/*
 * Sends analytics hits to Google Analytics through one process-wide tracker. Initialize must run
 * before GetInstance, which throws until then. Later Initialize calls keep the first instance.
 * Every logging method reads the demo-mode flag from PersistentApplicationDefaults on each call.
 * When the flag is set, the method prefixes the name with "DEMO_MODE_", so demo traffic can be
 * told apart in reports.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Analytics;

namespace evlaLio.Common.Android
{
    public class GoogleAnalyticsWrapper
    {
        /// <summary>
        /// Shared instance created by Initialize; null until then.
        /// </summary>
        private static GoogleAnalyticsWrapper _googleAnalyticsWrapper;
        private readonly Tracker _googleAnalyticsTracker;

        public string TrackingId = "UA-XXXXXXXX-X";

        public static GoogleAnalyticsWrapper GetInstance()
        {
            if (_googleAnalyticsWrapper != null)
            {
                return _googleAnalyticsWrapper;
            }
            throw new Exception("The Google Analytics Tracker has not been initialized! Please initialize the tracker in your base Application class.");
        }

        public static void Initialize(Context context)
        {
            if (_googleAnalyticsWrapper == null)
            {
                _googleAnalyticsWrapper = new GoogleAnalyticsWrapper(context);
            }
        }

        /// <summary>
        /// Field initializers run before this body, so TrackingId is already set when NewTracker
        /// reads it. Queued hits are dispatched every 10 seconds, and uncaught exceptions and
        /// activity starts are reported automatically.
        /// </summary>
        private GoogleAnalyticsWrapper(Context context)
        {
            var analytics = GoogleAnalytics.GetInstance(context);
            analytics.SetLocalDispatchPeriod(10); // Dispatch analaytics hits every 10 seconds

            _googleAnalyticsTracker = analytics.NewTracker(TrackingId);
            _googleAnalyticsTracker.EnableExceptionReporting(true);
            _googleAnalyticsTracker.EnableAutoActivityTracking(true);
        }

        public void LogEvent(string key)
        {
            var demoMode = PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);
            var category = demoMode ? "DEMO_MODE_" : "";
            // Uses the category "Misc" and puts the prefixed, Logger-mapped key in the action. For
            // example, key "X" in demo mode gives an action of "DEMO_MODE_" followed by the mapped
            // "X".
            var analyticsEvent = new HitBuilders.EventBuilder("Misc", category + Logger.GetKeyForLog(key));
            _googleAnalyticsTracker.Send(analyticsEvent.Build());
        }

        public void LogEvent(string key, IDictionary<string, string> data)
        {
            var demoMode = PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);
            var prefix = demoMode ? "DEMO_MODE_" : "";
            var category = prefix + Logger.GetKeyForLog(key);

            // Sends one hit per entry, with the entry key as label and the entry value as action;
            // an empty dictionary sends nothing.
            foreach (var data_Label in data.Keys)
            {
                var analyticsEvent = new HitBuilders.EventBuilder().SetCategory(category).SetLabel(data_Label).SetAction(data[data_Label]);
                _googleAnalyticsTracker.Send(analyticsEvent.Build());
            }
        }

        public void LogEvent(string key, string value)
        {
            var demoMode = PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);
            var prefix = demoMode ? "DEMO_MODE_" : "";
            var category = prefix + Logger.GetKeyForLog(key);

            var analyticsEvent =
                new HitBuilders.EventBuilder().SetCategory(category).SetAction(value);
            _googleAnalyticsTracker.Send(analyticsEvent.Build());
        }

        public void SetScreenName(string screenName)
        {
            var demoMode = PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);
            var prefix = demoMode ? "DEMO_MODE_" : "";

            // The screen name is set on the tracker first, so the screen-view hit sent next
            // carries it.
            _googleAnalyticsTracker.SetScreenName(prefix + screenName);
            _googleAnalyticsTracker.Send(new HitBuilders.ScreenViewBuilder().Build());
        }
    }
}
