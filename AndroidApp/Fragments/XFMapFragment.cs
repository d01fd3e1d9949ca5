/*
 * Lets the user place, move or remove one geotag pin for the memory being edited, drawn as a
 * marker with a green circle, while other memories' locations appear as translucent red circles.
 * The host activity, cast to `IMapParent` in `OnAttach`, holds the shared edit state:
 * `PotentialLocation`, `DeleteGeoLocation`, `HadLocationOnStart`, `MemoryForEdit`,
 * `RemoveBeaconRequested` and the save button. The lifecycle order matters. `OnAttach` sets the
 * parent, `OnCreateView` restores any pending pin, and `OnActivityCreated` adds the child map
 * fragment. `OnStart` requests the map, and `OnMapReady` wires listeners, draws the pin and pans.
 * Long press, marker drag and the add button all go through `UpdatePinLocationOnMap`, whose checks
 * precede `AddMarkerToMap` and a reverse-geocoded pin title.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Logic;
using evlaLio.Location.Android;
using Android.Util;
using Constants = evlaLio.Common.Constants;
using System.Linq;
using AndroidApp.Activities;
using AndroidApp.Maps;
using AndroidApp.Maps.GenericInterfaces;
using Location = Android.Locations.Location;

namespace AndroidApp.Fragments
{
    public class XFMapFragment : BaseFragment
    {
        private const string TAG = "XFMapFragment";
        /// <summary>
        /// Bundle keys under which `OnSaveInstanceState` stores a pending pin and the deletion
        /// flag, read back in `OnCreateView`.
        /// </summary>
        private const string PinLatitude = "PinLatitude";
        private const string PinLongitude = "PinLongitude";
        private const string HasPotentialLocation = "HasPotentialLocation";
        private const string HasDeletedLocation = "HasDeletedLocation";
        /// <summary>
        /// Set when `AddMarkerToMap` places a pin that differs from the saved location; only then
        /// are the pin's coordinates saved with the instance state.
        /// </summary>
        private bool _hasPotentialLocation;
        private IGenericMapFragment _mapFragment;
        private IGenericMap _map;
        private IGenericMarker _addedMarker;
        private RelativeLayout _mapOverlayContainer;
        private ImageButton _addremovePinButton;
        private ImageButton _mapTypeButton;
        private ImageButton _moveToPinButton;
        private ImageButton _moveToLocationButton;
        /// <summary>
        /// Location the memory had when editing began, copied from `MemoryForEdit` in
        /// `OnActivityCreated`.
        /// </summary>
        private IGeoMemoryLocation _savedMemoryLocation;
        /// <summary>
        /// Null when the host context does not implement `IMapParent`; most members dereference it
        /// without a check, so the host must implement it.
        /// </summary>
        private IMapParent _parent;
        /// <summary>
        /// Radius passed to every circle drawn here and stored in each `GeoMemoryLocation` built
        /// here.
        /// </summary>
        private const int Radius = 300;
        private bool _init;
        private bool _hasLocation;
        private GoogleLatLng _latLng;
        private double latitude;
        private double longitude;
        /// <summary>
        /// Keeps the location-disabled prompt to one showing per fragment instance.
        /// </summary>
        private bool _showedNoLocationPrompt;
        /// <summary>
        /// Gates long-press, drag and pin updates; `SetMapEnabledness` changes it once a map
        /// exists.
        /// </summary>
        private bool _isMapEnabled;
        /// <summary>
        /// Lets `SetMapToInitialZoom` pan only once per map; `OnStart` resets it before requesting
        /// a new map.
        /// </summary>
        private bool _alreadyPannedToLocation;
        private Android.Gms.Maps.Model.LatLng coordinate;
        /// <summary>
        /// `UpdateMapUi` draws the pin only while this is true; `ClearPins` resets it and
        /// `AddMarkerToMap` sets it.
        /// </summary>
        private bool _shouldHaveMarkerOnMap;

        public static XFMapFragment NewInstance()
        {
            var fragment = new XFMapFragment();
            var args = new Bundle();
            fragment.Arguments = args;

            return fragment;
        }
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
            // Interaction starts enabled until availability checks run against a ready map.
            _isMapEnabled = true;
		}


        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.map_memory_handling_view, container, false);
            _mapOverlayContainer = view.FindViewById<RelativeLayout>(Resource.Id.mapOverlayContainer);
            _addremovePinButton = view.FindViewById<ImageButton>(Resource.Id.layersImageButton);
            _addremovePinButton.Click += HandleRemovePinClick;
            _moveToPinButton = view.FindViewById<ImageButton>(Resource.Id.moveToPinButton);
            _moveToPinButton.Click += HandleMoveToPinClick;
            _moveToLocationButton = view.FindViewById<ImageButton>(Resource.Id.moveToLocationButton);
            _moveToLocationButton.Click += HandleMoveToLocationClick;
            _mapTypeButton = view.FindViewById<ImageButton>(Resource.Id.mapTypeButton);
            _mapTypeButton.Click += HandleToggleMapType;
            _fragmentRoot = view;
            // After recreation, a saved pending pin is rebuilt as the parent's `PotentialLocation`
            // so that `OnMapReady` redraws it through `UpdateMapUi`.
            if (savedInstanceState != null)
            {
                if (savedInstanceState.ContainsKey(HasPotentialLocation))
                {
                    _hasPotentialLocation = savedInstanceState.GetBoolean(HasPotentialLocation);
                    latitude = savedInstanceState.GetDouble(PinLatitude);
                    longitude = savedInstanceState.GetDouble(PinLongitude);

                    GeoMemoryLocation location = new GeoMemoryLocation()
                    {
                        Latitude = latitude,
                        Longitude = longitude,
                        Radius = Radius
                    };
                    _parent.PotentialLocation = location;
                }

                // The key is written only when the flag is true, so a missing key leaves the
                // parent's flag as it is.
                if (savedInstanceState.ContainsKey(HasDeletedLocation))
                {
                    _parent.DeleteGeoLocation = savedInstanceState.GetBoolean(HasDeletedLocation);
                }
            }

            // Example: `HadLocationOnStart` is true, `PotentialLocation` is null and
            // `DeleteGeoLocation` is false, so both flags become true. If `DeleteGeoLocation` were
            // true, both would be false, and the map would open with no pin.
            _shouldHaveMarkerOnMap = (_parent.HadLocationOnStart || _parent.PotentialLocation != null) && !_parent.DeleteGeoLocation;
            _hasLocation = _parent.HadLocationOnStart && !_parent.DeleteGeoLocation;
            // The parent recomputes the save button from the state just restored.
            _parent.SetSaveButtonState();
            return view;
        }

        /// <summary>
        /// Does nothing until a device location has been received. `OnCameraChange` later clears
        /// the selected state once the camera moves away from that location.
        /// </summary>
        private void HandleMoveToLocationClick(object sender, EventArgs e)
        {
            if (GeoLocationCoordinator.Instance.MostRecentLocation == null)
            {
                return;
            }
            PanCameraToLocation(new GoogleLatLng(GeoLocationCoordinator.Instance.MostRecentLocation.ToLatLng()));
            _map.MyLocationEnabled = true;
            _moveToLocationButton.Selected = true;

            Logger.AnalyticsEvent("CenterToUserLocationEvent");
        }

        private void HandleMoveToPinClick(object sender, EventArgs e)
        {
            // A pending pin takes precedence over the location saved with the memory.
            IGeoMemoryLocation pointToZoom = _parent.PotentialLocation ?? _savedMemoryLocation;
            if (pointToZoom != null)
            {
                PanCameraToLocation(new GoogleLatLng(pointToZoom.ToLatLng()));
            }

            _moveToPinButton.Selected = true;
            Logger.AnalyticsEvent("PinGeotagEvent");
        }

        private void HandleToggleMapType(object sender, EventArgs e)
        {
            if (_map != null)
            {

                // Toggles between Hybrid and Normal only; any other current type switches to
                // Hybrid.
                if (_map.MapType == GenericMapType.Hybrid)
                {
                    _map.MapType = GenericMapType.Normal;
                    _mapTypeButton.Selected = false;
                }
                else
                {
                    _map.MapType = GenericMapType.Hybrid;
                    _mapTypeButton.Selected = true;
                }

                // Stored as the enum name under "MapState" so `getMapType` can restore it next
                // time.
                PersistentApplicationDefaults.SetStringForKey(_map.MapType.ToString(), "MapState");
                Logger.AnalyticsEvent("RoadMapGeotagEvent");
            }
        }

        private void HandleRemovePinClick(object sender, EventArgs e)
        {
            // Removal marks a deletion only if the memory had a location at start; a pin placed
            // only in this session is simply cleared.
            if (_hasLocation)
            {
                _parent.DeleteGeoLocation = _parent.HadLocationOnStart;
                ClearPins();
                _hasLocation = false;            
            }
            else
            {
                // Adding drops the pin at the current camera centre, then geocodes that point for
                // the pin's title.
                UpdatePinLocationOnMap(_map.CameraPositionTarget);
                UpdateAnnotationAndAddress(_map.CameraPositionTarget);
            }
            SetLocationButtonsImage(_hasLocation);
            _parent.SetSaveButtonState();
            Logger.AnalyticsEvent("AddRemoveGeotagEvent");
        }

        /// <summary>
        /// Called from a thread-pool task, so marker changes are posted to the UI thread. A blank
        /// override falls back to the default "memory location" string, and an empty address keeps
        /// the previous snippet.
        /// </summary>
        public void SetPinName (string address = null, string titleOverride = null)
        {
            Log.Debug(TAG, "Setting pin name.");
            RunOnUiSafe(() =>
                {
                    if (_addedMarker != null)
                    {
                        _addedMarker.Title = String.IsNullOrWhiteSpace(titleOverride)
                            ? Resources.GetString(Resource.String.memoryLocation)
                            : titleOverride;
                        if (!String.IsNullOrEmpty(address))
                        {
                            _addedMarker.Snippet = address;
                        }
                        // Hiding then showing the info window re-opens it so it displays the
                        // updated title and snippet.
                        _addedMarker.HideInfoWindow();
                        _addedMarker.ShowInfoWindow();
                    }
                });
        }

        public override void OnSaveInstanceState (Bundle outState)
        {
            base.OnSaveInstanceState (outState);
            // Pin coordinates are saved only for a new, not-yet-saved location; a pin at the
            // memory's stored location needs no saving.
            if(_addedMarker != null && _hasPotentialLocation)
            {
                outState.PutBoolean(HasPotentialLocation, _hasPotentialLocation);
                outState.PutDouble(PinLatitude, _addedMarker.Position.Latitude);
                outState.PutDouble(PinLongitude, _addedMarker.Position.Longitude);
            }

            if(_parent.DeleteGeoLocation)
            {
                outState.PutBoolean(HasDeletedLocation, true);
            }
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            _parent = context as IMapParent;
        }

        public override void OnActivityCreated (Bundle savedInstanceState)
        {
            base.OnActivityCreated (savedInstanceState);
            // The child map fragment is created once per fragment instance and placed into the
            // `Resource.Id.map` container.
            if (_mapFragment == null) {
                _mapFragment = MapFactory.GetMapFragment(Activity.ApplicationContext, false);
                ChildFragmentManager.BeginTransaction ().Replace (Resource.Id.map, _mapFragment.MapFragment).Commit ();
            }
            _savedMemoryLocation = _parent.MemoryForEdit.Location;

        }

        public override void OnStart()
        {
            base.OnStart ();
            // The map is requested only when none is held. Clearing the marker and the pan flag
            // lets the new map get its pin and initial pan in `OnMapReady`.
            if (_map == null) {
                _addedMarker = null;
                _alreadyPannedToLocation = false;
                _mapFragment.GetMap(new OnGenericMapReadyCallback(this));
            }
        }

        /// <summary>
        /// Forwards the asynchronously delivered map to the fragment's `OnMapReady`.
        /// </summary>
        public class OnGenericMapReadyCallback : IOnGenericMapReadyCallback
        {
            private readonly XFMapFragment _xfMapFragment;

            public OnGenericMapReadyCallback(XFMapFragment xfMapFragment)
            {
                _xfMapFragment = xfMapFragment;
            }

            public void OnMapReady(IGenericMap genericMap)
            {
                _xfMapFragment.OnMapReady(genericMap);
            }
        }

        /// <summary>
        /// Stores each fix in the shared coordinator, where the location buttons and initial pan
        /// read it. It then retries the initial pan, which does nothing once a pan has happened.
        /// </summary>
        private void MapOnMyLocationChange(Location coordinate)
        {
            if (coordinate == null)
            {
                return;
            }
            GeoLocationCoordinator.Instance.MostRecentLocation = coordinate;
            if (_map != null)
            {
                SetMapToInitialZoom();
            }
        }

        /// <summary>
        /// Adapts a map long press into placing the pin there.
        /// </summary>
        public class OnGenericMapLongClickListener : IOnGenericMapLongClickListener
        {
            private readonly XFMapFragment _mapFragment;

            public OnGenericMapLongClickListener(XFMapFragment mapFragment)
            {
                _mapFragment = mapFragment;
            }

            public void OnMapLongClick(IGenericLatLng genericLatLng)
            {
                // Ignored while the map is disabled, so a long press places no pin when geofencing
                // or the network is unavailable.
                if (_mapFragment._isMapEnabled)
                {
                    _mapFragment.UpdatePinLocationOnMap(genericLatLng);
                    _mapFragment.UpdateAnnotationAndAddress(genericLatLng);
                }
            }
        }

        /// <summary>
        /// Adapts the end of a marker drag into re-placing and re-titling the pin.
        /// </summary>
        public class OnGenericMarkerDragListener : IOnGenericMarkerDragListener
        {
            private readonly XFMapFragment _mapFragment;

            public OnGenericMarkerDragListener(XFMapFragment mapFragment)
            {
                _mapFragment = mapFragment;
            }

            public void OnMarkerDragEnd(IGenericMarker genericMarker)
            {
                if (_mapFragment._isMapEnabled)
                {
                    // The dragged position goes through the same checks as a long press before it
                    // becomes the pin.
                    _mapFragment.UpdatePinLocationOnMap(genericMarker.Position);
                    _mapFragment.UpdateAnnotationAndAddress(genericMarker.Position);
                }
            }
        }

        /// <summary>
        /// Forwards every camera move to the fragment's `OnCameraChange`.
        /// </summary>
        public class OnGenericCameraChangeListener : IOnGenericCameraChangeListener
        {
            private readonly XFMapFragment _mapFragment;

            public OnGenericCameraChangeListener(XFMapFragment mapFragment)
            {
                _mapFragment = mapFragment;
            }

            public void OnCameraChange(IGenericLatLng googleLatLng)
            {
                _mapFragment.OnCameraChange(googleLatLng);
            }
        }

        /// <summary>
        /// Forwards device location updates from the map to `MapOnMyLocationChange`.
        /// </summary>
        public class OnGenericMyLocationChangeListener : IOnGenericMyLocationChangeListener
        {
            private readonly XFMapFragment _mapFragment;

            public OnGenericMyLocationChangeListener(XFMapFragment mapFragment)
            {
                _mapFragment = mapFragment;
            }

            public void OnMyLocationChange(Location googleLatLng)
            {
                _mapFragment.MapOnMyLocationChange(googleLatLng);
            }
        }

        /// <summary>
        /// Runs once the map is ready. It applies the stored map type and wires all listeners, then
        /// draws any existing pin and sets the button states. It attempts the initial pan last and
        /// finally applies enabledness. That final step matters because `SetMapEnabledness` does
        /// nothing while `_map` is null, so checks made earlier in `OnResume` take effect only
        /// here.
        /// </summary>
        public void OnMapReady(IGenericMap map)
        {
            _map = map;
            _map.MapType = getMapType();
            InitMapTypeButton();
            _map.SetOnMapLongClickListener(new OnGenericMapLongClickListener(this));
            _map.SetOnMarkerDragListener(new OnGenericMarkerDragListener(this));
            _map.SetOnCameraChangeListener(new OnGenericCameraChangeListener(this));
            _map.SetOnMyLocationChangeListener(new OnGenericMyLocationChangeListener(this), Activity);
            _map.MapToolbarEnabled = false;
            SetUserLocation(true);
            _map.SetInfoWindowAdapter(MapFactory.GetXfMapFragmentInfoWindowAdapter(Activity));
            UpdateMapUi();
            SetLocationButtonsImage(_hasLocation);
            SetMapToInitialZoom();
            SetMapEnabledness(LocationHelpers.IsGeofencingAvailable() && AndroidUtils.IsNetworkAvailable());
        }

        private void InitMapTypeButton()
        {
            if (getMapType() == GenericMapType.Normal)
            {
                _mapTypeButton.Selected = false;
            }
            else
            {
                _mapTypeButton.Selected = true;
            }
        }

        /// <summary>
        /// An empty stored value means Normal. Otherwise the value is the enum name written by
        /// `HandleToggleMapType`, and `Enum.Parse` throws on a name it does not recognise.
        /// </summary>
        private GenericMapType getMapType()
        {
            string currentState = PersistentApplicationDefaults.GetStringForKey("MapState");

            if (currentState == string.Empty)
            {
                return GenericMapType.Normal;
            }

            return (GenericMapType)Enum.Parse(typeof(GenericMapType), currentState);
        }

        public override void OnResume()
        {
            Logger.AnalyticsScreenEvent("MemoryLocationScreen");
            // The base call registers the layout listener before the availability checks may
            // disable the map.
            base.OnResume();
            _parent.SetHelpIconVisibility(true);
            DoLocationAvailabilityChecks();
            GeoLocationCoordinator.Instance.ForceLocationUpdate();
        }

        /// <summary>
        /// Does nothing without a map, and the built-in my-location button always stays off.
        /// Disabled hides the overlay buttons. Enabled shows them only once a device location is
        /// known; otherwise their visibility is left unchanged.
        /// </summary>
        private void SetMapEnabledness(bool isEnabled)
        {
            if (_map == null)
            {
                return;
            }

            _isMapEnabled = isEnabled;
            _map.MyLocationButtonEnabled = false;
            _map.ZoomGesturesEnabled = isEnabled;
            _map.ScrollGesturesEnabled = isEnabled;
            _map.SetAllGesturesEnabled(isEnabled);
            _mapOverlayContainer.SetBackgroundColor( AndroidUtils.GetEnablednessColor(isEnabled));
            if (!isEnabled)
            {
                SetLocationButtonsEnabled(false);
                return;
            }

            if (GeoLocationCoordinator.Instance.MostRecentLocation != null)
            {
                SetLocationButtonsEnabled(true);
            }
        }

        /// <summary>
        /// Shows or hides all four overlay buttons together.
        /// </summary>
        private void SetLocationButtonsEnabled(bool isEnabled)
        {

            if (!isEnabled)
            {
                _addremovePinButton.SetInvisibleStay();
                _mapTypeButton.SetInvisibleStay();
                _moveToPinButton.SetInvisibleStay();
                _moveToLocationButton.SetInvisibleStay();
            }
            else
            {
                _addremovePinButton.SetVisible();
                _mapTypeButton.SetVisible();
                _moveToPinButton.SetVisible();
                _moveToLocationButton.SetVisible();
            }
        }

        private void SetLocationButtonsImage(bool hasLocation)
        {
            // With no location, both buttons are unselected and move-to-pin is disabled.
            if (!hasLocation)
            {
                _addremovePinButton.Selected = false;
                _moveToPinButton.Selected = false;
                                _moveToPinButton.Enabled = false;
            }
            else
            {
                _addremovePinButton.Selected = true;
                // Requires `_map` and either a pending or a saved location. Move-to-pin is
                // selected only when the camera target matches that point within the tolerance
                // argument 5.
                IGeoMemoryLocation pointToZoom = _parent.PotentialLocation ?? _savedMemoryLocation;
                _moveToPinButton.Selected = AndroidGeofenceHelpers.LocationsEqual(_map.CameraPositionTarget.Latitude,
                    _map.CameraPositionTarget.Longitude, pointToZoom.Latitude, pointToZoom.Longitude, 5);
                                _moveToPinButton.Enabled = true;
            }
        }

        /// <summary>
        /// Picks a pan target in priority order: a pending pin first, then the saved location
        /// unless marked deleted, then the device location. Example: the saved location is marked
        /// deleted but a device fix exists, so it pans to the device location. After panning, it
        /// shows or hides the buttons and draws the other memories' circles.
        /// </summary>
        private void SetMapToInitialZoom()
        {
            // When no pan target exists, it returns without panning. A
            // later call can still pan once one arrives.
            if (_alreadyPannedToLocation || (_parent.PotentialLocation == null && (_savedMemoryLocation == null || _parent.DeleteGeoLocation) && GeoLocationCoordinator.Instance.MostRecentLocation == null))
            {
                return;
            }
            if (_parent.PotentialLocation != null)
            {
                coordinate = new Android.Gms.Maps.Model.LatLng(_parent.PotentialLocation.Latitude, _parent.PotentialLocation.Longitude);
            }
            else if (_savedMemoryLocation != null && !_parent.DeleteGeoLocation)
            {
                coordinate = _savedMemoryLocation.ToLatLng();
            }
            else
            {
                coordinate = GeoLocationCoordinator.Instance.MostRecentLocation.ToLatLng();
            }
            PanCameraToLocation(new GoogleLatLng(coordinate));

            // Selected even when panning to a pin; `OnCameraChange` recomputes it as the camera
            // moves.
            _moveToLocationButton.Selected = true;
            _alreadyPannedToLocation = true;
            SetLocationButtonsEnabled(_isMapEnabled);
            DisplayOtherMemoryRegionsOnMap();
        }

        /// <summary>
        /// Posted to the UI thread at zoom level 15. `_map` is checked inside the action because
        /// `OnDestroy` may null it before the action runs.
        /// </summary>
        private void PanCameraToLocation(IGenericLatLng coordinate)
        {
            RunOnUiSafe(() =>
                {
                    if (_map == null)
                    {
                        return;
                    }
                    _map.AnimateCamera(coordinate, 15);
                });
        }

        /// <summary>
        /// The memory name is read before leaving the calling thread. Geocoding then runs on the
        /// thread pool, and `SetPinName` marshals the result back to the UI thread. A blank name
        /// makes `SetPinName` use its default title.
        /// </summary>
        private async void UpdateAnnotationAndAddress(IGenericLatLng coordinate)
        {
            string title = _parent.MemoryForEdit.Name;
            await Task.Run(async () =>
                {
                    string address = await GeocodeAddress(coordinate.Latitude, coordinate.Longitude);
                    SetPinName(address, title);
                });
        }

        /// <summary>
        /// Draws the pin only when none is drawn, a location exists and a marker is expected,
        /// preferring a pending location. When called from `AddMarkerToMap`, `_addedMarker` is
        /// already set, so this does nothing.
        /// </summary>
        public void UpdateMapUi()
        {
            if (_addedMarker == null && (_savedMemoryLocation != null || _parent.PotentialLocation != null) && _shouldHaveMarkerOnMap)
            {
                Android.Util.Log.Debug(TAG, "Updating Map UI");
                Android.Gms.Maps.Model.LatLng coordinate = (_parent.PotentialLocation != null)
                    ? _parent.PotentialLocation.ToLatLng()
                    : _savedMemoryLocation.ToLatLng();
                // Going through `UpdatePinLocationOnMap` means even redrawing an existing location
                // is subject to its checks and prompts.
                UpdatePinLocationOnMap(new GoogleLatLng(coordinate));
            }
        }

        private void DisplayOtherMemoryRegionsOnMap()
        {
            var memories = ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetAllMemories();
            foreach(IGeoMemory memory in memories)
            {
                // Skips memories without a location and the memory being edited.
                if (memory.Location != null && !_parent.MemoryForEdit.MemoryIndex.Equals(memory.MemoryIndex))
                {
                    AddOtherMemoryMarkerToMap(new GoogleLatLng(memory.Location.Latitude, memory.Location.Longitude));
                }
            }

        }

        /// <summary>
        /// Checks run in a fixed order. A disabled map ignores the call. A beacon memory whose spot
        /// is free asks for confirmation. A memory without a starting location is blocked when
        /// locations are full. A spot tagged for another memory is refused. Only then is the marker
        /// added.
        /// </summary>
        public void UpdatePinLocationOnMap(IGenericLatLng coordinate)
        {
            Log.Debug(TAG, "Updating Pin Location on Map.");
            if (!_isMapEnabled)
            {
                return;
            }
            if(_parent.MemoryForEdit.BeaconRegion != null &&  !_parent.RemoveBeaconRequested)
            {
                // Example: a beacon memory targets a spot already tagged by another memory. This
                // check fails, so control falls through to the later checks and ends at the
                // already-tagged prompt.
                if (!GeoLocationCoordinator.Instance.IsRegionAlreadyTaggedForAnotherMemory(coordinate.Latitude,
                    coordinate.Longitude, _parent.MemoryForEdit.MemoryIndex.ToString()))
                {


                    AndroidUtils.ShowPromptWithTwoOptions(Activity, Resources.GetString(Resource.String.rememberliveroom),
                        Resources.GetString(Resource.String.rememberliveroommessage),
                        Resources.GetString(Resource.String.action), Resources.GetString(evlaLio.Common.Android.Resource.String.cancel),
                        () =>
                            {
                                // Confirming records the beacon removal and adds the marker
                                // without the remaining checks.
                                _parent.RemoveBeaconRequested = true;
                                AddMarkerToMap(coordinate);
                            }, null, true);
                    return;
                }
            }

            if(!_parent.HadLocationOnStart && ConnectionState.Instance.AidDispenser.LocationsFull)
            {
                // The message is filled with the maximum number of location memories.
                AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.maximumLocations),
                    String.Format(Resources.GetString(Resource.String.maximumLocationsMessage), Constants.MaxNumberOfLocationMemories.ToString()),
                    Resources.GetString(evlaLio.Common.Android.Resource.String.ok), null);
                return;
            }

            if (GeoLocationCoordinator.Instance.IsRegionAlreadyTaggedForAnotherMemory(coordinate.Latitude,
                coordinate.Longitude, _parent.MemoryForEdit.MemoryIndex.ToString()))
            {
                AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.memoryAlreadyTagged),
                    Resources.GetString(Resource.String.memoryAlreadyTaggedMessage),
                    Resources.GetString(evlaLio.Common.Android.Resource.String.ok), null);
                return;
            }

            AddMarkerToMap(coordinate);
        }

        private void AddOtherMemoryMarkerToMap(IGenericLatLng coordinate)
        {
            // Other memories get a filled translucent red circle with a dark red outline.
            _map.AddCircle(coordinate, Radius,
                Color.Argb(100, 100, 0, 0), Color.DarkRed, 2);
        }

        private void AddMarkerToMap(IGenericLatLng coordinate)
        {
            RunOnUiSafe(() =>
                {
                    // Runs inside the posted action, where `Activity.RunOnUiThread` executes at
                    // once on the UI thread. The map is therefore cleared before the new marker is
                    // added.
                    ClearPins();
                    
                    _addedMarker = _map.AddMarker(coordinate);
                    _addedMarker.Draggable = true;
                    _map.AddCircle(coordinate, Radius, Color.Transparent, Color.Green, 2);
                    GeoMemoryLocation geoMemoryLocation = new GeoMemoryLocation()
                    {
                        Latitude = (double)coordinate.Latitude,
                        Longitude = (double)coordinate.Longitude,
                        Radius = Radius
                    };
                    // `ClearPins` has just nulled `PotentialLocation`, so a pin dropped exactly on
                    // the saved location leaves it null and counts as no change.
                    if (_savedMemoryLocation == null || !_savedMemoryLocation.IsEqualTo(geoMemoryLocation))
                    {
                        _parent.PotentialLocation = geoMemoryLocation;
                        _hasPotentialLocation = _parent.PotentialLocation != null;
                    }
                    _shouldHaveMarkerOnMap = true;
                    // Here this does nothing, because `_addedMarker` is already set.
                    UpdateMapUi();
                    // Placing a pin cancels any pending deletion before the save button state is
                    // recomputed.
                    _parent.DeleteGeoLocation = false;
                    _parent.SetSaveButtonState();
                    _hasLocation = true;
                    SetLocationButtonsImage(_hasLocation);
                });
        }

		/// <summary>
		/// Returns the first address line of the first result. It returns the "geocoding failed"
		/// string when no geocoder exists or an `IOException` occurs, and an empty string when
		/// nothing is found.
		/// </summary>
		private async Task<string> GeocodeAddress(double latitude, double longitude)
		{
			if (Geocoder.IsPresent)
			{
				var geocoder = new Geocoder(Activity);
				try
				{
					var addressList = await geocoder.GetFromLocationAsync(latitude, longitude, 1);
					if (addressList != null && addressList.Count > 0)
					{
						return addressList.First().GetAddressLine(0);
					}
				}
				catch (Java.IO.IOException e)
				{
					Log.Debug("Map Annotation", e.Message + e.StackTrace);
                    return Resources.GetString(Resource.String.geocodingFailed);
				}
			}
			else
			{
                return Resources.GetString(Resource.String.geocodingFailed);
			}
            return String.Empty;
		}

        /// <summary>
        /// Clearing the map removes every overlay, including the other memories' circles, so they
        /// are redrawn at the end. The pending location and marker are reset as well.
        /// </summary>
        private void ClearPins()
        {
            Activity.RunOnUiThread(() =>
                {
                    if (_map != null)
                    {
                        _map.Clear();
                    }
                    _shouldHaveMarkerOnMap = false;
                    _parent.PotentialLocation = null;
                    _addedMarker = null;
                    SetLocationButtonsImage(false);
                    DisplayOtherMemoryRegionsOnMap();
                });
        }

        private void SetUserLocation(bool visible)
        {
            _map.MyLocationEnabled = visible;
        }

        /// <summary>
        /// On every camera move, re-evaluates whether the camera sits on the device location and on
        /// the pin, within tolerance 5. The pin's own location, not the camera position, is
        /// re-geocoded to refresh its title.
        /// </summary>
        public void OnCameraChange (IGenericLatLng position)
        {
            System.Console.WriteLine("Camera moved");
            if(GeoLocationCoordinator.Instance.MostRecentLocation != null)
            {
                Android.Gms.Maps.Model.LatLng l = GeoLocationCoordinator.Instance.MostRecentLocation.ToLatLng();
                if (l != null && AndroidGeofenceHelpers.LocationsEqual(position.Latitude, position.Longitude, l.Latitude, l.Longitude, 5))
                {
                    _moveToLocationButton.Selected = true;
                }
                else
                {
                    _moveToLocationButton.Selected = false;
                }
            }
            IGeoMemoryLocation pointToZoom = _parent.PotentialLocation ?? _savedMemoryLocation;
            if (pointToZoom != null)
            {
                UpdateAnnotationAndAddress(new GoogleLatLng(pointToZoom.ToLatLng()));
            }

            // Move-to-pin is unselected when there is no point, the location is marked deleted, or
            // the camera is away from it.
            if (pointToZoom == null || _parent.DeleteGeoLocation || !AndroidGeofenceHelpers.LocationsEqual(position.Latitude, position.Longitude, pointToZoom.Latitude, pointToZoom.Longitude, 5))
            {
                _moveToPinButton.Selected = false;
            }
            else
            {
                _moveToPinButton.Selected = true;
            }

        }

        public override void OnDestroy()
		{
			base.OnDestroy();
            // Handlers are detached before the map is disposed and released, and a garbage
            // collection is then forced.
            _addremovePinButton.Click -= HandleRemovePinClick;
            _mapTypeButton.Click -= HandleToggleMapType;
            _moveToPinButton.Click -= HandleMoveToPinClick;
            _moveToLocationButton.Click -= HandleMoveToLocationClick;
            if (_map != null)
            {
                _map.Dispose();
                _map = null;
            }
            if(_mapFragment != null)
            {
                _mapFragment = null;
            }
            System.GC.Collect();
		}

        /// <summary>
        /// Geofencing is checked before the network. The location prompt appears once per instance,
        /// while the no-internet prompt appears on every resume while offline. Passing both enables
        /// the map, which takes effect only once a map exists.
        /// </summary>
        private void DoLocationAvailabilityChecks()
        {
            if (!LocationHelpers.IsGeofencingAvailable())
            {
                if (!_showedNoLocationPrompt)
                {
                    AndroidUtils.ShowNoLocationEnabledPrompt(Activity);
                    _showedNoLocationPrompt = true;
                }
                SetMapEnabledness(false);
            }
            else if(!AndroidUtils.IsNetworkAvailable())
            {
                AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.noInternetTitle),
                    Resources.GetString(Resource.String.noInternetBody),
                    Resources.GetString(evlaLio.Common.Android.Resource.String.ok), null);
                SetMapEnabledness(false);
            }
            else
            {
                SetMapEnabledness(true);
            }
        }
    }
}
