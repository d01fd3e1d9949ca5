/*
 * Presents connection help as swipeable pages and leads the user into the system app and Bluetooth
 * settings, with coachmarks laid over them. OnCreate binds a ConnectionHelpAdapter to the pager,
 * creates a coachmark factory and listens for the settings-coachmarks-dismissed message. The
 * app-settings button opens system settings and shows force-stop coachmarks that send that message
 * when they are dismissed. On receiving it, the activity starts ButtonOverlayService with the
 * connhelp destination extra. Back and up always return to SettingsActivity.
 */
using Android.OS;
using Android.App;
using Android.Support.V4.View;
using Android.Support.V4.App;
using AndroidApp.Fragments;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Coachmarks.Android;
using evlaLio.Common.Android;
using evlaLio.Common;
using AndroidApp.Helpers;
using AndroidApp.Services;
using Java.Interop;

namespace AndroidApp.Activities
{
	[Activity(Label = "@string/help", Theme = "@style/AppThemeNormalActionBar", ParentActivity = typeof(SettingsActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class SwipeableHelpActivity : FragmentActivity, ViewPager.IOnPageChangeListener, ISwipeableHelpParent
	{
		ConnectionHelpAdapter _pagerAdapter;
		ViewPager _viewPager;
		Coachmarks.Core.Abstract.ICoachmarksFactory _factory;
		GenericMessageListener _coachmarkDismissedListener;
		const string ACTION_SETTINGS_COACHMARKS_DISMISSED = "com.zenrovio.xf.android.settings.cmdismissed";

        /// <summary>
        /// Static and shared by all instances; it is true only between OnResume and OnPause.
        /// </summary>
        public static bool IsOnScreen { get; private set; }

        protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.SwipeableHelpLayout);

			_pagerAdapter = new ConnectionHelpAdapter(SupportFragmentManager);
			_viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
			_viewPager.Adapter = _pagerAdapter;
			_factory = new AndroidCoachmarkFactory(this);

			// Listens only for the action that StartSettingsCoachmarks hands to the factory.
			_coachmarkDismissedListener = new GenericMessageListener (new string[] { ACTION_SETTINGS_COACHMARKS_DISMISSED });
			_coachmarkDismissedListener.MessagedReceived += HandleMessagedReceived;
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			// 16908332 is the ID for the back (up) button
			if(item.ItemId == 16908332)
			{
				GoBack();
				return true;
			}
			else
			{
				return base.OnOptionsItemSelected(item);
			}
		}

		public override void OnBackPressed ()
		{
			GoBack ();
		}

		private void GoBack()
		{
			// Starts settings explicitly instead of relying on the back stack, so help always
			// returns there, even when it was opened from the connection-failure popup.
			var intent = new Intent (this, typeof(AndroidApp.Activities.SettingsActivity));	
			StartActivity (intent);
			Finish ();	
		}
		#region IOnPageChangeListener implementation

		public void OnPageScrollStateChanged (int state)
		{
		}

		public void OnPageScrolled (int position, float positionOffset, int positionOffsetPixels)
		{
		}

		public void OnPageSelected (int position)
		{
		}

		#endregion

        #region ISwipeableHelpParent implementation

        public void NextPage ()
		{
			_viewPager.CurrentItem = _viewPager.CurrentItem + 1;
		}
        #endregion implementation

		/// <summary>
		/// Export exposes the method to Java by name, so it can be bound from an onClick attribute
		/// in the layout.
		/// </summary>
		[Export]
		public void BtnClickAppSettings (Android.Views.View v)
		{
			AndroidUtils.GoToApplicationSettings (this);
			StartSettingsCoachmarks ();
		}

		[Export]
		public void BtnClickBluetoothSettings (Android.Views.View v)
		{
			OpenBluetooth ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			IsOnScreen = true;
			// Stops the overlay while help is visible; HandleMessagedReceived starts it again.
			ButtonOverlayService.StopService (Android.App.Application.Context);
		}

		protected override void OnPause ()
		{
			base.OnPause ();

			IsOnScreen = false;
		}

		private void OpenBluetooth()
		{
			var intent = new Intent (Android.Provider.Settings.ActionBluetoothSettings);
			StartActivity (intent);
			// With a null action, dismissing these coachmarks sends no message, so no overlay is
			// started.
			_factory.Create (BluetoothSettingsCoachmarks.GetHelpCoachmarks (_viewPager), CoachmarksHelpers.GetPagingOptions (), null, 0);
		}

		private void StartSettingsCoachmarks()
		{
			// Passes the dismissed action so that HandleMessagedReceived runs when the user closes
			// these coachmarks.
			_factory.Create (ForceStopCoachmarks.GetForceStopCoachmarks (_viewPager), CoachmarksHelpers.GetPagingOptions (), ACTION_SETTINGS_COACHMARKS_DISMISSED, 500);
		}

		void HandleMessagedReceived (object sender, StringEventArgs e)
		{
			// If the coachmarks were dismissed we can start the overlay
			Intent intent = new Intent (Android.App.Application.Context, typeof(ButtonOverlayService));
			intent.PutExtra ("com.zenrovio.xf.android.services.buttonoverlay.destinationkey", "connhelp");
			StartService (intent);
		}
	}
}
