/*
 * Builds a drawer panel from a layout that holds a settings row, a memory summary row, a scrolling
 * memory list and a manufacturer logo. The rows and the list raise their clicks as the drawer's
 * own events. The logo follows the Bluetooth manufacturer name. The drawer subscribes to it during
 * construction, subscribes again when attached and unsubscribes when detached. The memory setters
 * post their work to the activity's UI thread.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using evlaLio.Common;
using Android.Support.V4.Widget;
using Android.OS;

using Android.Graphics;
using evlaLio.Data;

namespace AndroidApp.Views
{
	public class AppDrawer : RelativeLayout
	{
		private readonly Activity _activity;

		private ScrollView _scrollView;
		private LinearLayout _settingsView;
		private LinearLayout _memorySummaryView;
		private TextView _demoModeTextview;
		private ImageView _logo;

		private MemoriesList _memoriesList;

		/// <summary>
		/// True only when a Bluetooth object existed at construction, and only then does
		/// OnAttachedToWindow subscribe again.
		/// </summary>
		private bool _listensForManufacturer;

		public event EventHandler<MemoryClickedEventArgs> MemorySelected;
		public event EventHandler<MemoryClickedEventArgs> MemoryEdit;
		public event EventHandler SettingsSelected;
		public event EventHandler MemorySummarySelected;

		public AppDrawer (Activity activity) : base (activity)
		{
			_activity = activity;
			Initialize ();
		}

		void Initialize ()
		{
			Inflate (Context, Resource.Layout.layout_appdrawer, this);

			_scrollView = FindViewById<ScrollView> (Resource.Id.scrollView);
			_scrollView.ScrollbarFadingEnabled = false;

			_settingsView = FindViewById<LinearLayout> (Resource.Id.appdrawer_settings);
			_settingsView.SetOnClickListener (new SettingsOnClickListener(this));

			_memorySummaryView = FindViewById<LinearLayout> (Resource.Id.appdrawer_memory_summary);
			_memorySummaryView.SetOnClickListener (new MemorySummaryOnClickListener(this));

			_memoriesList = new MemoriesList (Context);

			// Selection is forwarded only while the list is enabled; edit requests are always
			// forwarded.
			_memoriesList.MemorySelected += (object sender, MemoryClickedEventArgs e) => {
				if(_memoriesList.Enabled)
					MemorySelected.SafeInvoke(sender, e);
			};

			_memoriesList.MemoryEdit += (object sender, MemoryClickedEventArgs e) => {
				MemoryEdit.SafeInvoke(sender, e);
			};

			// Placed inside the scroll view so that a long list can scroll.
			_scrollView.AddView (_memoriesList);

			_logo = FindViewById<ImageView> (Resource.Id.imageViewPoweredBy);
			_demoModeTextview = FindViewById<TextView> (Resource.Id.DemoPoweredByText);
			if(_demoModeTextview != null){
				_demoModeTextview.SetInvisibleRemove ();
			}

			if(ConnectionState.Instance.Bluetooth != null) {
				ConnectionState.Instance.Bluetooth.ManufacturerChanged += HandleManufacturerChanged;
				_listensForManufacturer = true;
			}
			SetLogo ();
		}

		protected override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();
			if (_listensForManufacturer && ConnectionState.Instance.Bluetooth != null) {
				// Removing before adding keeps a single subscription, whether the attach follows
				// construction or a detach.
				ConnectionState.Instance.Bluetooth.ManufacturerChanged -= HandleManufacturerChanged;
				ConnectionState.Instance.Bluetooth.ManufacturerChanged += HandleManufacturerChanged;
			}
		}

		protected override void OnDetachedFromWindow ()
		{
			if (ConnectionState.Instance.Bluetooth != null)
				ConnectionState.Instance.Bluetooth.ManufacturerChanged -= HandleManufacturerChanged;
			base.OnDetachedFromWindow ();
		}

		void HandleManufacturerChanged (object sender, StringCharacteristicEventArgs e)
		{
			SetLogo (e.Value);
		}

		void SetLogo (string manufacturerName = null)
		{
			// Without a dispenser the logo and demo text are left as they are.
			if (ConnectionState.Instance.AidDispenser == null) 
				return;

			if (PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey)) {
				// Demo mode hides the logo and shows the demo text, and only when both views
				// exist.
				if (_logo != null && _demoModeTextview != null) {
					_logo.SetInvisibleRemove ();
					_demoModeTextview.SetVisible ();
				}
			} else {
				if (_demoModeTextview != null)
					_demoModeTextview.SetInvisibleRemove ();

				var mfr = "";
				// If no parameter, attempt to get name from the dispenser
				if(!string.IsNullOrEmpty(manufacturerName))
					mfr = manufacturerName;
				else
					mfr = AndroidUtils.GetManufacturersName(ConnectionState.Instance.AidDispenser);

				// Manufacturer promulgated by the dispenser. AppManufacturerName would have taken priority had it been set.
				if (string.IsNullOrEmpty (ConnectionState.Instance.AppManufacturerName) && !string.IsNullOrEmpty (mfr))
					ConnectionState.Instance.AppManufacturerName = mfr;

				// When there's no logo for the manufacturer don't show a logo in the UI's top bar
				var gotLogo = LogoImageHelper.GetLogoResourceForManufacturer (ConnectionState.Instance.AppManufacturerName);
				if (_logo != null) {
					// A resource id above zero means a logo exists for the manufacturer; otherwise
					// the image is cleared.
					if (gotLogo > 0) {
						_logo.SetImageResource (gotLogo);
					} else {
						_logo.SetImageDrawable (null);
					}
				}	
			}

		}

		public void SetMemoryListEnabled (bool enabled)
		{
			_memoriesList.Enabled = enabled;
		}

		public void SetMemorySummaryEnabled (bool enabled)
		{
			_memorySummaryView.Enabled = enabled;
		}

		public void SetStockMemories (List<IGeoMemory> memories)
		{
			// Posting to the UI thread lets callers on other threads update the list.
			_activity.RunOnUiThread (() => _memoriesList.SetHearingAidMemoriesList (memories));
		}

		public void SetCustomMemories (List<IGeoMemory> memories)
		{
			_activity.RunOnUiThread (() => _memoriesList.SetTrulinkMemoriesList (memories));
		}

		public void ClearMemories ()
		{
			// Unlike the setters above, this runs on the calling thread.
			_memoriesList.ClearMemoriesList ();
		}

		class SettingsOnClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private readonly AppDrawer _appDrawer;

			public SettingsOnClickListener (AppDrawer appDrawer)
			{
				_appDrawer = appDrawer;
			}

			public void OnClick (View v)
			{
				// The event is raised with the listener as sender and null arguments.
				if (_appDrawer.SettingsSelected != null)
					_appDrawer.SettingsSelected (this, null);
			}
		}

		class MemorySummaryOnClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private readonly AppDrawer _appDrawer;

			public MemorySummaryOnClickListener (AppDrawer appDrawer)
			{
				_appDrawer = appDrawer;
			}

			public void OnClick (View v)
			{
				if (_appDrawer.MemorySummarySelected != null)
					_appDrawer.MemorySummarySelected (this, null);
			}
		}
	}
}
