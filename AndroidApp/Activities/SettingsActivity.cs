/*
 * Hosts the settings screen. OnCreate shows a TrulinkPreferenceFragment, and if the stored
 * NeedAppResetKey flag is set, it shows a prompt that opens the system app settings and then shows
 * coachmarks. The public Start methods open web pages, the find-hearing-aid screen after a
 * location permission check, or a feedback fragment. That fragment's NegativeClicked and
 * PositiveClicked remove it and then go on to a feedback email or the store page. Back and up both
 * end in GoBack, which can reapply the stored demo mode and start ForceActivityAfterChange before
 * it finishes.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using AndroidApp.Fragments.Settings;
using evlaLio.Common;
using AndroidApp.Helpers;
using Android.Util;
using Android.Content.PM;
using Com.Zenrovio.Feedback;
using AndroidApp.Services;
using Android.Runtime;
using Android.Views;
using Android.Support.Design.Widget;
using AndroidApp.Adapters;
using Android.Support.V4.View;

namespace AndroidApp.Activities
{
	[Activity (ParentActivity = typeof(MainActivity), Theme="@style/AppThemeNormalActionBar")]
	public class SettingsActivity : BaseActivity, ITrulinkPreferenceParent, IParent, FeedbackFragment.IFeedbackListener
	{		
		/// <summary>
		/// Set through NeedsToSetDemoState; when it is true, GoBack passes the stored demo mode
		/// flag to the application before finishing.
		/// </summary>
		bool _needsToSetDemoState;
		Android.Views.View _coachmarkView;

		/// <summary>
		/// When set, GoBack starts an activity of this type with ClearTop before it finishes this
		/// one.
		/// </summary>
		public Type ForceActivityAfterChange { get; set;}

		protected override void OnCreate (Bundle savedInstanceState)
		{
			_showCustomActionBar = ActionBarVisibility.ShowDefaultActionBar;
			_showSettingsButton = false;
			base.OnCreate (savedInstanceState);
			SetContentView(Resource.Layout.SettingsLayout);	

			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar);
			SetSupportActionBar (toolbar);
			SupportActionBar.SetDisplayShowTitleEnabled(false);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			SetupActionBar ();

			var infoFragment = new TrulinkPreferenceFragment ();
			// Uses the platform FragmentManager, while the feedback fragment uses
			// SupportFragmentManager; OnBackPressed counts only the support back stack.
			FragmentTransaction transaction = FragmentManager.BeginTransaction ();

			transaction.Replace (Resource.Id.fragment, infoFragment);
			transaction.Commit ();

			// The fragment container, handed out by GetViewForCoachmarks.
			_coachmarkView = FindViewById(Resource.Id.fragment);

			bool hasData = PersistentApplicationDefaults.GetBoolForKey(UIConstants.NeedAppResetKey);

			if (hasData) 
			{
				// Runs when the prompt's only option is chosen: it opens system settings, then
				// shows coachmarks anchored on the fragment container.
				Action action = () => {
					AndroidUtils.GoToApplicationSettings(this);
					ReplacementScenarioCoachmarks.ShowCoachmarks(this, FindViewById(Resource.Id.fragment));
				};

				AndroidUtils.ShowPromptWithOneOption(this, GetString(Resource.String.pairing_blocked_by_os), string.Format(GetString(Resource.String.fh_action_required), ((GlobalApplication)Application.Context).AppInfo.Title), GetString(Resource.String.OK), action, false);
			}
		}

		public override void OnBackPressed ()
		{
			// With any support back-stack entry, pop a fragment; otherwise leave through GoBack
			// so the demo state and the forced activity are still applied.
			if (SupportFragmentManager.BackStackEntryCount > 0) 
			{
				base.OnBackPressed ();
			} 
			else 
			{
				GoBack ();
			}
		}

		public void UpdateBackButtonVisibility(bool isVisible)
		{
			// Posted to the UI thread so callers on other threads can toggle it;
			// InvalidateOptionsMenu rebuilds the menu to match.
			RunOnUiThread (() => 
				{
					SupportActionBar.SetHomeButtonEnabled(isVisible);
					SupportActionBar.SetDisplayHomeAsUpEnabled(isVisible);
					InvalidateOptionsMenu();	
				});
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

		private void GoBack()
		{
			if (_needsToSetDemoState) {
				((GlobalApplication)Application.Context).SetDemoModeState (PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey));
			}

			if (ForceActivityAfterChange != null) 
			{
				var intent = new Intent (this, ForceActivityAfterChange);
				// With ClearTop, if the target is already in the task, the activities above it are
				// cleared instead of a new copy being stacked.
				intent.AddFlags (ActivityFlags.ClearTop);
				StartActivity (intent);
			}		

			// Finish runs even when another activity has just been started.
			Finish ();	
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			// Stops the button overlay each time settings comes to the foreground;
			// SwipeableHelpActivity starts it again when its coachmarks are dismissed.
			ButtonOverlayService.StopService (Application.Context);
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Only the first result is checked; a denial or an empty result does nothing, so the
			// user must pick the entry again.
			if (requestCode == PermissionsHelper.RequestLocationId && grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted )
			{
				OpenFindMyHearingAids ();
			}
		}

		public View GetViewForCoachmarks()
		{
			return _coachmarkView;
		}

		public void StartFindMyHearingAid()
		{
			// When this returns false, OnRequestPermissionsResult opens the screen later if a
			// request with RequestLocationId is granted.
			if (PermissionsHelper.GetLocationPermission (this)) {
				OpenFindMyHearingAids ();
			}
		}

		public void StartManuals ()
		{
			Logger.AnalyticsEvent ("ManualsEvents");
			OpenWebpage ("ManualsWebView"); 
			Logger.AnalyticsEvent ("UserManualScreenViewed");
		}

		public void StartHelp ()
		{
			OpenHelpPage ();
			Logger.AnalyticsEvent ("HelpScreenViewed");
		}

		public void StartAbout ()
		{
			OpenWebpage ("AboutWebView");
			Logger.AnalyticsEvent ("AboutScreenViewed");
		}

		public void StartFeedback ()
		{
			Logger.AnalyticsEvent ("FeedbackSettingsEvent");

			// Set feedback date
			PersistentApplicationDefaults.SetLongForKey (DateTime.Now.Ticks, "com.zenrovio.xF.FeedbackDateKey");

			Android.Support.V4.App.Fragment frag = FeedbackFragment.NewInstance (string.Format(Resources.GetString(Resource.String.feedback_title), Resources.GetString(Feedback.AppNameResId)), 
																				Resources.GetString(Resource.String.feedback_negative_button), 
																				Resources.GetString(Resource.String.feedback_positive_button), 
																				Java.Lang.Boolean.True, 
																				Resource.Color.SettingsBlue);

			Android.Support.V4.App.FragmentTransaction trans = SupportFragmentManager.BeginTransaction ();

			trans.SetCustomAnimations (Resource.Animation.abc_grow_fade_in_from_bottom, Resource.Animation.abc_shrink_fade_out_from_bottom);
			// Because of the back-stack entry, OnBackPressed pops the feedback fragment instead of
			// calling GoBack.
			trans.AddToBackStack (null);
			trans.Replace (Resource.Id.fullscreen_container_bl, frag, "feedback");
			trans.Commit ();
		}

		public void NegativeClicked ()
		{
			Logger.AnalyticsEvent("FeedbackSettingsNoEvent");

			PersistentApplicationDefaults.SetBoolForKey(true, "com.zenrovio.xF.FeedbackRespondedKey");

			Android.Support.V4.App.FragmentTransaction trans = SupportFragmentManager.BeginTransaction();
			// Removes the shown fragment and pops the entry added in StartFeedback, so a later
			// back press reaches GoBack again.
			trans.Remove(SupportFragmentManager.FindFragmentById(Resource.Id.fullscreen_container_bl));
			trans.Commit();
			SupportFragmentManager.PopBackStack();

			// Opens an email intent built from the device language and the current connection
			// state.
			Intent intent = AndroidLogUtils.GetFeedbackEmailIntent (this, Resources.Configuration.Locale.Language, ConnectionState.Instance.AidDispenser, ConnectionState.Instance.AidDispenser);
			StartActivity(intent);
		}

		public void PositiveClicked ()
		{
			Logger.AnalyticsEvent("FeedbackSettingsYesEvent");

			PersistentApplicationDefaults.SetBoolForKey(true, "com.zenrovio.xF.FeedbackRespondedKey");

			Android.Support.V4.App.FragmentTransaction trans = SupportFragmentManager.BeginTransaction();
			trans.Remove(SupportFragmentManager.FindFragmentById(Resource.Id.fullscreen_container_bl));
			trans.Commit();
			SupportFragmentManager.PopBackStack();

			string packageName = Application.Context.PackageName;

			try
			{
				Intent storeIntent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("market://details?id=" + packageName));
				// NewTask is needed because the intent is started from the application context.
				storeIntent.AddFlags (ActivityFlags.NewTask);
				Application.Context.StartActivity (storeIntent);
			}
			catch (ActivityNotFoundException)
			{
				Intent browserIntent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("http://play.google.com/store/apps/details?id=" + packageName));
				browserIntent.AddFlags (ActivityFlags.NewTask);
				Application.Context.StartActivity (browserIntent);
			}
		}

		public bool NeedsToSetDemoState {
			get{ return _needsToSetDemoState; }
			set{ _needsToSetDemoState = value;}
		}

		public void StartSettings()
		{
		}

		private void OpenWebpage (string webViewType)
		{
			// Passes the page kind as the WebViewType string extra.
			Intent webView = new Intent (this, typeof(WebViewActivity));
			webView.PutExtra ("WebViewType", webViewType);
			StartActivity (webView);
		}

		private void OpenHelpPage ()
		{
			OpenWebpage ("HelpWebView"); 
			Logger.AnalyticsEvent("HelpScreenViewed");
		}

		/// <summary>
		/// Start FindHearingAidActivity.
		/// </summary>
		private void OpenFindMyHearingAids ()
		{
			StartActivity(typeof(FindHearingAidActivity));
			Logger.AnalyticsEvent("FindMyHearingAidViewed");
		}
    }
}
