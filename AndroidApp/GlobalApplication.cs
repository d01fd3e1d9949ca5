/*
 * Application subclass that sets up process-wide services once at startup and tracks which
 * activity is in front. The constructor switches the bundled SQLite to serialized threading before
 * any connection opens; OnCreate then starts logging, preferences, analytics, the database and the
 * hearing-aid stack in a fixed order. SetDemoModeState tears down the current Bluetooth stack,
 * installs either a simulated or a real Bluetooth manager with its dispenser into the
 * ConnectionState singleton, and RefreshAidDispensers rewires every location, phone, car and alert
 * component to that new dispenser. Activity lifecycle callbacks keep CurrentActivity and
 * IsActivityCreated current for code that needs a live activity.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.Preferences;

using evlaLio.Audiology;
using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Common.Android;
using evlaLio.Data;
using evlaLio.Location;
using evlaLio.CoreService;
using evlaLio.Logic;
using evlaLio.Logic.Android;
using Android.Support.V7.App;
using Mono.Data.Sqlite;

using FlurryZenrovio = Flurry.Analytics.FlurryAgent;
using Com.Zenrovio.Feedback;
using Android.Gms.Common;
using Flurry.Analytics;
using evlaLio.Location.Android;
using Coachmarks.Android;

namespace AndroidApp
{
    [Application(Theme = "@style/AppTheme")]
    public class GlobalApplication : Application, Application.IActivityLifecycleCallbacks
    {
        private const string TAG = "GlobalApplication";

        /// <summary>
        /// Created first in OnCreate so everything after it can log to the rolling file.
        /// </summary>
        public LoggerController LoggerController;
        NotificationBuilder _notificationBuilder;

        /// <summary>
        /// Built in OnCreate before SetDemoModeState, because RefreshAidDispensers calls
        /// UpdateDispender on it and would fail if it were still null.
        /// </summary>
        public CarMemoryDetection CarMemoryDetection;

#pragma warning disable CS0618
        public GlobalApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
#pragma warning restore CS0618
        {
            // SQLite accepts configuration changes only while the library is shut down, so it is
            // shut down, set to serialized mode (connections usable across threads) and
            // initialized again, in that order.
            sqlite3_shutdown();
            SqliteConnection.SetConfig(SQLiteConfig.Serialized);
            sqlite3_initialize();
            AppInfo = new AppInfo();
        }

        public NotificationBuilder NotificationBuilder { get { return _notificationBuilder; } }
        public AppWideAlertHandler AppAlertHandler { get; private set; }

        public IAppInfo AppInfo { get; private set; }

        [System.Runtime.InteropServices.DllImport("libsqlite3_xamarin.so")]
        internal static extern int sqlite3_shutdown();

        [System.Runtime.InteropServices.DllImport("libsqlite3_xamarin.so")]
        internal static extern int sqlite3_initialize();

        Activity _currentActivity;
        /// <summary>
        /// Set when an activity starts or resumes and cleared when that same activity stops; it may
        /// be null when no activity is visible.
        /// </summary>
        public Activity CurrentActivity
        {
            get
            {
                return _currentActivity;
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();

            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

            // Set up debug logging to File
            // This needs to be before anything else happens.
            LoggerController = new LoggerController();
            // Starts a daily rolling log file before anything else runs.
            LoggerController.StartRollingLog(NewFilePeriod.Daily, true);
            Logger.Debug("STARTING APPLICATION");

            NotificationProvider.NOTIFICATION_ICON = UIConstants.ApplicationIcon;
            // Load the Application defaults
            PreferenceManager.SetDefaultValues(Application.Context, "com.zenrovio.xfprefs", FileCreationMode.Private, Resource.Xml.application_defaults, false);

            // Registers this object for the lifecycle callbacks below, which maintain
            // CurrentActivity and IsActivityCreated.
            RegisterActivityLifecycleCallbacks(this);

            // Set up analytics
            string apiKey = "YOUR_FLURRY_API_KEY";

            FlurryAgent.Init(this, apiKey);

            // Determine if google play services is available - Google Analytics
            if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success)
            {
                AnalyticsWrapper.IsPlayServicesAvailable = true;

                // Initialize Google Analytics - GoogleAnalyticsWrapper
                GoogleAnalyticsWrapper.Initialize(this);

                FeedbackPrompt.Initialize(new ZenrovioAnalyticsTracker());
            }

            // Ensure CouchbaseInfo.EncryptionKey creation before database init
            CouchbaseDatabase.Init();

            // Ensure we transition from SQL to Couchbase if needed before first access to Couchbase
            CouchbaseMigrationUtil.CheckAndMigrateSQLDatabase();

            // Create the CarMemoryDetection only (before the StartMonitoring calls)
            CarMemoryDetection = new CarMemoryDetection();

            // Invoke after all managers setup to clean up anything not in use
            SetDemoModeState(PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey));
            ConnectionState.Instance.ShowBeacons = PersistentApplicationDefaults.GetBoolForKey(Constants.ShowBeaconOptionsKey);
        }

        public void SetDemoModeState(bool useDemo)
        {
            // When a Bluetooth manager already exists, its peripherals are disconnected, the
            // remote control manager is disposed and alert events are unhooked, so no component of
            // the old stack still reacts after the swap.
            if (ConnectionState.Instance.Bluetooth != null)
            {
                ConnectionState.Instance.Bluetooth.DisconnectFromAllPeripherals();
                if (ConnectionState.Instance.RemoteControlManager != null)
                {
                    // Must DISPOSE here so that it UnRegisters from Android's BluetoothListener
                    ConnectionState.Instance.RemoteControlManager.Dispose();
                }
                if (AppAlertHandler != null)
                {
                    AppAlertHandler.UnhookEvents();
                }
                ConnectionState.Instance.Bluetooth.PrepareToStartAgain();
            }
            // Reset
            ConnectionState.Instance.DisplaySide = FittingSide.NoConnectionSelected;
            ConnectionState.Instance.CommunicationHandler = BackgroundThreadingHandler.Instance.GetHandler;
            // Persists the choice so the next start via OnCreate picks the same mode.
            PersistentApplicationDefaults.SetBoolForKey(useDemo, Constants.DemoModeKey);

            if (useDemo)
            {
                // Get the Demo Manager and then set ASDK to use it
                var mockBluetoothDataManager = new AndroidMockBluetoothDataManager();
                // The mock manager fills both roles the simulation needs, so demo mode has no real
                // Bluetooth traffic.
                FittingBackedHearingAidDispenser<SimulatedFitting> dispenser = FittingBackedHearingAidDispenser.FromSimulation(mockBluetoothDataManager, mockBluetoothDataManager);
                ConnectionState.Instance.SetAidDispenser(dispenser);
                ConnectionState.Instance.SetBluetooth(mockBluetoothDataManager);
                ConnectionState.Instance.ResetRemoteControlManager();
            }
            else
            {
                var bluetoothDataManager = new BluetoothDataManager(BackgroundThreadingHandler.Instance.GetHandler);
                FittingBackedHearingAidDispenser<BluetoothFitting> dispenser = FittingBackedHearingAidDispenser.FromPeripheralProvider(bluetoothDataManager,  // this implements IAidCharacteristicSource
                                                                                                                                       bluetoothDataManager,  // this implements IBluetooth
                                                                                                                                       bluetoothDataManager); // this implements IPeripheralProvider

                ConnectionState.Instance.SetAidDispenser(dispenser);
                ConnectionState.Instance.SetBluetooth(bluetoothDataManager);
                ConnectionState.Instance.ResetRemoteControlManager();
                // Only the real manager is started here; the mock one gets no Start call.
                bluetoothDataManager.Start();
            }

            // A fresh notification builder is bound to the newly installed dispenser and shared
            // through ConnectionState.
            _notificationBuilder = new NotificationBuilder(ConnectionState.Instance.AidDispenser);
            ConnectionState.Instance.NotificationBuilder = _notificationBuilder;

            RefreshAidDispensers();
        }

        /// <summary>
        /// Points every dependent coordinator and strategy at the current ConnectionState
        /// dispenser; SetDemoModeState calls it after each swap so none of them keeps the old
        /// dispenser.
        /// </summary>
        private void RefreshAidDispensers()
        {
            GeoLocationCoordinator.Instance.StartMonitoringAidsForDisconnection(ConnectionState.Instance.AidDispenser);
            BeaconLocationCoordinator.Instance.WireUpAids(ConnectionState.Instance.AidDispenser);
            InRegionGeoMemoryReturn.Create(ConnectionState.Instance.AidDispenser);

            // Auto Memory for Geo Sounds
            GeoLocationCoordinator.Instance.InjectStrategy(new MemoryFencingStrategy(ConnectionState.Instance.AidDispenser));

            // Auto Memory for Beacon Sounds
            BeaconLocationCoordinator.Instance.InjectStrategy(new MemoryFencingForBeaconStrategy(ConnectionState.Instance.AidDispenser, BeaconLocationCoordinator.Instance.OverrideBeaconMemory));

            // Injecting the Aidispender to the car memory class
            CarMemoryDetection.UpdateDispender(ConnectionState.Instance.AidDispenser);

            // Auto Memory for Phone Calls
            PhoneCoordinator.Instance.InjectStrategy(new PhoneMemoryStrategy(ConnectionState.Instance.AidDispenser));

            // Phone monitoring starts only when a phone auto-memory has been saved; ringtone
            // listening depends separately on its own preference.
            if (AutostreamMemoryAccess.GetAutostreamMemory(AutomaticMemoryType.Phone) != null)
            {
                PhoneCoordinator.Instance.Start();
            }
            if (PersistentApplicationDefaults.GetBoolForKey(Resources.GetString(Resource.String.RingtonePauseEnabledKey)))
            {
                PhoneCoordinator.Instance.StartListeningForRingTone();
            }

            // Start managing alert posting UI (since the AppWideAlertHandler has all the events around known fitting issues)
            if (AppAlertHandler == null)
            {
                AppAlertHandler = new AppWideAlertHandler(ConnectionState.Instance.Bluetooth, ConnectionState.Instance.AidDispenser);
            }
            else
            {
                AppAlertHandler.UpdateDispenser(ConnectionState.Instance.Bluetooth, ConnectionState.Instance.AidDispenser);
            }
        }

        /// <summary>
        /// True while an activity is resumed. When one activity replaces another, Android pauses
        /// the old one before resuming the new one, so the flag ends true.
        /// </summary>
        public static bool IsActivityCreated { get; private set; }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
            IsActivityCreated = false;
        }

        public void OnActivityResumed(Activity activity)
        {
            IsActivityCreated = true;
            _currentActivity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            _currentActivity = activity;
            Logger.Debug(TAG + activity.LocalClassName + " OnActivityStarted");
        }

        public void OnActivityStopped(Activity activity)
        {
            // A new activity starts before the previous one stops, so the check keeps the stop of
            // the old activity from clearing the reference to the new one.
            if(activity == _currentActivity)
                _currentActivity = null;
        }

        /// <summary>
        /// Implements the tracker interface that FeedbackPrompt.Initialize takes; its SendEvent
        /// overloads and Dispose take no action.
        /// </summary>
        class ZenrovioAnalyticsTracker : Java.Lang.Object, Com.Zenrovio.Zenrovioanalytictracker.IZenrovioAnalyticTracker
        {
            public void SendEvent(string p0, string p1)
            {
            }

            public void SendEvent(string p0, string p1, string p2)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
