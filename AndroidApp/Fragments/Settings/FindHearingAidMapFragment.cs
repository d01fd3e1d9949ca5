namespace AndroidApp.Fragments.Settings
{
	using Android.Locations;
	using Android.OS;
	using Android.Runtime;
	using Android.Views;
	using AndroidApp.Maps;
	using AndroidApp.Maps.GenericInterfaces;
	using Java.IO;
	using evlaLio.Common;
	using evlaLio.Data;
	using evlaLio.Location.Android;
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using Action = System.Action;

	/// <summary>
	/// Find hearing aid map fragment.
	/// </summary>
	public class FindHearingAidMapFragment : BaseFragment
	{
		/// <summary>
		/// The mapFragment associated with this fragment.
		/// </summary>
		private AndroidApp.Maps.GenericInterfaces.IGenericMapFragment _mapFragment;

		/// <summary>
		/// The _map associated with this fragment.
		/// </summary>
		private IGenericMap _map;

		/// <summary>
		/// Maps each marker id to its annotation; disposed and cleared in OnDestroy.
		/// </summary>
		private IGenericInfoWindowAdapter _adapter;

		#region Map Markers & Annotations

		private CustomFMHAAnnotation _leftAnnotation;
		private CustomFMHAAnnotation _rightAnnotation;
		private CustomFMHAAnnotationBinaural _bothAnnotation;
		private FMHAMapState _state;

		#endregion

		#region IFragment implementation

		public override void OnCreate(Bundle savedInstanceState)
		{
			HasOptionsMenu = true;
			base.OnCreate(savedInstanceState);

			// Any connect or disconnect rebuilds the markers; both handlers are removed in
			// OnDestroy so the singleton dispenser does not keep this fragment alive.
			ConnectionState.Instance.AidDispenser.AidDisconnected += HandleUpdate;
			ConnectionState.Instance.AidDispenser.NewAidDiscovered += HandleUpdate;
		}

		private void HandleUpdate(object sender, SideEventArgs e)
		{
			Refresh();
		}

		public override void OnDestroy()
		{
			Logger.Debug("FindHearingAidMapFragment OnDestroy");
			base.OnDestroy();

			ConnectionState.Instance.AidDispenser.AidDisconnected -= HandleUpdate;
			ConnectionState.Instance.AidDispenser.NewAidDiscovered -= HandleUpdate;
			_map?.Dispose();
			_map = null;
			_adapter?.Dispose();
			_adapter = null;

			GC.Collect();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.FragmentFindHearingAidsMap, container, false);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			// Guard so that recreating the activity does not replace the child map fragment a
			// second time.
			if (_mapFragment == null)
			{
				_mapFragment = MapFactory.GetMapFragment(Activity.ApplicationContext);

				ChildFragmentManager.BeginTransaction().Replace(Resource.Id.mapFragmentContainer, _mapFragment.MapFragment).Commit();
			}
		}
		#endregion

		/// <summary>
		/// Clean up annotations, call when a HA connects or disconnects.
		/// </summary>
		public void Refresh()
		{
			// Geocoding is awaited off the UI thread; map updates are then routed back through
			// RunOnUiSafe.
			Task.Run(async () =>
			{
				await CreateAnnotations();
			});
		}

		public override void OnResume()
		{
			base.OnResume();

			// If map is not instantiated, get the map async
			if (_map == null)
			{
				// A fragment that is resumed again reuses the map it already has, and OnMapReady
				// redraws the markers.
				_mapFragment.GetMap(new OnGenericMapReadyCallback(this));
			}
			else
			{
				OnMapReady(_map);
			}
		}

		#region Map Methods

		/// <summary>
		/// Implementation of OnMapReadyCallback.
		/// </summary>
		/// <param name="map">Map.</param>
		public void OnMapReady(IGenericMap map)
		{
			_map = map;
			_map.MapType = GenericMapType.Hybrid;
			_map.SetOnInfoWindowClickListener(new OnGenericInfoWindowClickListener(this));

			_adapter = MapFactory.GetFindMyHearingAidInfoWindowAdapter(Activity);
			_map.SetInfoWindowAdapter(_adapter);
			Refresh();

			if (!AndroidUtils.IsNetworkAvailable())
			{
				AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.error_Internet_Locations_Not_Available), Resources.GetString(Resource.String.error_Connect_Internet_To_Get_Locations), Resources.GetString(Resource.String.OK), null);
			}
		}

		/// <summary>
		/// Implementation of OnGenericMapReadyCallback interface
		/// </summary>
		public class OnGenericMapReadyCallback : IOnGenericMapReadyCallback
		{
			private readonly FindHearingAidMapFragment _xfMapFragment;

			public OnGenericMapReadyCallback(FindHearingAidMapFragment xfMapFragment)
			{
				_xfMapFragment = xfMapFragment;
			}

			/// <summary>
			/// Implementation of OnGenericMapReadyCallback.
			/// </summary>
			/// <param name="genericMap">Map.</param>
			public void OnMapReady(IGenericMap genericMap)
			{
				_xfMapFragment.OnMapReady(genericMap);
			}
		}

		/// <summary>
		/// Sets the initial zoom.
		/// </summary>
		private void SetInitialZoom()
		{
			// Both the OneAid and default cases zoom on the left marker first. In the separate
			// state the right aid drives the zoom only when the left has no marker.
			switch (_state)
			{
				case FMHAMapState.OneAid:
				default:
					if (_leftAnnotation != null)
					{
						ZoomIn(new GoogleLatLng(_leftAnnotation.Coordinates));
					}
					else if (_rightAnnotation != null)
					{
						ZoomIn(new GoogleLatLng(_rightAnnotation.Coordinates));
					}
					break;
				case FMHAMapState.TwoAidsClose:
					if (_bothAnnotation != null)
					{
						ZoomIn(new GoogleLatLng(_bothAnnotation.Coordinates));
					}
					break;
				case FMHAMapState.TwoAidsSeparate:
					if (_leftAnnotation != null)
					{
						ZoomIn(new GoogleLatLng(_leftAnnotation.Coordinates));
					}
					else if (_rightAnnotation != null)
					{
						ZoomIn(new GoogleLatLng(_rightAnnotation.Coordinates));
					}
					break;
			}
		}

		/// <summary>
		/// Zooms in the map.
		/// </summary>
		/// <param name="coords">Coordinates.  Assumes latitude is offset correctly.</param>
		private void ZoomIn(IGenericLatLng coords)
		{
			// Street-level zoom. The latitude is nudged north by 0.003 degrees, about 330 m, so
			// the info window anchored at the marker stays in view.
			const int zoomLevel = 15;

			// All methods are offset vertically because the annotations are anchored at its top left
			const float annotationOffsetDegrees = 0.0030f;
			// This mutates the passed object, so callers must hand in a fresh GoogleLatLng each
			// time.
			coords.Latitude = coords.Latitude + annotationOffsetDegrees;

			// Scale is initialized within the adapter
			if (_map != null)
			{
				RunOnUiSafe(() =>
				{
					_map.AnimateCamera(coords, zoomLevel);
				});
			}
		}

		#endregion

		/// <summary>
		/// Creates the annotations.
		/// </summary>
		/// <returns>The annotations.</returns>
		private async Task CreateAnnotations()
		{
			// The map is cleared once, before this refresh's markers are made.
			RunOnUiSafe(() => _map?.Clear());
			ILocation haLocation = new HearingAidLocation();

			// With one aid, only the fitted side is looked up. An unset disconnect time means no
			// location has ever been stored.
			if (AndroidUtils.IsMonoaural())
			{
				_state = FMHAMapState.OneAid;
				var side = ConnectionState.Instance.DisplaySide;
				haLocation = GetHALocation(side == FittingSide.Left ? Side.Left : Side.Right);

				if (haLocation == null || haLocation.DisconnectDateTime == DateTime.MinValue)
				{
					PromptForNoLocations();
					return;
				}

				var addressString = await GeocodeLocation(haLocation.Latitude, haLocation.Longitude);
				var anno = new CustomFMHAAnnotation(Activity, haLocation, ConnectionState.Instance.AidDispenser.GetAid(side) != null, addressString ?? Resources.GetString(Resource.String.DeviceLocated));

				if (side == FittingSide.Left)
				{
					_leftAnnotation = anno;
				}
				else
				{
					_rightAnnotation = anno;
				}

				CreateSingleAnnotation(haLocation, side, anno);
				SetInitialZoom();
			}
			else
			{
				var leftHAlocation = GetHALocation(Side.Left);
				var rightHAlocation = GetHALocation(Side.Right);

				// The prompt is shown only when both sides have no stored time; if one side has a
				// time, the code goes on to place markers.
				if (leftHAlocation != null && leftHAlocation.DisconnectDateTime == DateTime.MinValue
				        && rightHAlocation != null && rightHAlocation.DisconnectDateTime == DateTime.MinValue)
				{
					PromptForNoLocations();
					return;
				}

				// A null on either side makes the aids count as separate, so only the sides that
				// are present get markers.
				if (AreLocationsAlmostIdentical(leftHAlocation, rightHAlocation))
				{
					_state = FMHAMapState.TwoAidsClose;
					var addressString = await GeocodeLocation(leftHAlocation.Latitude, leftHAlocation.Longitude);
					_bothAnnotation = new CustomFMHAAnnotationBinaural(Activity, leftHAlocation, rightHAlocation,
						ConnectionState.Instance.AidDispenser.GetAid(FittingSide.Left) != null,
						ConnectionState.Instance.AidDispenser.GetAid(FittingSide.Right) != null,
						addressString ?? Resources.GetString(Resource.String.DeviceLocated));

					CreateBinauralCloseAnnotation(leftHAlocation, _bothAnnotation);
					SetInitialZoom();
				}
				else
				{
					_state = FMHAMapState.TwoAidsSeparate;
					if (leftHAlocation != null)
					{
						var addressString = await GeocodeLocation(leftHAlocation.Latitude, leftHAlocation.Longitude);
						_leftAnnotation = new CustomFMHAAnnotation(Activity, leftHAlocation, ConnectionState.Instance.AidDispenser.GetAid(FittingSide.Left) != null, addressString ?? Resources.GetString(Resource.String.DeviceLocated));
						CreateSingleAnnotation(leftHAlocation, FittingSide.Left, _leftAnnotation);
						SetInitialZoom();
					}
					if (rightHAlocation != null)
					{
						var addressString = await GeocodeLocation(rightHAlocation.Latitude, rightHAlocation.Longitude);
						_rightAnnotation = new CustomFMHAAnnotation(Activity, rightHAlocation, ConnectionState.Instance.AidDispenser.GetAid(FittingSide.Right) != null, addressString ?? Resources.GetString(Resource.String.DeviceLocated));
						CreateSingleAnnotation(rightHAlocation, FittingSide.Right, _rightAnnotation);
						SetInitialZoom();
					}
				}
			}
		}

		/// <summary>
		/// Gets the HA location for left or right.
		/// </summary>
		/// <returns>The HA location.</returns>
		/// <param name="side">Side.</param>
		private ILocation GetHALocation(Side side)
		{
			// A connected aid is asked for its live position; otherwise the last persisted
			// location is used.
			if (ConnectionState.Instance.AidDispenser.GetAid(side.ToFS()) != null)
			{
				return GeoLocationCoordinator.Instance.GetMostRecentHALocation(side);
			}
			else
			{
				return HALocationDataAccess.RetreieveHALocation(side);
			}
		}

		/// <summary>
		/// Creates a single annotation for the most recent HA location.
		/// </summary>
		/// <param name="location">Location.</param>
		/// <param name="side">Side.</param>
		/// <param name="annotation">Annotation.</param>
		private void CreateSingleAnnotation(ILocation location, FittingSide side, IMapAnnotation annotation)
		{
			// Bind annotation to map, marker & tag to annotation
			RunOnUiSafe(() =>
			{
				// Latitude and Longitude are strings; this is parsed here with the invariant
				// culture they are stored in.
				if (_map == null || location == null || location.Latitude == null || location.Longitude == null)
				{
					return;
				}

				var lat = Double.Parse(location.Latitude, System.Globalization.CultureInfo.InvariantCulture);
				var lon = Double.Parse(location.Longitude, System.Globalization.CultureInfo.InvariantCulture);

				var latLng = new GoogleLatLng(lat, lon);

				var icon = side == FittingSide.Left
								? Resource.Drawable.single_tail_left_centered
								: Resource.Drawable.single_tail_right_centered;

				// The marker wrapper is disposed after its id has been bound in the adapter.
				using (var marker = _map.AddMarker(latLng, icon))
				{
					_adapter.SetId(marker.Id, annotation);
					marker.ShowInfoWindow();
				}
			});
		}

		/// <summary>
		/// Creates a single binaural close annotation for the most recent HA locations.
		/// </summary>
		/// <param name="location">Location.</param>
		/// <param name="annotation">Annotation.</param>
		private void CreateBinauralCloseAnnotation(ILocation location, IMapAnnotation annotation)
		{
			// Bind annotation to map, marker & tag to annotation
			RunOnUiSafe(() =>
		    {
		        if (_map == null || location == null || location.Latitude == null || location.Longitude == null)
		        {
		            return;
		        }

		        _map.Clear();

		        var lat = Double.Parse(location.Latitude, System.Globalization.CultureInfo.InvariantCulture);
		        var lon = Double.Parse(location.Longitude, System.Globalization.CultureInfo.InvariantCulture);

		        var latLng = new GoogleLatLng(lat, lon);

		        var icon = Resource.Drawable.marker_both_centered;

		        using (var marker = _map.AddMarker(latLng, icon))
		        {
		            _adapter.SetId(marker.Id, annotation);
		            marker.ShowInfoWindow();
		        }
		    });
		}

		/// <summary>
		/// Checks if left and right HA location are near to each other or not?
		/// </summary>
		/// <returns><c>true</c>, if left and right HA location are near to each other, <c>false</c> otherwise.</returns>
		/// <param name="leftHAlocation">Left HA location.</param>
		/// <param name="rightHAlocation">Right HA location.</param>
		private bool AreLocationsAlmostIdentical(ILocation leftHAlocation, ILocation rightHAlocation)
		{
			var retVal = false;

			if (leftHAlocation != null && rightHAlocation != null)
			{
				// The exact string comparison is a quick path; otherwise the aids count as
				// identical when they are under 1 metre apart.
				retVal = ((leftHAlocation.Latitude == rightHAlocation.Latitude)
						 && (leftHAlocation.Longitude == rightHAlocation.Longitude));

				if (!retVal)
				{
					var locCoor1 = new Android.Locations.Location(String.Empty);
					locCoor1.Latitude = Convert.ToDouble(rightHAlocation.Latitude, System.Globalization.CultureInfo.InvariantCulture);
					locCoor1.Longitude = Convert.ToDouble(rightHAlocation.Longitude, System.Globalization.CultureInfo.InvariantCulture);
					var locCoor2 = new Android.Locations.Location(String.Empty)
					{
						Latitude = Convert.ToDouble(leftHAlocation.Latitude, System.Globalization.CultureInfo.InvariantCulture),
						Longitude = Convert.ToDouble(leftHAlocation.Longitude, System.Globalization.CultureInfo.InvariantCulture)
					};

					var isMatchingCoordinate = locCoor1.DistanceTo(locCoor2);
					if (isMatchingCoordinate < 1)
					{
						retVal = true;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Get's and address via reverse geocoding with the latitude and longitude.
		/// </summary>
		/// <returns>The location.</returns>
		/// <param name="lat">Lat.</param>
		/// <param name="lon">Lon.</param>
		private async Task<string> GeocodeLocation(string lat, string lon)
		{
			// Returns the generic "device located" text when no geocoder exists, when there is no
			// result, or on an I/O error such as a timeout.
			if (Geocoder.IsPresent)
			{
				try
				{
					var geo = new Geocoder(Android.App.Application.Context);
					// Asks for one result only; address lines 0 and 1 are joined below the "last
					// known location" title.
					var addresses = await geo.GetFromLocationAsync(Double.Parse(lat, System.Globalization.CultureInfo.InvariantCulture), Double.Parse(lon, System.Globalization.CultureInfo.InvariantCulture), 1);

					var locAddress = addresses.FirstOrDefault();
					if (locAddress != null)
					{
						return Resources.GetString(Resource.String.Last_known_location) + "\n" + locAddress.GetAddressLine(0) + "\n" +
							locAddress.GetAddressLine(1);
					}
				}
				catch (IOException) //Errors like timeout
				{
					return Resources.GetString(Resource.String.DeviceLocated);
				}
			}
			return Resources.GetString(Resource.String.DeviceLocated);
		}

		#region ActionBar

		/// <summary>
		/// The items.
		/// </summary>
		/// <param name="menu">Menu.</param>
		/// <param name="inflater">Inflater.</param>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.map_page_menu_actions, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		/// <summary>
		/// Ons the options item selected.
		/// </summary>
		/// <returns><c>true</c>, if options item selected was oned, <c>false</c> otherwise.</returns>
		/// <param name="item">Item.</param>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_my_locations:
					if (GeoLocationCoordinator.Instance.MostRecentLocation != null)
					{
						ZoomIn(new GoogleLatLng(GeoLocationCoordinator.Instance
							.MostRecentLocation.ToLatLng()));
					}
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		#endregion

		/// <summary>
		/// Implementation of OnInfoWindowClickListener
		/// </summary>
		/// <remarks>Toggles the info window</remarks>
		public class OnGenericInfoWindowClickListener : IOnGenericInfoWindowClickListener
		{
			readonly FindHearingAidMapFragment _mapFragment;

			public OnGenericInfoWindowClickListener(FindHearingAidMapFragment mapFragment)
			{
				_mapFragment = mapFragment;
			}

			public void OnInfoWindowClick(IGenericMarker genericMarker)
			{
				_mapFragment.OnInfoWindowClick(genericMarker);
			}
		}

		/// <summary>
		/// Signals the prompt for no locations.
		/// </summary>
		private void PromptForNoLocations()
		{
			AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.NoLocations), Resources.GetString(Resource.String.ConnectToHA), Resources.GetString(Resource.String.OK), null);
		}

		/// <summary>
		/// Shows or hides the marker's info window when it is clicked.
		/// </summary>
		/// <param name="marker">Marker.</param>
		public void OnInfoWindowClick(IGenericMarker marker)
		{
			// hide or show the window based on the current active state
			if (marker.IsInfoWindowShown)
			{
				marker.HideInfoWindow();
			}
			else
			{
				marker.ShowInfoWindow();
			}
		}

	}
}
