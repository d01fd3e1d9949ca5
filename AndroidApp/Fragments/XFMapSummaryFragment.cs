/*
 * Shows every geotagged memory from the connected aid dispenser as a pin with a circle on a map,
 * lets the user select a pin and clear its location, and switches and saves the map type.
 * OnCreateView inflates the layout and puts a child map fragment in place. OnStart asks that
 * fragment for the map, and the nested ready callback hands it to OnMapReady, which sets up the
 * map, rebuilds the markers and zooms. Marker taps come in through the nested click listener and
 * record the selected pin. The remove button then finds that pin's memory through a dictionary
 * keyed by position, while address lookups run off the UI thread and post titles back to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidApp.Activities;
using AndroidApp.Maps;
using AndroidApp.Maps.GenericInterfaces;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Location.Android;

namespace AndroidApp.Fragments
{
    public class XFMapSummaryFragment : BaseFragment
    {
        private ImageButton _mapTypeButton;
        private ImageButton _removePinButton;
        private IGenericMapFragment _mapFragment;
        private IGenericMap _map;
        /// <summary>
        /// Rebuilt by every UpdateMapMarkers call and read by SetMapToInitialZoom to pick a zoom;
        /// stays null until the first rebuild.
        /// </summary>
        private ICollection<IGenericMarker> _markerList;
        /// <summary>
        /// Maps a marker's position to its memory index, with keys compared by value through
        /// IGenericLatLngComparer, so the remove button can find the memory behind the selected
        /// pin.
        /// </summary>
        private IDictionary<IGenericLatLng, int> _markerToMemoryMap;
        private const int Radius = 300;
        private RelativeLayout _mapOverlayContainer;
        /// <summary>
        /// Holds the activity only if it implements the interface (set in OnAttach); its flags are
        /// shared with any other tab of the same activity, so each prompt is shown once per
        /// activity.
        /// </summary>
        private IHaveShownMapErrorPrompt parent;
        private bool _isMapEnabled;
        /// <summary>
        /// The last tapped marker; the remove button acts on it and a new tap hides its info
        /// window.
        /// </summary>
        private IGenericMarker _visibleMarker;

        /// <summary>
        /// Adapter that forwards the map-ready notification from the generic map fragment to the
        /// owning fragment's OnMapReady.
        /// </summary>
        public class OnGenericMapReadyCallback : IOnGenericMapReadyCallback
        {
            private readonly XFMapSummaryFragment _xfMapSummaryFragment;

            public OnGenericMapReadyCallback(XFMapSummaryFragment xfMapSummaryFragment)
            {
                _xfMapSummaryFragment = xfMapSummaryFragment;
            }
            public void OnMapReady(IGenericMap genericMap)
            {
                _xfMapSummaryFragment.OnMapReady(genericMap);
            }        
        }

        /// <summary>
        /// Adapter that forwards marker taps to the owning fragment's OnMarkerClick.
        /// </summary>
        public class OnGenericMarkerClickListener : IOnGenericMarkerClickListener
        {
            private readonly XFMapSummaryFragment _xfMapSummaryFragment;

            public OnGenericMarkerClickListener(XFMapSummaryFragment mapFragment)
            {
                _xfMapSummaryFragment = mapFragment;
            }
            public void OnMarkerClick(IGenericMarker marker)
            {
                _xfMapSummaryFragment.OnMarkerClick(marker);
            }
        }

        /// <summary>
        /// Only way to create an XFMapSummaryTabFragment.
        /// </summary>
        /// <returns>an XFMapSummaryFragment.</returns>
        public static XFMapSummaryFragment NewInstance()
        {
            return new XFMapSummaryFragment();
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.xf_mapsummary_fragment, container, false);

            _removePinButton = view.FindViewById<ImageButton>(Resource.Id.removePinButton);
            _mapOverlayContainer = view.FindViewById<RelativeLayout>(Resource.Id.overlayContainer);
            _removePinButton.Selected = true;

            // The remove button stays hidden until a marker is tapped; UpdateMapMarkers hides it
            // again whenever the pins are rebuilt.
            _removePinButton.SetInvisibleStay();
            _removePinButton.Click += RemovePinButtonOnClick;

            view.FindViewById<ImageButton>(Resource.Id.FakeOverlay).SetInvisibleRemove();
            view.FindViewById<ImageButton>(Resource.Id.trulinkbtnoverlay).SetInvisibleRemove();

            _mapTypeButton = view.FindViewById<ImageButton>(Resource.Id.maptypebutton);
			_mapTypeButton.Click += HandleToggleMapType;

            // The child map fragment is created and committed only once, so a recreated view does
            // not add a second map fragment to the container.
            if (_mapFragment == null)
            {
                _mapFragment = MapFactory.GetMapFragment(Activity.ApplicationContext);
                ChildFragmentManager.BeginTransaction().Replace(Resource.Id.mapContainer, _mapFragment.MapFragment).Commit();
            }

            _fragmentRoot = view;

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Requested on every start; the map is configured and its markers drawn only when the
            // callback reaches OnMapReady.
            _mapFragment.GetMap(new OnGenericMapReadyCallback(this));
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Fallback so _mapFragment is set even if OnCreateView did not create it, since
            // OnStart calls GetMap on it unconditionally.
            if (_mapFragment == null)
            {
                _mapFragment = MapFactory.GetMapFragment(Activity.ApplicationContext);
            }
        }

        private void RemovePinButtonOnClick(object sender, EventArgs eventArgs)
        {
            if (_visibleMarker != null)
            {
                // Looks up the memory by the selected marker's position, so the pin must have been
                // added by the latest UpdateMapMarkers pass for the key to be present.
                var memory = ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetMemory(_markerToMemoryMap[_visibleMarker.Position]);
                memory.Location = null;
                // After the location is cleared, the whole map is wiped and redrawn from the
                // memories, so the untagged memory's pin and circle disappear and the zoom refits
                // the remaining pins.
                _map.Clear();
                UpdateMapMarkers();
                SetMapToInitialZoom();
            }
        }

        public override void OnAttach(Context context)
        {
            //Casting this way saves us from having to change each class that is used as a tab in the tabswitcher.
            parent = Activity as IHaveShownMapErrorPrompt;
            base.OnAttach(context);
        }

        private void UpdateMapMarkers()
        {
            var memories = ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetAllMemories();

            // With no memory list the previous markers, dictionary and button state are left
            // untouched.
            if (memories == null)
            {
                return;
            }

            _markerList = new List<IGenericMarker>();
            _markerToMemoryMap = new Dictionary<IGenericLatLng, int>(new IGenericLatLngComparer());
            // No marker is selected after a rebuild, so the remove button is hidden until the next
            // tap.
            _removePinButton.SetInvisibleStay();
            foreach (var memory in memories)
            {
                if (memory.Location != null)
                {
                    var latLng = memory.Location.ToLatLng();
                    IGenericMarker marker = _map.AddMarker(new GoogleLatLng(latLng));
                    // Two memories tagged at exactly the same coordinates share one key, since
                    // keys compare by value; the later memory wins.
                    _markerToMemoryMap[marker.Position] = memory.MemoryIndex;
                    _markerList.Add(marker);
                    // Each pin gets a circle of radius 300 around the same point, filled with a
                    // translucent dark red (alpha 100 of 255) and outlined in dark red with width
                    // 2.
                    _map.AddCircle(new GoogleLatLng(latLng), Radius, Color.Argb(100, 100, 0, 0),
                        Color.DarkRed, 2);
                    // Started without awaiting; the marker first appears without a title, and the
                    // title and address are filled in when geocoding finishes.
                    UpdateAnnotationAndAddress(marker, new GoogleLatLng(latLng), memory.Name);
                }
            }
        }

        /// <summary>
        /// Sets the name/address of a marker. Just call once if no address is available
        /// </summary>
        /// <param name="marker"></param>
        /// <param name="address">optional</param>
        /// <param name="titleOverride">optional</param>
        public void SetPinName(IGenericMarker marker, string address = null, string titleOverride = null)
        {
            RunOnUiSafe(() =>
            {
                if (marker != null)
                {
                    // A blank title falls back to the localized unnamed-memory string; the snippet
                    // is changed only when an address is given, so an existing snippet is kept
                    // otherwise.
                    marker.Title = String.IsNullOrWhiteSpace(titleOverride) ? StringProvider.GetString("unnamed_memory") : titleOverride;
                    if (!string.IsNullOrEmpty(address))
                    {
                        marker.Snippet = address;
                    }
                    marker.HideInfoWindow();
                }
            });
        }

        private async void UpdateAnnotationAndAddress(IGenericMarker marker, IGenericLatLng coordinate, string title)
        {
            // Geocoding is awaited on a thread-pool task so the lookup does not block the UI
            // thread; marker properties are then set back on the UI thread.
            await Task.Run(async () =>
            {
                string address = await GeocodeAddress(coordinate.Latitude, coordinate.Longitude);

                RunOnUiSafe(() =>
                {
                    if (marker != null)
                    {
                        marker.Title = String.IsNullOrWhiteSpace(title) ? StringProvider.GetString("unnamed_memory") : title;
                        // An empty address (no geocoder result) leaves the snippet unset, while
                        // the could-not-resolve string is non-empty and is shown as the snippet.
                        if (!string.IsNullOrEmpty(address))
                        {
                            marker.Snippet = address;
                        }
                        marker.HideInfoWindow();
                    }
                });
            });
        }

        /// <summary>
        /// Sets the map so that it displays all markers, with special consideration for when there are only 1 or 0 markers.
        /// </summary>
        private void SetMapToInitialZoom()
        {
            // With no pins the camera is left where it is; with exactly one pin it animates to
            // that pin at zoom 15; with two or more the whole list is handed to the map's
            // AnimateCamera overload.
            if (_markerList == null || _markerList.Count == 0)
            {
                return;
            }
            else if (_markerList.Count == 1)
            {
                PanCameraToLocation(_markerList.First().Position, 15f);
            }
            else
            {
                _map.AnimateCamera(_markerList);
            }
        }


        private void PanCameraToLocation(IGenericLatLng coordinate, float zoom)
        {
            RunOnUiSafe(() =>
            {
                // Checked inside the posted action because it runs later on the UI thread, not at
                // the time of the call.
                if (_map == null)
				{
					return;
				}

                _map.AnimateCamera(coordinate, zoom);
            });
        }

        public bool OnMarkerClick(IGenericMarker marker)
        {
            if (_visibleMarker != null)
            {
                _visibleMarker.HideInfoWindow();
            }
            _visibleMarker = marker;
            // The remove button becomes visible on the first tap and acts on whichever marker was
            // tapped last.
            _removePinButton.SetVisible();
            marker.ShowInfoWindow();

            return true; //consume (we do not want the map to center on the marker (default))
        }

        private void HandleToggleMapType(object sender, EventArgs e)
        {
            if (_map != null)
            {
                // Only Hybrid switches to Normal; any other current type, Normal included,
                // switches to Hybrid, and the button's selected state mirrors whether Hybrid is
                // now on.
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
                // Saves the enum name under "MapState", which getMapType parses on the next
                // OnMapReady.
                PersistentApplicationDefaults.SetStringForKey(_map.MapType.ToString(), "MapState");
            }
        }

        private async Task<string> GeocodeAddress(double latitude, double longitude)
        {
            // When no geocoder backend is present, the localized could-not-resolve string is
            // returned without a lookup.
            if (Geocoder.IsPresent)
            {
                Geocoder geoCoder = new Geocoder(Activity);
                try
                {
                    // Asks for at most one result and uses its first address line.
                    var addressList = await geoCoder.GetFromLocationAsync(latitude, longitude, 1); 
                    if (addressList != null && addressList.Count > 0)
                    {
                        return addressList.First().GetAddressLine(0);
                    }
                }
                catch (Java.IO.IOException ex)
                {
                    Log.Debug("Map Annotation", ex.Message + ex.StackTrace);
                    return StringProvider.GetString("could_not_resolve_address");
                }
            }
            else
            {
                return StringProvider.GetString("could_not_resolve_address");
            }

            // Reached when the lookup returns null or no results; callers then leave the marker
            // snippet unset.
            return string.Empty;
        }

        public void OnMapReady(IGenericMap map)
        {
            _map = map;

            // The saved map type is applied before markers are drawn; an empty setting means
            // Normal.
            _map.MapType = getMapType();

            _map.SetInfoWindowAdapter(MapFactory.GetXfMapFragmentInfoWindowAdapter(Activity));
            _map.MapToolbarEnabled = false;
            _map.SetOnMarkerClickListener(new OnGenericMarkerClickListener(this));
            // OnStart requests the map on every start, so this can run more than once; clearing
            // first keeps pins and circles from stacking up.
            _map.Clear();
            UpdateMapMarkers();
            SetMapToInitialZoom();
            InitMapTypeButton();
            // The map is usable only when geofencing is available and a network is present;
            // otherwise its gestures are turned off and the overlay color changes.
            SetMapEnabledness(LocationHelpers.IsGeofencingAvailable() && AndroidUtils.IsNetworkAvailable());
        }

        public override void OnResume()
        {
            Logger.AnalyticsScreenEvent("MemorySummaryMapScreen");

            base.OnResume();
            // Runs the prompt checks before forcing a location update, so a prompt can appear even
            // when the map callback has not arrived yet.
            DoLocationAvailabilityChecks();
            GeoLocationCoordinator.Instance.ForceLocationUpdate();
        }

        /// <summary>
        /// Initializes the map type button.
        /// </summary>
        private void InitMapTypeButton()
        {
            if (getMapType().Equals(GenericMapType.Normal))
            {
                _mapTypeButton.Selected = false;
            }
            else
            {
                _mapTypeButton.Selected = true;
            }
        }

        /// <summary>
        /// Gets the map type.
        /// </summary>
        /// <returns>The map type.</returns>
        private GenericMapType getMapType()
        {
            var stateForKey = PersistentApplicationDefaults.GetStringForKey("MapState");
            // A saved string that names no GenericMapType makes Enum.Parse throw.
            if (stateForKey == string.Empty)
            {
                return GenericMapType.Normal;
            }
            return (GenericMapType) Enum.Parse(typeof (GenericMapType), stateForKey);
        }

        private void DoLocationAvailabilityChecks()
        {
            // Missing geofencing is checked first, so when both location and network are
            // unavailable only the location prompt is shown.
            if (!LocationHelpers.IsGeofencingAvailable())
            {
                if (!parent.HaveShownNoLocationPrompt)
                {
                    AndroidUtils.ShowNoLocationEnabledPrompt(Activity);
                    parent.HaveShownNoLocationPrompt = true;
                }
                SetMapEnabledness(false);
            }
            else if (!AndroidUtils.IsNetworkAvailable())
            {
                if (!parent.HaveShownNoNetworkPrompt)
                {
                    AndroidUtils.ShowPromptWithOneOption(Activity, StringProvider.GetString("mapdisabled_title"),
                           StringProvider.GetString("mapdisabled"), StringProvider.GetString("Ok"));
                    parent.HaveShownNoNetworkPrompt = true;
                }
                SetMapEnabledness(false);
            }
            else
            {
                SetMapEnabledness(true);
            }
        }

        private void SetMapEnabledness(bool isEnabled)
        {
            // Before OnMapReady has set _map the call does nothing; OnMapReady applies the enabled
            // state itself once the map exists.
            if (_map == null)
            {
                return;
            }
            _isMapEnabled = isEnabled;
            // The my-location button stays off whatever the enabled state.
            _map.MyLocationButtonEnabled = false;
            _map.ZoomGesturesEnabled = isEnabled;
            _map.ScrollGesturesEnabled = isEnabled;
            _map.SetAllGesturesEnabled(isEnabled);
            // The overlay container's background color shows whether the map is enabled.
            _mapOverlayContainer.SetBackgroundColor(AndroidUtils.GetEnablednessColor(isEnabled));
        }

        /// <summary>
        /// Used to ensure the HashMap<LatLng, Integer> has proper key equality based on values in the LatLng class rather than reference equality.
        /// </summary>
        private class IGenericLatLngComparer : IEqualityComparer<IGenericLatLng>
        {
            /// <summary>
            /// Two positions are the same key only when both coordinates are exactly equal as
            /// doubles; nearby but different points are separate keys.
            /// </summary>
            public bool Equals(IGenericLatLng x, IGenericLatLng y)
            {
                return x.Latitude == y.Latitude &&
                       x.Longitude == y.Longitude;
            }
            public int GetHashCode(IGenericLatLng obj)
            {
                return base.GetHashCode();
            }
        }
    }
}
