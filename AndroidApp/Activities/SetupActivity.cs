/*
 * Runs first-run setup and reconnection: every resume stops the button overlay service and calls
 * PerformInitializationChecks, which walks a chain of gates and stops at the first one that must
 * wait. A waiting gate starts asynchronous work that re-enters the chain later: asset copying
 * calls it again on success, and a Bluetooth scan ends in HandleDoneScan. The scan binds
 * BLEScanService, registers a broadcast receiver, and fills lists of found and bonded devices that
 * the confirmation fragment reads through GetBondedDevices. Successful paths end in
 * BleDeviceSelected, which hands the chosen addresses to ConnectionState and switches to
 * MainActivity.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Coachmarks.Android;

using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Common.Android;
using evlaLio.Data;
using evlaLio.Logic;
using evlaLio.Location.Android;

using AssetCopier;
using AndroidApp.Fragments.Setup;
using AndroidApp.Helpers;
using AndroidApp.Services;
using AndroidApp.Views;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Com.Zenrovio.Bledevice.Scan;
using Android.Runtime;
using System.IO;
using System.Linq;

namespace AndroidApp.Activities
{
	/// <summary>
	/// Callbacks the setup confirmation fragment uses to rescan, open system settings, read the
	/// scan results and commit a choice.
	/// </summary>
	public interface ISetupConfirmationParent
	{
		void ScanForBondedHearingAids();
		void BleDeviceSelected(IEnumerable<string> btDevices);
		void OpenBluetoothSettings();
		List<ConfirmationListItem> GetBondedDevices();
	}

	public interface ISetupTutorialParent
	{
		void StartDemoMode();
	}


	/// <summary>
	/// Raises Bonded only when the bond-state extra equals 12; a missing extra reads as -1 and is
	/// ignored.
	/// </summary>
	class BtRec : BroadcastReceiver
	{
		public event EventHandler Bonded;

		public override void OnReceive(Context context, Intent intent)
		{
			int state = intent.GetIntExtra(BluetoothDevice.ExtraBondState, -1);
			if (state == 12)
			{
				Android.Util.Log.Debug("MainActivity:BondRec", "Bonded with aid");
				if (this.Bonded != null)
				{
					// Passes null event args, so handlers must not rely on them.
					this.Bonded(this, null);
				}
			}
		}
	}

	[Activity(ParentActivity = typeof (MainActivity), Theme = "@style/AppThemeNormalActionBar", Exported = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SetupActivity : BaseActivity, ISetupConfirmationParent, ISetupTutorialParent
    {
		private LinearLayout _layout;
		private AndroidCoachmarkFactory _factory;
		private GenericMessageListener _coachmarkDismissedListener;

		/// <summary>
		/// Action the listener created in OnCreate subscribes to; it is also handed to the
		/// coachmark factory in OpenBluetoothSettings.
		/// </summary>
		private const string ActionSetupCoachmarksDismissed = "com.zenrovio.xf.android.setup.cmdismissed";
    	/// <summary>
    	/// Makes the location permission gate block at most once per activity instance; later
    	/// checks move on whether or not permission was granted.
    	/// </summary>
    	private bool _haveRequestedLocationsPermissionsPreviously;
        protected override void OnCreate (Bundle savedInstanceState)
        {
			// Window features must be requested before the content view is set.
			base.RequestWindowFeature(WindowFeatures.IndeterminateProgress);

			// Must be set before SetupActionBar reads it below.
			_showCustomActionBar = ActionBarVisibility.ShowDefaultActionBar;
			   
            base.OnCreate (savedInstanceState);

            SetContentView(Resource.Layout.activity_lobby);

			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

			SetSupportActionBar(toolbar);

			this.SetupActionBar();

			_layout = FindViewById<LinearLayout> (Resource.Id.layout);

       		SupportActionBar.SetDisplayHomeAsUpEnabled(false);
			SupportActionBar.SetDisplayShowHomeEnabled(false);

			// When this action arrives, HandleMessagedReceived starts the button overlay service;
			// OnResume stops that service again when the user returns.
			_coachmarkDismissedListener = new GenericMessageListener (new[] { SetupActivity.ActionSetupCoachmarksDismissed });
			_coachmarkDismissedListener.MessagedReceived += this.HandleMessagedReceived;

			_factory = new AndroidCoachmarkFactory (this);
        }

		protected override bool CheckForBluetoothOnResume ()
		{
			return false;
		}

		private bool AppNotInitialized() {
			return PersistentApplicationDefaults.AppNotInitialized();
		}

		private void SaveInitializationSuccessful() {
			PersistentApplicationDefaults.SaveInitializationSuccessful();
		}

		/// <summary>
		/// Shows a progress message, copies bundled assets on a background task and checks the
		/// result in the continuation. No space or an unknown error shows a single Exit prompt that
		/// ends the process. Success records initialization, clears the indicator and reruns the
		/// checks on the UI thread, which then pass the asset gate.
		/// </summary>
		void CopyAssets ()
		{
			try
			{
				this.StartShowingActivityIndicator(Resources.GetString(Resource.String.copying_ring_tone));
			
				Task.Factory.StartNew(()=>AssetCopier.CopyAssetsToPersonalFolder.LoadAssetsToPersonalFolder(Assets, this)).ContinueWith((x)=>{

					if (x.Result == AssetCopier.CopyResult.NoStorageSpace)
					{
						AndroidUtils.ShowPromptWithOneOption(this,
							Resources.GetString(Resource.String.no_space_title),
							String.Format(Resources.GetString(Resource.String.no_space_message), ((GlobalApplication) Android.App.Application.Context).AppInfo.Title), 
							Resources.GetString(Resource.String.exit),
							() => {System.Environment.Exit(0);}, false);
						return;
					}

					if (x.Result == AssetCopier.CopyResult.UnknownError)
					{
						AndroidUtils.ShowPromptWithOneOption(this,
						                                     Resources.GetString(Resource.String.copy_error_title),
						                                     String.Format(Resources.GetString(Resource.String.copy_error_message),((GlobalApplication)Android.App.Application.Context).AppInfo.Title), 
						                                     Resources.GetString(Resource.String.exit),
						                                     () => {System.Environment.Exit(0);}, false);
						return;
					}

					//otherwise we are fine!
					SaveInitializationSuccessful();
					this.StopShowingActivityIndicator();
					RunOnUiThread(() => PerformInitializationChecks());
				});
			}
			catch (Exception)
			{
			}
		}



		/// <summary>
		/// Returns true when setup is settled here and false when a step is waiting. The order of
		/// gates matters: permission, asset copy, Bluetooth, demo mode, existing connection, then
		/// connected peripherals. Each later gate assumes the earlier ones passed.
		/// </summary>
		public bool PerformInitializationChecks() {

			if(!_haveRequestedLocationsPermissionsPreviously 
				&& !PermissionsHelper.GetLocationPermission(this))
			{
				_haveRequestedLocationsPermissionsPreviously = true;
				return false;
			}

			if (AppNotInitialized()) {
				CopyAssets();
				return false;
			}

			if(!this.CheckForBluetoothEnabledness())
				return false;

			// Demo mode continues with an empty address list.
			if (PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey)) {
				this.BleDeviceSelected (new List<string> ());
				return true;
			}

			// A connection that already exists or is pending needs no setup, so this screen
			// closes.
			if (ConnectionState.Instance.HasConnectionOrPending ()) {
				Finish ();
			} else {
				var existingPeripherals = ConnectionState.Instance.Bluetooth.RetrieveConnectedPeripherals ();
				// We don't care about which aid is connected, just that both are connected.
				if (existingPeripherals != null && existingPeripherals.Count != 0 &&
					existingPeripherals.Count == PersistentApplicationDefaults.GetSavedAddressCount ()) {
					var leftVersion = PersistentApplicationDefaults.GetStringForKey("LeftFirmwareVersion");
					var rightVersion = PersistentApplicationDefaults.GetStringForKey("RightFirmwareVersion");
					// The side follows which firmware versions are stored: none gives None, both
					// give Bilateral, only right gives Right, and only left gives Left.
					if (leftVersion == null && rightVersion == null) {
						ConnectionState.Instance.DisplaySide = FittingSide.None;
					} else if (leftVersion != null && rightVersion != null) {
						ConnectionState.Instance.DisplaySide = FittingSide.Bilateral;
					} else if (leftVersion == null) {
						ConnectionState.Instance.DisplaySide = FittingSide.Right;
					} else {
						ConnectionState.Instance.DisplaySide = FittingSide.Left;
					}

					this.BleDeviceSelected (existingPeripherals);
				} else {
					StartScanForHearingAids ();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// With clearBackstack, every back-stack entry is popped first, so the confirmation
		/// fragment becomes the only entry. CommitAllowingStateLoss avoids an exception when this
		/// runs after the activity state has been saved.
		/// </summary>
		private void NavigateTo_Setup(bool clearBackstack=false) {
			RunOnUiThread(() => {
				if (clearBackstack) {
					this.FragmentManager.PopBackStack(null, PopBackStackFlags.Inclusive);
				}

				var setupConfirmationFragment = new SetupConfirmationFragment();
				var fragmentTx = this.FragmentManager.BeginTransaction ();
				fragmentTx.Replace(Resource.Id.layout, setupConfirmationFragment);
				fragmentTx.AddToBackStack(null);
                fragmentTx.CommitAllowingStateLoss();
			});
		}

		/// <summary>
		/// The indicator stays up until HandleDoneScan or OnPause clears it.
		/// </summary>
		private void StartScanForHearingAids()
		{
			this.StartShowingActivityIndicator(Resources.GetString(Resource.String.device_discovery_title));
			this.ScanForBondedHearingAids();
		}

		private void HandleMessagedReceived (object sender, StringEventArgs e)
		{
			var intent = new Intent(Android.App.Application.Context, typeof(ButtonOverlayService));
			// Tells the overlay service that its destination is setup.
			intent.PutExtra("com.zenrovio.xf.android.services.buttonoverlay.destinationkey", "setup");
			this.StartService(intent);
		}

		/// <summary>
		/// Stores the addresses as pending connections for MainActivity, which ClearTop brings to
		/// the top of the task, then closes this screen.
		/// </summary>
		public void BleDeviceSelected(IEnumerable<string> btDevices) {
			Logger.Debug ("In Setup, BLEDeviceSelected!");
			ConnectionState.Instance.PendingConnections = btDevices;
			var newStageIntent = new Intent(this, typeof(MainActivity));
            newStageIntent.AddFlags(ActivityFlags.ClearTop);
			StartActivity (newStageIntent);
			Finish ();
		}

		public void StartDemoMode() {
			((GlobalApplication) Android.App.Application.Context).SetDemoModeState(true);
			BleDeviceSelected(new List<string>());
		}

		protected override void OnResume() {
			base.OnResume ();
			// Stops any overlay started from the coachmark listener before the checks run again.
			ButtonOverlayService.StopService(Android.App.Application.Context);
			this.PerformInitializationChecks();
		}

		protected override void OnStop() {
			base.OnStop();
		}

		protected override void OnPause()
		{
			base.OnPause ();

			this.StopShowingActivityIndicator ();
		}

		public override void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
		}

		private static IntentFilter makeScanUpdateIntentFilter ()
		{
			IntentFilter intentFilter = new IntentFilter ();
			intentFilter.AddAction (BLEScanService.ActionNewDeviceFound);
			intentFilter.AddAction (BLEScanService.ActionScanComplete);
			return intentFilter;
		}

		/// <summary>
		/// Back with one or no back-stack entry closes the activity instead of popping the last
		/// fragment.
		/// </summary>
		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back && FragmentManager.BackStackEntryCount <= 1) {
				Finish ();
				return true;
			}
			return base.OnKeyDown (keyCode, e);
		}

		/// <summary>
		/// Resets both result lists before each scan; OnServiceConnected calls this once the
		/// service is bound.
		/// </summary>
		private void StartScan()
		{
			_devicesFound = new List<string>();
			_bondedDevicesFound = new List<ConfirmationListItem>();
			mBleScanService.GetZenrovioAids();
		}

		/// <summary>
		/// Releases any earlier receiver and binding first, so a rescan never registers twice. Both
		/// are held on the application context; AutoCreate creates the service if needed, and
		/// OnServiceConnected then begins the scan.
		/// </summary>
		public void ScanForBondedHearingAids ()
		{
			this.ReleaseScan ();
			this.mServiceConnection = new ScanServiceConnection (this);
			this.mScanUpdateReceiver = new ScanBroadcastReceiver (this);
			Android.App.Application.Context.RegisterReceiver (mScanUpdateReceiver, makeScanUpdateIntentFilter ());
			Intent bindItent = new Intent (Android.App.Application.Context, typeof(Com.Zenrovio.Bledevice.Scan.BLEScanService));
			Android.App.Application.Context.BindService (bindItent, mServiceConnection, Bind.AutoCreate);
		}

		/// <summary>
		/// The null checks and field resets make repeated calls harmless, including from OnDestroy
		/// after a scan has already finished.
		/// </summary>
		private void ReleaseScan ()
		{
			if (mScanUpdateReceiver != null)
			{
				Android.App.Application.Context.UnregisterReceiver (mScanUpdateReceiver);
				mScanUpdateReceiver = null;
			}
			if (mServiceConnection != null)
			{
				Android.App.Application.Context.UnbindService (mServiceConnection);
				mServiceConnection = null;
			}
		}

		protected override void OnDestroy ()
		{
			this.ReleaseScan ();
			base.OnDestroy ();
		}

		/// <summary>
		/// A null receiver means the scan was already released, so repeated completion messages are
		/// ignored.
		/// </summary>
		private void HandleDoneScan()
		{
			if (mScanUpdateReceiver == null)
				return;
			this.StopShowingActivityIndicator();
			this.ReleaseScan();

			// Exactly two bonded aids are taken as a complete set and selected directly.
			if (_bondedDevicesFound != null && _bondedDevicesFound.Count == 2)
			{
				var btAddresses = new List<string>();
				foreach (var bondedDeviceFound in _bondedDevicesFound)
				{
					btAddresses.Add(bondedDeviceFound.Address);
				}

				this.BleDeviceSelected(btAddresses);
			}
			else
			{
				// Otherwise devices bonded in the system are merged in. With none at all, the user
				// chooses between demo mode and the manual confirmation screen; with some, the
				// confirmation screen opens.
				UpdateBondedDeviceListWithAllBondedDevices();
				if (_bondedDevicesFound == null || _bondedDevicesFound.Count == 0)
				{
					AndroidUtils.ShowPromptWithTwoOptions(this, 
					                                      StringProvider.GetString("no_aids_detected_title"),
					                                      StringProvider.GetString("no_aids_detected_message"), 
					                                      StringProvider.GetString("SwitchToDemoMode"), 
					                                      StringProvider.GetString("Continue"),
					                                      StartDemoMode,
					                                      delegate
					{
						NavigateTo_Setup(true);
					});
				}
				else
				{
					NavigateTo_Setup(true);
				}
			}
		}

		public void OpenBluetoothSettings()
		{
			var intent = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
			StartActivity(intent);
			// Coachmarks are laid over _layout while system settings open, and the factory
			// receives the action the listener from OnCreate watches.
			_factory.Create(BluetoothSettingsCoachmarks.GetInitialSetupCoachmarks(_layout), CoachmarksHelpers.GetPagingOptions(), ActionSetupCoachmarksDismissed);
		}

		private ScanBroadcastReceiver mScanUpdateReceiver;
		private ScanServiceConnection mServiceConnection;
		private BLEScanService mBleScanService;

		private List<string> _devicesFound	;
		private List<ConfirmationListItem> _bondedDevicesFound;

		class ScanBroadcastReceiver : BroadcastReceiver
		{
			/// <summary>
			/// Held weakly so the receiver, registered on the application context, does not keep a
			/// destroyed activity alive.
			/// </summary>
			private WeakReference<SetupActivity> mActivity;
			public ScanBroadcastReceiver(SetupActivity activity)
			{
				mActivity = new WeakReference<SetupActivity>(activity);
			}

			public override void OnReceive(Context context, Intent intent)
			{
				var action = intent.Action;
				SetupActivity activity;
				// Broadcasts are dropped once the activity is gone or finishing.
				if(mActivity.TryGetTarget(out activity) && !activity.IsFinishing)
				{
					if (action == BLEScanService.ActionNewDeviceFound)
					{
						string macAddress = intent.GetStringExtra (BLEScanService.ExtraAddress);
						string name = intent.GetStringExtra (BLEScanService.ExtraName);
						bool isBonded = intent.GetBooleanExtra (BLEScanService.ExtraBonded, false);
						// Every address goes into _devicesFound; bonded ones are also added,
						// unchecked, to the confirmation list.
						activity._devicesFound.Add (macAddress);
						if (isBonded)
						{
							activity._bondedDevicesFound.Add (new ConfirmationListItem(){ Name = name, Address = macAddress, IsChecked = false, ShowCheck = false });
						}

						return;
					}
					if (action == BLEScanService.ActionScanComplete)
					{
						activity.HandleDoneScan();
						return;
					}
				}
			}
		}

		class ScanServiceConnection : Java.Lang.Object
		, IServiceConnection
		{
			WeakReference<SetupActivity> mActivity;
			public ScanServiceConnection(SetupActivity activity)
			{
				mActivity = new WeakReference<SetupActivity>(activity);
			}

		public void OnServiceConnected(ComponentName name, IBinder service)
		{
				SetupActivity activity;
				if(mActivity.TryGetTarget(out activity))
				{
					// The binder is cast to the service's LocalBinder to reach the service
					// instance; a null service is logged and no scan starts.
					activity.mBleScanService = ((BLEScanService.LocalBinder)service).Service;
					if (activity.mBleScanService == null)
					{
						Logger.Debug("Unable to initialize Bluetooth Service");
					}
					else
						activity.StartScan();
				}
		}

		public void OnServiceDisconnected(ComponentName name)
		{
		}
	}

		/// <summary>
		/// Adds each device bonded in the system that the scan did not already report, matching by
		/// address so none is listed twice.
		/// </summary>
		public void UpdateBondedDeviceListWithAllBondedDevices()
		{
			ICollection<BluetoothDevice> bondedDevices = mBleScanService.BondedDevices;
			if (bondedDevices.Count > 0)
			{
				foreach (var device in bondedDevices)
				{
					if (_bondedDevicesFound.FirstOrDefault (d => d.Address == device.Address) == null)
					{
						_bondedDevicesFound.Add (new ConfirmationListItem(){ Name = device.Name, Address = device.Address, IsChecked = false, ShowCheck = false });
					}
				}
			}
		}

		/// <summary>
		/// Returns the live list the scan fills, not a copy, so the caller sees later changes.
		/// </summary>
		public List<ConfirmationListItem> GetBondedDevices()
		{
			return _bondedDevicesFound;
		}
    }
}
