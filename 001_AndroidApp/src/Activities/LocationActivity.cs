using System;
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
	/// The place of a memory on the map, for automatic memory changes there. The map fragment
	/// proposes a location or its removal; Save applies them to the memory, stores it and
	/// registers the geofences again; both Save and Back return to the memory hub.
	/// </summary>
	[Activity(ParentActivity = typeof(XFMemoryHubActivity))]
	public class LocationActivity : BaseActivity, IMapParent
	{
		private long _startState;
		private Button _saveButton;

		public IGeoMemory MemoryForEdit { get; private set; }

		public bool HadLocationOnStart { get; private set; }

		public IGeoMemoryLocation PotentialLocation { get; set; }

		public bool DeleteGeoLocation { get; set; }

		public bool RemoveBeaconRequested { get; set; }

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

			// The map fragment restores its own pin after recreation.
			if (savedInstanceState == null)
			{
				SupportFragmentManager.BeginTransaction().Replace(Resource.Id.Frag_SoundspaceMap_MapContainer, XFMapFragment.NewInstance()).Commit();
			}
		}

		/// <summary>
		/// Save is usable once there is something to save: a new place, or a removal.
		/// </summary>
		public void SetSaveButtonState()
		{
			if (_saveButton != null)
			{
				_saveButton.SetButtonState(PotentialLocation != null || DeleteGeoLocation || RemoveBeaconRequested);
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
