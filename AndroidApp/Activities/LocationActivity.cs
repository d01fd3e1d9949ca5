using System;
using System.Collections.Generic;
using AltBeaconOrg.BoundBeacon;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidApp.Fragments;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Location.Android;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The place of a memory on the map, or its beacon, for automatic memory changes there. The map
	/// fragment proposes a location or its removal, the beacon list (offered with the beacon
	/// option) a beacon in range or its removal; Save applies them to the memory, stores it and
	/// registers the geofences and the beacon again; both Save and Back return to the memory hub.
	/// </summary>
	[Activity(ParentActivity = typeof(XFMemoryHubActivity))]
	public class LocationActivity : BaseActivity, IMapParent, IBeaconParent, IDialogInterfaceOnDismissListener
	{
		private long _startState;
		private Button _saveButton;

		public IGeoMemory MemoryForEdit { get; private set; }

		public bool HadLocationOnStart { get; private set; }

		public IGeoMemoryLocation PotentialLocation { get; set; }

		public bool DeleteGeoLocation { get; set; }

		public bool RemoveBeaconRequested { get; set; }

		public IEnumerable<Beacon> BeaconList { get; private set; } = new List<Beacon>();

		public IBeaconRegion PotentialBeaconRegion { get; set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			_showCustomActionBar = ActionBarVisibility.NoActionBar;
			base.OnCreate(savedInstanceState);

			var memoryProvider = ConnectionState.Instance.AidDispenser == null ? null : ConnectionState.Instance.AidDispenser.GetMemoryProvider();
			if (memoryProvider == null)
			{
				Finish();
				return;
			}

			_startState = Intent.GetLongExtra(XFMemoryHubActivity.EXTRA_STARTSTATE, 0);
			MemoryForEdit = memoryProvider.GetMemory((int)Intent.GetLongExtra(XFMemoryHubActivity.EXTRA_MEMORYINDEX, -1));
			HadLocationOnStart = MemoryForEdit.Location != null;

			SetContentView(Resource.Layout.activity_location);
			FindViewById<Button>(Resource.Id.memory_back).Click += (sender, e) => ReturnToMemoryHub();
			_saveButton = FindViewById<Button>(Resource.Id.topbar_save);
			_saveButton.Click += HandleSaveClick;
			SetSaveButtonState();

			var locationTypes = FindViewById<ViewGroup>(Resource.Id.select_location_type);
			locationTypes.Visibility = ConnectionState.Instance.ShowBeacons ? ViewStates.Visible : ViewStates.Gone;
			locationTypes.GetChildAt(0).Click += (sender, e) => ShowLocationType(XFMapFragment.NewInstance());
			locationTypes.GetChildAt(1).Click += (sender, e) => ShowLocationType(BeaconListFragment.NewInstance());

			// The map fragment restores its own pin after recreation.
			if (savedInstanceState == null)
			{
				ShowLocationType(XFMapFragment.NewInstance());
			}
		}

		private void ShowLocationType(Android.Support.V4.App.Fragment fragment)
		{
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.Frag_SoundspaceMap_MapContainer, fragment).Commit();
		}

		/// <summary>
		/// Ranges the beacons in range and hands them to the beacon list.
		/// </summary>
		public async void StartScanForBeacons()
		{
			var beacons = await BeaconLocationCoordinator.Instance.FindNearByBeacons();
			BeaconList = beacons;
			(SupportFragmentManager.FindFragmentById(Resource.Id.Frag_SoundspaceMap_MapContainer) as BeaconListFragment)?.FinishedScanning(beacons);
		}

		/// <summary>
		/// The beacon list's prompt to drop the memory's location is gone.
		/// </summary>
		public void OnDismiss(IDialogInterface dialog)
		{
			(SupportFragmentManager.FindFragmentById(Resource.Id.Frag_SoundspaceMap_MapContainer) as BeaconListFragment)?.HandlePromptDismissed();
		}

		/// <summary>
		/// Save is usable once there is something to save: a new place or beacon, or a removal.
		/// </summary>
		public void SetSaveButtonState()
		{
			if (_saveButton != null)
			{
				_saveButton.SetButtonState(PotentialLocation != null || DeleteGeoLocation || RemoveBeaconRequested || PotentialBeaconRegion != null);
			}
		}

		public override void OnBackPressed()
		{
			ReturnToMemoryHub();
		}

		private void HandleSaveClick(object sender, EventArgs e)
		{
			var memory = MemoryForEdit;
			if (DeleteGeoLocation)
			{
				memory.Location = null;
			}
			if (PotentialLocation != null)
			{
				memory.Location = PotentialLocation;
			}
			if (RemoveBeaconRequested)
			{
				memory.BeaconRegion = null;
				BeaconLocationCoordinator.Instance.RemoveLocation(memory.MemoryIndex.ToString());
			}
			if (PotentialBeaconRegion != null)
			{
				memory.BeaconRegion = PotentialBeaconRegion;
				BeaconLocationCoordinator.Instance.RegisterLocation(PotentialBeaconRegion, memory.MemoryIndex);
			}

			ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetMemoryStore().SaveMemory(memory);
			GeofencePersistHelpers.RegisterGeofenceIfNeeded(true);
			ReturnToMemoryHub();
		}

		private void ReturnToMemoryHub()
		{
			var intent = new Intent(this, typeof(XFMemoryHubActivity));
			intent.PutExtra(XFMemoryHubActivity.EXTRA_STARTSTATE, _startState);
			intent.PutExtra(XFMemoryHubActivity.EXTRA_MEMORYINDEX, (long)MemoryForEdit.MemoryIndex);
			intent.SetFlags(ActivityFlags.ClearTop);
			StartActivity(intent);
			Finish();
		}
	}
}
