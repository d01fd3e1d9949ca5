/*
 * Fills a RecyclerView with one card per MemorySummary. OnCreateViewHolder inflates the
 * memory_summary layout into a MemorySummaryViewHolder, and OnBindViewHolder rebuilds that
 * holder's map area, feature icons and text detail list from the item at the bound position.
 * During binding, a list of string resource ids collects each feature that is present, and
 * SetMemorySummaryDetails turns that list into lines of text. One DetailViewClickListener per bind
 * flips the row's ViewSwitcher; it is attached to the map container and the detail panel, and also
 * to map taps through MapClickListener once a map is ready. Because holders are recycled, each
 * bind clears the views added by the previous bind before adding new ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidApp.Maps;
using AndroidApp.Maps.GenericInterfaces;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Location;
using Object = Java.Lang.Object;
using Fragment = Android.Support.V4.App.Fragment;

namespace AndroidApp.Fragments
{
    /// <summary>
    /// Adapter that backs the adapter for the memory summary RecyclerView
    /// </summary>
    public class MemorySummaryListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Kept so map views can be created with its Activity, and so a late map callback can check
        /// whether the fragment is still added.
        /// </summary>
        private readonly Fragment _fragment;
        /// <summary>
        /// The array passed in is stored as is, so ItemCount and each bind read it directly; the
        /// adapter also writes SummaryMapView back into its elements.
        /// </summary>
        private readonly MemorySummary[] _items;

        public MemorySummaryListAdapter(MemorySummary[] items, Fragment fragment)
        {
            _items = items;
            _fragment = fragment;
        }

        /// <summary>
        /// Holders only come from OnCreateViewHolder here, so the cast gives a
        /// MemorySummaryViewHolder, and all binding work is done in SetDisplayIconsForRow.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = holder as MemorySummaryViewHolder;
            SetDisplayIconsForRow(row, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row view to the parent itself;
            // the parent is passed only so its layout params apply.
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.memory_summary, parent, false);
            return new MemorySummaryViewHolder(view);
        }

        public override int ItemCount
        {
            // One row per array element, read from the array each time the count is asked for.
            get { return _items.Length; }
        }

        /// <summary>
        /// Set the feature images to correspond to what is available in the selected mmemory
        /// </summary>
        /// <param name="row"></param>
        /// <param name="position"></param>
        private void SetDisplayIconsForRow(MemorySummaryViewHolder row, int position)
        {
            //Always display the image for the map so the user can click on it and see the image
            row.MemorySummaryDetailViewSwitcher.Reset();
            row.MapLayoutContainer.Visibility = ViewStates.Visible;
            // Collects string resource ids for each feature present, in the order the detail list
            // shows them: location or beacon first, then tinnitus, phone and car.
            var summaryAvailableItems = new List<int>();
            // A single listener instance is shared by the container, the detail panel and the map
            // click handler, so a tap on any of them toggles the same switcher.
            var detailHolderClickListener = new DetailViewClickListener(row.MemorySummaryDetailViewSwitcher);
            row.MapLayoutContainer.SetOnClickListener(detailHolderClickListener);
            row.MemorySummaryDetailViewHolder.SetOnClickListener(detailHolderClickListener);

            row.MemoryName.Text = _items[position].MemoryName;

            // The holder may have shown another item before, so the map, text or logo added last
            // time is removed before one new child is added.
            row.MapLayoutContainer.RemoveAllViews();
            // Branches are tried in order: a geo tag wins over Trulink, and Trulink wins over
            // beacon. With DisplayGeoTag, IsTrulink and DisplayBeacon all false, the
            // empty-location text is shown and nothing is added to the list.
            if (_items[position].DisplayGeoTag)
            {
                summaryAvailableItems.Add(Resource.String.locate);
                var geoTag = new GoogleLatLng(_items[position].GeoTag.Latitude, _items[position].GeoTag.Longitude);
                // The map is filled in later, when the callback runs; until then the view has no
                // camera position or marker set by this code.
                IGenericMapView mapView = MapFactory.GetLiteMapView(_fragment.Activity, geoTag);
                mapView.GetMap(new OnGenericMapReadyCallback(_fragment, mapView, geoTag, detailHolderClickListener));
                // The map's view is kept on the item as well as being added to the row's
                // container.
                _items[position].SummaryMapView = mapView.View;
                row.MapLayoutContainer.AddView(_items[position].SummaryMapView);
            }
            else if (_items[position].IsTrulink)
            {
                // This branch shows text only and adds nothing to summaryAvailableItems, so
                // Trulink does not appear among the detail bullet lines.
                var textViewSetForTrulink = new TextView(Application.Context);
                // The content description uses the same formatted string as the visible text set
                // below.
                textViewSetForTrulink.ContentDescription = string.Format(Application.Context.GetString(Resource.String.settings_has_val), Application.Context.Resources.GetString(Resource.String.settings_trulink));
                textViewSetForTrulink.SetPadding(45, 45, 45, 45);
                textViewSetForTrulink.Gravity = GravityFlags.Center;
                var trulinkLayoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
                trulinkLayoutParams.Gravity = GravityFlags.Center;
                trulinkLayoutParams.BottomMargin = 50;
                trulinkLayoutParams.TopMargin = 120;
                textViewSetForTrulink.LayoutParameters = trulinkLayoutParams;
                textViewSetForTrulink.SetBackgroundResource(Resource.Drawable.rounded_corner);
                textViewSetForTrulink.SetTextColor(new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brandGray1)));
                textViewSetForTrulink.Text = string.Format(Application.Context.GetString(Resource.String.settings_has_val), Application.Context.Resources.GetString(Resource.String.settings_trulink));
                row.MapLayoutContainer.AddView(textViewSetForTrulink);
            }
            else if (!_items[position].DisplayBeacon)
            {
                var textViewSetForBeacon = new TextView(Application.Context);
                // The spoken description comes from StringProvider by key, while the visible text
                // comes from a resource id.
                textViewSetForBeacon.ContentDescription = StringProvider.GetString("location_not_assigned");
                textViewSetForBeacon.SetPadding(45, 45, 45, 45);
                textViewSetForBeacon.Gravity = GravityFlags.Center;
                var beaconLayoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
                beaconLayoutParams.Gravity = GravityFlags.Center;
                beaconLayoutParams.BottomMargin = 50;
                beaconLayoutParams.TopMargin = 120;
                textViewSetForBeacon.LayoutParameters = beaconLayoutParams;
                textViewSetForBeacon.SetBackgroundResource(Resource.Drawable.rounded_corner);
                textViewSetForBeacon.SetTextColor(new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brandGray1)));
                textViewSetForBeacon.SetText(Resource.String.memory_summary_empty_location);
                row.MapLayoutContainer.AddView(textViewSetForBeacon);
            }
            else
            {
                // Reached only when DisplayBeacon is true and neither a geo tag nor Trulink is
                // set.
                summaryAvailableItems.Add(Resource.String.beacon);
                var logoImageView = new ImageView(Application.Context);
                logoImageView.SetPadding(15, 140, 15, 15);
                logoImageView.SetImageResource(Resource.Drawable.beacon_wifi);
                logoImageView.ContentDescription = StringProvider.GetString("Beacon");
                row.MapLayoutContainer.AddView(logoImageView);
            }

            // Each feature flag sets its icon's visibility in both cases and, when true, appends
            // its string id; since every branch runs on each bind, a recycled row never keeps an
            // icon from its previous item.
            if (_items[position].DisplayTinnitus)
            {
                row.TinnitusImageView.SetVisible();
                summaryAvailableItems.Add(Resource.String.tinnitus);
            }
            else
                row.TinnitusImageView.SetInvisibleRemove();

            if (_items[position].DisplayPhone)
            {
                row.PhoneImageView.SetVisible();
                summaryAvailableItems.Add(Resource.String.phone);
            }
            else
                row.PhoneImageView.SetInvisibleRemove();

            if (_items[position].DisplayCar)
            {
                row.CarImageView.SetVisible();
                summaryAvailableItems.Add(Resource.String.car);
            }
            else
                row.CarImageView.SetInvisibleRemove();

            // Example: geo tag, phone and car set gives [locate, phone, car], which becomes a
            // header line plus three bullet lines in the detail panel.
            SetMemorySummaryDetails(summaryAvailableItems, row.MemorySummaryDetailViewHolder);
        }

        /// <summary>
        /// Adds string details to the image layout
        /// </summary>
        /// <param name="memoryFeatureDetailStrings">List of string Ids for what elements are in the memory</param>
        /// <param name="memorySummaryDetailViewHolder">The detailed view holder</param>
        private void SetMemorySummaryDetails(List<int> memoryFeatureDetailStrings, LinearLayout memorySummaryDetailViewHolder)
        {
            // Cleared first because the panel is reused across binds; without this, lines from
            // earlier items would pile up.
            memorySummaryDetailViewHolder.RemoveAllViews();
            // An empty list, as for a Trulink or empty-location row with no tinnitus, phone or
            // car, yields only the single no-entries line.
            if (memoryFeatureDetailStrings.Count > 0)
            {
                AddStringToLayout(memorySummaryDetailViewHolder, Application.Context.GetString(Resource.String.memory_summary_detail_available_items));
                foreach (var s in memoryFeatureDetailStrings)
                {
                    // Each id is resolved to text and prefixed with a bullet character and a
                    // space.
                    AddStringToLayout(memorySummaryDetailViewHolder, "\u2022 " + Application.Context.GetString(s));
                }
            }
            else
            {
                AddStringToLayout(memorySummaryDetailViewHolder, Application.Context.GetString(Resource.String.memory_summary_no_entries));
            }
        }

        /// <summary>
        /// Add text as a child view to the detailed view layout
        /// </summary>
        /// <param name="memorySummaryDetailViewHolder">The linear layout to add the test to</param>
        /// <param name="stringToAdd">Text that should be added as a flattened view</param>
        private void AddStringToLayout(LinearLayout memorySummaryDetailViewHolder, string stringToAdd)
        {
            // Only text and colour are set, so each line keeps TextView defaults for size and
            // layout inside the vertical LinearLayout.
            var textView = new TextView(Application.Context);
            textView.SetTextColor(new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brandGray1)));
            textView.Text = stringToAdd;
            memorySummaryDetailViewHolder.AddView(textView);
        }

        /// <summary>
        /// We need to reverse geocode the lat long since there is no other way to find the address
        /// </summary>
        /// <param name="lat">Latitude</param>
        /// <param name="lon">Longitude</param>
        /// <returns>Address</returns>
        private async Task<string> GeocodeLocation(double lat, double lon)
        {
            // Without a geocoder backend on the device, the method returns an empty string at
            // once.
            if (Geocoder.IsPresent)
            {
                try
                {
                    // Asks for at most one match for the coordinates.
                    var addresses = await new Geocoder(Application.Context).GetFromLocationAsync(lat, lon, 1);
                    var address = addresses.FirstOrDefault();
                    // Returns the street part of the first match, which may itself be null; with
                    // no match, control falls through to the empty string.
                    if (address != null)
                        return address.Thoroughfare;
                }
                catch (IOException)
                {
                    //do nothing, address will not be set
                }
            }
            // Reached when no geocoder is present, no address matched, or an IOException was
            // thrown; other exceptions propagate to the awaiting caller.
            return string.Empty;
        }


        /// <summary>
        /// Private class OnGenericMapReadyCallback
        /// </summary>
        private class OnGenericMapReadyCallback : IOnGenericMapReadyCallback
        {
            private readonly IGenericMapView _mapView;
            private IGenericLatLng _latLng;
            private Fragment _parentFragment;
            private DetailViewClickListener _clickListener;

            /// <summary>
            /// Holds everything OnMapReady needs, since the map becomes ready only after binding
            /// has returned.
            /// </summary>
            public OnGenericMapReadyCallback(Fragment parentFragment, IGenericMapView mapView, IGenericLatLng latLng, DetailViewClickListener clickListener)
            {
                _mapView = mapView;
                _latLng = latLng;
                _clickListener = clickListener;
                _parentFragment = parentFragment;
            }

            public void OnMapReady(IGenericMap genericMap)
            {
                // The map may become ready after the fragment has been detached, so work is done
                // only while IsAdded is true; otherwise the map is left without a camera position,
                // marker or click handler.
                if (_parentFragment.IsAdded)
                {
                    _mapView.SetCameraPosition(_latLng);
                    _mapView.AddMarker(latLng: _latLng);
                    // Map taps go to the same DetailViewClickListener as the row, so tapping the
                    // map also toggles the detail view.
                    _mapView.SetOnMapClickListener(new MapClickListener(_clickListener));
                }
            }
        }
    }

    /// <summary>
    /// ViewHolder class that holds each individual element within the ListView
    /// </summary>
    public class MemorySummaryViewHolder : RecyclerView.ViewHolder
    {
        public ImageView TinnitusImageView;
        public ImageView CarImageView;
        public ImageView PhoneImageView;
        public ImageView MusicImageView;
        public FrameLayout MapLayoutContainer;
        public TextView MemoryName;
        public ViewSwitcher MemorySummaryDetailViewSwitcher;
        public LinearLayout MemorySummaryDetailViewHolder;

        /// <summary>
        /// Looks up each child once per inflated row, so binding does not repeat FindViewById.
        /// </summary>
        public MemorySummaryViewHolder(View itemView)
            : base(itemView)
        {
            MemoryName = itemView.FindViewById<TextView>(Resource.Id.summary_name);
            TinnitusImageView = itemView.FindViewById<ImageView>(Resource.Id.tinnitusImageView);
            // All four icons start hidden, and binding turns on those whose flags are set; the
            // adapter never changes the music icon after this.
            TinnitusImageView.SetInvisibleRemove();
            TinnitusImageView.ContentDescription = StringProvider.GetString("tinnitus_enabled");
            CarImageView = itemView.FindViewById<ImageView>(Resource.Id.carImageView);
            CarImageView.SetInvisibleRemove();
            PhoneImageView = itemView.FindViewById<ImageView>(Resource.Id.phoneImageView);
            PhoneImageView.SetInvisibleRemove();
            MusicImageView = itemView.FindViewById<ImageView>(Resource.Id.musicImageView);
            MusicImageView.SetInvisibleRemove();
            MapLayoutContainer = itemView.FindViewById<FrameLayout>(Resource.Id.mapLayoutContainer);
            MemorySummaryDetailViewSwitcher = itemView.FindViewById<ViewSwitcher>(Resource.Id.memorySummaryDetailViewSwitcher);
            MemorySummaryDetailViewHolder = itemView.FindViewById<LinearLayout>(Resource.Id.memorySummaryDetailViewHolder);
            // The detail panel is made vertical so each added TextView becomes its own line.
            MemorySummaryDetailViewHolder.Orientation = Android.Widget.Orientation.Vertical;
            MemorySummaryDetailViewHolder.SetPadding(45, 180, 45, 45);
        }
    }
    /// <summary>
    /// Toggles a row's ViewSwitcher between its two children on each click, then requests focus
    /// from touch on the switcher.
    /// </summary>
    internal class DetailViewClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private readonly ViewSwitcher _memorySummaryDetailViewSwitcher;
        public DetailViewClickListener(ViewSwitcher memorySummaryDetailViewSwitcher)
        {
            _memorySummaryDetailViewSwitcher = memorySummaryDetailViewSwitcher;
        }

        public void OnClick(View v)
        {
            // ShowNext moves to the switcher's other child, so two taps return to the view that
            // was shown first.
            _memorySummaryDetailViewSwitcher.ShowNext();
            _memorySummaryDetailViewSwitcher.RequestFocusFromTouch();
        }
    }

    /// <summary>
    /// Adapts map taps to DetailViewClickListener, so a tap on a map behaves like a tap on the row.
    /// </summary>
    internal class MapClickListener : Java.Lang.Object, IOnGenericMapClickListener
    {
        private readonly DetailViewClickListener _detailClickListener;
        public MapClickListener(DetailViewClickListener detailClickListener)
        {
            _detailClickListener = detailClickListener;
        }

        public void OnMapClick(IGenericLatLng point)
        {
            // DetailViewClickListener.OnClick ignores its view argument, so passing null is
            // enough.
            _detailClickListener.OnClick(null);
        }
    }

    /// <summary>
    /// Plain data for one row: the Display flags and IsTrulink choose what SetDisplayIconsForRow
    /// shows, and the adapter fills in SummaryMapView when it creates a map.
    /// </summary>
    public class MemorySummary
    {
        public string MemoryName { get; set; }
        public bool DisplayPhone { get; set; }
        public bool DisplayCar { get; set; }
        public bool DisplayGeoTag { get; set; }
        public bool DisplayBeacon { get; set; }
        public bool DisplayTinnitus { get; set; }
        public bool DisplayMusic { get; set; }
        public bool IsTrulink { get; set; }
        /// <summary>
        /// Read for its Latitude and Longitude when DisplayGeoTag is true.
        /// </summary>
        public IGeoMemoryLocation GeoTag { get; set; }
        public string Address { get; set; }
        public View SummaryMapView { get; set; }

        /// <summary>
        /// Only the name is required, and every flag starts false, so a new summary shows the
        /// empty-location text and the no-entries line.
        /// </summary>
        public MemorySummary(string memoryName)
        {
            MemoryName = memoryName;
        }
        /// <summary>
        /// Returns the name, so the object shows as its memory name wherever it is turned into
        /// text.
        /// </summary>
        public override string ToString()
        {
            return MemoryName;
        }
    }
}
