/*
 * Lets the user choose which nearby beacon is linked to the memory that the host activity is
 * editing. On resume the fragment reuses the activity's cached beacon list, or asks the activity
 * to scan and gets the result in FinishedScanning. DisplayBeacons then rebuilds the rows by
 * matching each beacon's three identifiers against the memory provider's memories and the parent's
 * pending choice, and BeaconListAdapter draws those rows. Row clicks pass through prompts that
 * write the pending region, the removal flag and the geo-location deletion flag onto the parent.
 * The parent owns that state, and after each change the fragment redraws and asks the parent to
 * refresh its save button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using FragmentV4 = Android.Support.V4.App.Fragment;
using AltBeaconOrg.BoundBeacon;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using AndroidApp.Activities;
using evlaLio.Common;
using evlaLio.Data;
using BeaconRegion = evlaLio.Data.BeaconRegion;
using evlaLio.Logic;
using Android.Content;

namespace AndroidApp.Fragments
{
	/// <summary>
	/// Acts as both the row click listener and the pull-to-refresh listener; each pull starts a new
	/// scan through the parent.
	/// </summary>
	public class BeaconListFragment : BaseFragment, AdapterView.IOnItemClickListener, SwipeRefreshLayout.IOnRefreshListener
	{
		/// <summary>
		/// Rows in adapter order, cleared and refilled by every DisplayBeacons call, so click
		/// positions index into this list only as it stood at the last redraw.
		/// </summary>
		List<BeaconMap> _beaconsAvailable = new List<BeaconMap>();
		/// <summary>
		/// Last known beacons: either copied from the parent's list in OnResume or replaced by
		/// FinishedScanning.
		/// </summary>
		Beacon[] _beaconList;
		/// <summary>
		/// Host activity seen as IBeaconParent; the `as` cast leaves it null when the activity
		/// doesn't implement the interface, and later methods use it directly.
		/// </summary>
		IBeaconParent _parent;

		ListView _beaconListView;
		SwipeRefreshLayout _beaconSwipeRefreshLayout;
		Button _whatIsBeaconButton;
		ImageButton _infoButton;

		/// <summary>
		/// Position of the last clicked row, with -1 meaning none.
		/// </summary>
		int selectedBeaconIndex = -1;
		const string SelectedBeaconTag = "SelectedBeaconTag";

	    private bool _promptDisplayed;

		public static BeaconListFragment NewInstance()
		{
			var fragment = new BeaconListFragment();
			var args = new Bundle();
			fragment.Arguments = args;
			return fragment;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.fragment_beacon_list, container, false);

			_beaconListView = view.FindViewById<ListView>(Resource.Id.beaconListView);
			_beaconListView.OnItemClickListener = this;
			_beaconSwipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.beaconSwipeRefresh);
			_beaconSwipeRefreshLayout.SetOnRefreshListener(this);

			_whatIsBeaconButton = view.FindViewById<Button>(Resource.Id.whatIsBeaconButton);
			_whatIsBeaconButton.Click += (sender, e) => { 
				HandleWhatIsBeaconClicked(); 
			};

			_infoButton = view.FindViewById<ImageButton>(Resource.Id.infoButton);
			_infoButton.Click += (sender, e) => {
				HandleInfoClicked();
			};

			// Only the position is restored here; OnResume rebuilds the rows and reapplies it.
			if (savedInstanceState != null)
			{
				if(savedInstanceState.ContainsKey(SelectedBeaconTag))
				{
					selectedBeaconIndex = savedInstanceState.GetInt(SelectedBeaconTag);
				}
			}

			return view;
		}

		public override void OnSaveInstanceState(global::Android.OS.Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// Nothing is written for -1, so a restored fragment keeps the default of no selection.
			if(selectedBeaconIndex != -1) {
				outState.PutInt(SelectedBeaconTag, selectedBeaconIndex);
			}
		}

		public override void OnAttach(Activity activity)
		{
			base.OnAttach(activity);
			_parent = activity as IBeaconParent;
		}

		public override void OnResume()
		{
			Logger.AnalyticsScreenEvent("BeaconScreen");
			base.OnResume();
			Logger.Debug("in OnResume");
			// Casts Activity directly, so a host that doesn't implement IBeaconParent throws here
			// rather than yielding null.
			_beaconList = ((IBeaconParent)this.Activity).BeaconList.ToArray();

			// Cached beacons are only redrawn; with none, a scan starts and its result arrives
			// through FinishedScanning.
			if(!_beaconList.IsListNullOrEmpty()){
				// After a rotation the saved row position is reapplied against the rows rebuilt
				// from the parent's current list, when that list still yields that many rows.
				if(selectedBeaconIndex != -1){
					this.DisplayBeacons();
					// Guards against the rebuilt list being shorter than the saved position.
					if(selectedBeaconIndex < _beaconsAvailable.Count) {
						this.AssignBeaconToMemory(_beaconsAvailable[selectedBeaconIndex].Beacon);
					}
				} else {
					this.DisplayBeacons();
				}
			} else {
				this.FindBeacons();
			}
		}

	    /// <summary>
	    /// Re-enables row clicks, which OnItemClick ignores while the geo-location prompt is marked
	    /// as shown.
	    /// </summary>
	    public void HandlePromptDismissed()
	    {
	        _promptDisplayed = false;
	    }

		void FindBeacons()
		{
			// Post queues the spinner change on the view's message queue instead of setting it at
			// once; FinishedScanning clears it the same way.
			_beaconSwipeRefreshLayout.Post(() => _beaconSwipeRefreshLayout.Refreshing = true);
			_parent.StartScanForBeacons();
		}

		public void FinishedScanning(List<Beacon> beacons)
		{
			// Drops the result once the fragment is no longer added, or is detached or being
			// removed, because it would otherwise touch views and Resources.
			if (!IsFragmentUiActive())
			{
				return;
			}

			_beaconSwipeRefreshLayout.Post(() => _beaconSwipeRefreshLayout.Refreshing = false);
			// The no-beacons alert is shown only when the memory has no linked beacon; with a
			// linked beacon an empty list still redraws, so that beacon appears as the
			// out-of-range row.
			if(_parent.MemoryForEdit.BeaconRegion == null) {
				if(beacons == null || beacons.Count == 0) {
					ShowNoBeaconsAvailableAlert();
					return;
				}
			}

			_beaconList = beacons.ToArray ();
			DisplayBeacons();
		}

		public bool IsFragmentUiActive()
		{
			return this.IsAdded && !this.IsDetached && !this.IsRemoving;
		}

		void ShowNoBeaconsAvailableAlert()
		{
			AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.no_beacons_title), Resources.GetString(Resource.String.no_beacons_body), Resources.GetString(Resource.String.ok), null);
		}

		public void DisplayBeacons()
		{
			var geoMemories = GenerateMemoryList();
			_beaconsAvailable.Clear();

			// Adds a synthetic first row when the memory's linked region is absent from the scan.
			// Example: linked Major 5, Minor 7, and no scanned beacon with 5/7 and the same UUID
			// gives a row labelled out of range.
			if(_parent.MemoryForEdit.BeaconRegion != null &&  _beaconList.Any(b => (b.Id3.ToInt() == _parent.MemoryForEdit.BeaconRegion.Minor) && (b.Id2.ToInt() == _parent.MemoryForEdit.BeaconRegion.Major) && (b.Id1.ToString().Equals(_parent.MemoryForEdit.BeaconRegion.ProximityUUID))) == false) {
				string name = "";
				// That row keeps the memory's name only if no removal is pending and no different
				// pending region was chosen; otherwise it has an empty name, so it shows no
				// checkmark.
				if(_parent.RemoveBeaconRequested == false) {
					if(_parent.PotentialBeaconRegion == null || _parent.MemoryForEdit.BeaconRegion.Equals(_parent.PotentialBeaconRegion)) {
						name = _parent.MemoryForEdit.Name;
					}
				}
				_beaconsAvailable.Add(new BeaconMap(BeaconName(_parent.MemoryForEdit.BeaconRegion.Minor.ToString(), _parent.MemoryForEdit.BeaconRegion.Major.ToString(), _parent.MemoryForEdit.BeaconRegion.ProximityUUID, true), name, _parent.MemoryForEdit.BeaconRegion, true));
			}

			foreach (var beacon in _beaconList)
			{
				// The owning memory, if any, is found by Minor, Major and UUID together.
				var matchingMemory = geoMemories.FirstOrDefault(m => m.BeaconRegion != null && m.BeaconRegion.Minor == beacon.Id3.ToInt() && m.BeaconRegion.Major == beacon.Id2.ToInt() && m.BeaconRegion.ProximityUUID == beacon.Id1.ToString());
				if(matchingMemory == null)
				{
					// An unowned beacon takes the edited memory's name only when it equals the
					// pending region and no removal was requested.
					if(_parent.PotentialBeaconRegion != null && _parent.PotentialBeaconRegion.Minor == beacon.Id3.ToInt() && _parent.PotentialBeaconRegion.Major == beacon.Id2.ToInt() && _parent.PotentialBeaconRegion.ProximityUUID == beacon.Id1.ToString() && _parent.RemoveBeaconRequested == false)
					{
						_beaconsAvailable.Add(new BeaconMap(BeaconName(beacon.Id3.ToString(), beacon.Id2.ToString(), beacon.Id1.ToString()), _parent.MemoryForEdit.Name, GetBeaconRegionFromBeacon(beacon)));
					} else {
						_beaconsAvailable.Add(new BeaconMap(BeaconName(beacon.Id3.ToString(), beacon.Id2.ToString(), beacon.Id1.ToString()), "", GetBeaconRegionFromBeacon(beacon)));
					}
				}
				else {
					// A beacon owned by the edited memory loses its name once a removal or a new
					// pending choice exists, so its checkmark disappears before saving.
					if(matchingMemory.MemoryIndex == _parent.MemoryForEdit.MemoryIndex &&  (_parent.RemoveBeaconRequested == true || _parent.PotentialBeaconRegion != null)) {
						_beaconsAvailable.Add(new BeaconMap(BeaconName(beacon.Id3.ToString(), beacon.Id2.ToString(), beacon.Id1.ToString()), "", GetBeaconRegionFromBeacon(beacon)));
					} else {
						_beaconsAvailable.Add(new BeaconMap(BeaconName(beacon.Id3.ToString(), beacon.Id2.ToString(), beacon.Id1.ToString()), matchingMemory.Name, GetBeaconRegionFromBeacon(beacon)));
					}
				}
			}

			// The adapter gets an array built from the current rows, so every rebuild installs a
			// new adapter.
			this._beaconListView.Adapter = new BeaconListAdapter(this.Activity, Resource.Layout.beacon_list_item, _beaconsAvailable.ToArray(), _parent.MemoryForEdit.Name);
		}

		string BeaconName()
		{
			// Every row label is this same formatted title.
			return String.Format (Resources.GetString (Resource.String.beacon_list_title), Resources.GetString (Resource.String.proper_resource_name));
		}

		/// <summary>
		/// The identifier arguments do not affect the result; only the out-of-range suffix differs
		/// between rows.
		/// </summary>
		string BeaconName(string id3, string id2, string id1, bool outOfRange = false)
		{
			string outOfRangeName = " - " + Resources.GetString(Resource.String.out_of_range);
			return this.BeaconName () + (outOfRange ? outOfRangeName : "");
		}

		public void OnItemClick(AdapterView parent, View view, int position, long index)
		{
		    if (_promptDisplayed)
		    {
		        return;
		    }

		    // ArrayAdapter reports each item's id as its position, so this equals position for
		    // this adapter.
		    int elementIndex = (int) index;
			selectedBeaconIndex = position;

			var assignedMemory = _parent.MemoryForEdit;
			// If the memory already has a location not yet marked for deletion, confirming marks
			// it for deletion and assigns the beacon; further clicks are ignored until
			// HandlePromptDismissed runs.
			if(assignedMemory.Location != null && !_parent.DeleteGeoLocation)
			{
				AndroidUtils.ShowPromptWithTwoOptions(Activity, Resources.GetString(Resource.String.assigned_memory_title), Resources.GetString(Resource.String.assigned_memory_body), Resources.GetString(Resource.String.yes_delete_memory), Resources.GetString(Resource.String.no_thanks), () => {
					_parent.DeleteGeoLocation = true;
					AssignBeaconToMemory(_beaconsAvailable.ElementAt(elementIndex).Beacon);
				}, null, true, Activity as IDialogInterfaceOnDismissListener);
			    _promptDisplayed = true;
			}
			else {
				if(assignedMemory.BeaconRegion != null) {
					Console.WriteLine (assignedMemory.BeaconRegion.Minor + ":" + _beaconsAvailable [elementIndex].Beacon.Minor + " " + assignedMemory.BeaconRegion.Major + ":" + _beaconsAvailable [elementIndex].Beacon.Major);
				}

				// A row owned by a different memory is refused with an alert.
				if(_beaconsAvailable[(int) index].MemoryName != string.Empty && _beaconsAvailable[(int) index].MemoryName != assignedMemory.Name) {
					AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.beacon_in_use_title), Resources.GetString(Resource.String.beacon_in_use_body), Resources.GetString(Resource.String.ok), null);
				}
				else {
					// Switching away from a linked beacon asks for confirmation first; only Minor
					// is compared, so two beacons that share a Minor count as the same here.
					if(assignedMemory.BeaconRegion != null && assignedMemory.BeaconRegion.Minor != _beaconsAvailable[(int) index].Beacon.Minor &&  _parent.RemoveBeaconRequested == false) {
						AndroidUtils.ShowPromptWithTwoOptions(Activity, Resources.GetString(Resource.String.change_beacon_association_title), Resources.GetString(Resource.String.change_beacon_association_body), Resources.GetString(Resource.String.ok), Resources.GetString(Resource.String.cancel), () => {
							AssignBeaconToMemory(_beaconsAvailable.ElementAt(elementIndex).Beacon);
						});
					} 
					else {
					    // Clicking the linked beacon, or the pending one when none is linked, goes
					    // to removal. Example: linked Minor 7 and clicked Minor 7 opens the remove
					    // prompt; clicked Minor 9 assigns directly.
					    var potentialBeaconRegion = assignedMemory.BeaconRegion ?? _parent.PotentialBeaconRegion;
					    if (potentialBeaconRegion != null && potentialBeaconRegion.Minor == _beaconsAvailable[(int)index].Beacon.Minor)
					    {
					        HandleRemoveButtonClicked();
					    }
					    else
					    {
					        AssignBeaconToMemory(_beaconsAvailable.ElementAt(elementIndex).Beacon);
					    }
					}
				}
			}
		}

		BeaconRegion GetBeaconRegionFromBeacon(AltBeaconOrg.BoundBeacon.Beacon beacon)
		{
			var existingMemory = _parent.MemoryForEdit;
			// Convert.ToUInt16 throws OverflowException for identifiers outside 0 to 65535;
			// Identifier and MemoryId both come from the edited memory's index.
			return new BeaconRegion {
				ProximityUUID = beacon.Id1.ToString (),
				Major = Convert.ToUInt16 (beacon.Id2.ToInt ()),
				Minor = Convert.ToUInt16 (beacon.Id3.ToInt ()),
				ProximityChoice = 1,
				Identifier = existingMemory.MemoryIndex.ToString (),
				MemoryId = existingMemory.MemoryIndex
			};
		}

		/// <summary>
		/// Records only a pending choice on the parent and clears any removal request; the redraw
		/// moves the name and checkmark to the new row.
		/// </summary>
		void AssignBeaconToMemory(IBeaconRegion beacon)
		{
			_parent.RemoveBeaconRequested = false;
			_parent.PotentialBeaconRegion = beacon;
			this.DisplayBeacons ();
			_parent.SetSaveButtonState ();
		}

		void HandleWhatIsBeaconClicked()
		{
			AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.what_are_beacons), string.Format(Resources.GetString(Resource.String.what_are_beacons_body), Resources.GetString(Resource.String.proper_resource_name)), Resources.GetString(Resource.String.ok), null, true);
		}

		void HandleInfoClicked()
		{
			AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.info), Resources.GetString(Resource.String.beacon_description), Resources.GetString(Resource.String.ok), null, true);
		}

		void HandleRemoveButtonClicked() {
			// The pending choice and the selection are cleared before any prompt is answered.
			_parent.PotentialBeaconRegion = null;
			selectedBeaconIndex = -1;
			if(_parent.MemoryForEdit.BeaconRegion != null) {
				// With a linked beacon, a first click asks to confirm and OK sets the removal
				// flag; a click while removal is already requested cancels it.
				if(_parent.RemoveBeaconRequested == false) {
					AndroidUtils.ShowPromptWithTwoOptions(Activity, Resources.GetString(Resource.String.remove_beacon_association), Resources.GetString(Resource.String.remove_beacon_association_body), Resources.GetString(Resource.String.ok), Resources.GetString(Resource.String.cancel), () => {
						_parent.RemoveBeaconRequested = true;
						_parent.SetSaveButtonState();
						this.DisplayBeacons();
					});
				} else {
					_parent.RemoveBeaconRequested = false;
				}
			}

			// Runs right away, before any prompt is answered, so the confirm callback has to
			// redraw again.
			this.DisplayBeacons();
		}

		/// <summary>
		/// Wraps the provider from ConnectionState.Instance.AidDispenser with
		/// AutomaticMemoryType.WHEREAMI and returns all of its memories; this runs on every redraw,
		/// so ownership reflects the current data.
		/// </summary>
		static List<IGeoMemory> GenerateMemoryList() {
			//bring the geo aids to the party
			var memoryProvider = new AutostreamingMemoryProvider (ConnectionState.Instance.AidDispenser.GetMemoryProvider(), AutomaticMemoryType.WHEREAMI);

			var allAutoMemories = memoryProvider.GetAllMemories ();

			return allAutoMemories;
		}

		public void OnRefresh ()
		{
			this.FindBeacons();
		}
	}

	/// <summary>
	/// Draws BeaconMap rows; a checkmark marks rows whose memory name equals the edited memory's
	/// name.
	/// </summary>
	public class BeaconListAdapter : ArrayAdapter<BeaconMap>
	{
		private readonly Activity _context;
		private readonly int _layoutId;
		private readonly BeaconMap[] _items;
		private readonly string _currentMemoryName;

		public BeaconListAdapter(Activity context, int layoutId, BeaconMap[] items, string currentMemoryName)
			: base(context, layoutId, Resource.Id.beaconId, items)
		{
			this._context = context;
			this._items = items;
			this._layoutId = layoutId;
			this._currentMemoryName = currentMemoryName;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A fresh view is inflated on every call and convertView is not reused, so fields not
			// set below keep their layout defaults.
			var itemView = _context.LayoutInflater.Inflate(_layoutId, null);

			var beaconIdText = itemView.FindViewById<TextView>(Resource.Id.beaconId);
			beaconIdText.Text = _items [position].BeaconId;

			var memoryNameText = itemView.FindViewById<TextView> (Resource.Id.beaconMemoryName);

			var minorText = itemView.FindViewById<TextView> (Resource.Id.beaconMinor);

			var checkmark = itemView.FindViewById<ImageView> (Resource.Id.checkMark);

			var memoryName = _items [position].MemoryName;

			// Major and Minor are joined as decimal strings with no separator; Major 12 and Minor
			// 3 show as "123".
			var minor = _items [position].Beacon.Major.ToString () + _items [position].Beacon.Minor.ToString ();

			minorText.Text = minor;
			if (!String.IsNullOrEmpty (memoryName)) {
				memoryNameText.Text = memoryName;
				// Ownership is judged by name equality, so two memories with the same name would
				// both show the checkmark.
				checkmark.Visibility = memoryName.Equals (_currentMemoryName) ? ViewStates.Visible : ViewStates.Invisible;
			} else {
				checkmark.Visibility = ViewStates.Invisible;
			}
			return itemView;
		}
	}

	/// <summary>
	/// One list row: a display label, the owning memory's name (empty when none), and the region to
	/// assign; OutOfRange is set only for the synthetic row from DisplayBeacons.
	/// </summary>
	public class BeaconMap
	{
		public string BeaconId {get;set;}
		public string MemoryName { get; set; }
		public bool OutOfRange { get; set; }
		public IBeaconRegion Beacon {get;set;}

		public BeaconMap(string beaconId, string memoryName, IBeaconRegion beacon, bool outOfRange = false)
		{
			this.BeaconId = beaconId;
			this.MemoryName = memoryName;
			this.OutOfRange = outOfRange;
			this.Beacon = beacon;
		}

		/// <summary>
		/// ArrayAdapter uses this for its default text.
		/// </summary>
		public override string ToString()
		{
			return this.BeaconId;
		}
	}

}
