/*
 * Passes activity recognition results on to its own subscribers. Enabling subscribes to the static
 * ActivityDetectionService event and asks a location provider, created on first use, to start
 * detection. Disabling undoes both, and Dispose also disconnects and drops the provider.
 */
using System;

namespace evlaLio.Location.Android
{
    /// <summary>
    /// Activity updates for car memory detection: while enabled, the phone's activity recognition
    /// runs and each detected activity is raised as ActivityUpdated.
    /// </summary>
    public class ActivityDetectionListener : IActivityDetectionListener
    {
        private IGenericLocationProvider _provider;

        public event EventHandler<ActivityDetectionChangedEventArgs> ActivityUpdated;

        public void EnableCarMemory()
        {
            // Removing first stops repeated enables from subscribing twice, which would raise each
            // result twice.
            ActivityDetectionService.ActivityDetected -= HandleActivityDetected;
            ActivityDetectionService.ActivityDetected += HandleActivityDetected;
            if (_provider == null)
            {
                // The provider is created once and kept across DisableCarMemory until Dispose.
                _provider = LocationFactory.GetLocationProvider(global::Android.App.Application.Context, null, null, null);
            }
            _provider.EnableActivityDetection();
        }

        public void DisableCarMemory()
        {
            ActivityDetectionService.ActivityDetected -= HandleActivityDetected;
            if (_provider != null)
            {
                _provider.DisableActivityDetection();
            }
        }

        public void Dispose()
        {
            DisableCarMemory();
            if (_provider != null)
            {
                _provider.DisconnectAndDispose();
                _provider = null;
            }
        }

        private void HandleActivityDetected(object sender, ActivityDetectionChangedEventArgs e)
        {
            // The local copy keeps a subscriber removed on another thread from leaving a null
            // handler between the check and the call.
            var handler = ActivityUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
