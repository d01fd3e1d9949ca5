/*
 * Drives the app's settings screen, built from an XML preference resource and stored in a named
 * shared-preferences file. It reports navigation needs to the hosting activity through
 * ITrulinkPreferenceParent. OnCreate wires the change and click listeners. Init syncs the demo and
 * phone switches with persistent defaults and the phone permission. UpdateForDemoMode shows or
 * hides the noise control entry and enables or disables the phone switch. Switch changes write
 * persistent defaults and touch shared singletons such as ConnectionState and PhoneCoordinator,
 * while link-style rows forward to the parent's Start methods. Between OnResume and OnPause the
 * fragment listens to the hearing aid dispenser, so the noise control entry follows connection
 * changes.
 */
using Android.OS;

using evlaLio.Common;

using AndroidApp.Activities;
using System.Text;
using Android.Preferences;
using Android.App;
using Android.Runtime;
using Android.Content;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidApp.Helpers;
using evlaLio.Logic.Android;
using evlaLio.Logic;
using Android.Content.PM;
using Android.Support.V4.Content;

using System;

namespace AndroidApp.Fragments.Settings
{
	public class TrulinkPreferenceFragment : Android.Preferences.PreferenceFragment,
    Android.Preferences.Preference.IOnPreferenceChangeListener,
    Android.Preferences.Preference.IOnPreferenceClickListener
    {
        /// <summary>
        /// Demo mode as read in Init; OnPreferenceChange compares the new value against it to
        /// decide whether leaving the screen must switch activity.
        /// </summary>
        bool _demoModeAtStart;
        /// <summary>
        /// The host activity, cast in OnCreate; the cast throws if the activity does not implement
        /// ITrulinkPreferenceParent.
        /// </summary>
        ITrulinkPreferenceParent _parent;
        private PreferenceScreen _preferenceScreen;
        /// <summary>
        /// Kept even while it is removed from the screen, so UpdateNoiseControl can add it back
        /// later.
        /// </summary>
        Preference _iqPref;
        Preference _beaconPref;
        SwitchPreference _phonePref;
        SwitchPreference _demoPref;

        #region Android Fragment Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _parent = (ITrulinkPreferenceParent)Activity;

            // Must be set before AddPreferencesFromResource so the inflated preferences read and
            // write this named file.
            PreferenceManager.SharedPreferencesName = "com.zenrovio.xfprefs";
            AddPreferencesFromResource(Resource.Xml.Settings);

            _preferenceScreen = this.PreferenceScreen;

            _iqPref = FindPreference(Resources.GetString(Resource.String.NoiseControlSettingLabel));
            _iqPref.OnPreferenceChangeListener = this;
			// Runs before the remaining lookups and may already remove the noise control entry
			// from its category.
			UpdateNoiseControl();

			_phonePref = (SwitchPreference)FindPreference(Resources.GetString(Resource.String.IncomingPhoneCallPrefKey));
            _phonePref.OnPreferenceChangeListener = this;

            _demoPref = (SwitchPreference)FindPreference(Resources.GetString(Resource.String.DemoModeSettingLabel));
            FindPreference(Resources.GetString(Resource.String.DemoModeSettingLabel)).OnPreferenceChangeListener = this;

            Preference memoryPref = FindPreference(Constants.ShowMemoryChangeNotificationsKey);
            FindPreference(Resources.GetString(Resource.String.AppFindMyHearingAidLabel)).OnPreferenceClickListener = this;
            FindPreference(Resources.GetString(Resource.String.AppHelpLabel)).OnPreferenceClickListener = this;
            FindPreference(Resources.GetString(Resource.String.AppManualLabel)).OnPreferenceClickListener = this;
            FindPreference(Resources.GetString(Resource.String.AppAboutLabel)).OnPreferenceClickListener = this;
            FindPreference(Resources.GetString(Resource.String.AppFeedbackLabel)).OnPreferenceClickListener = this;
            FindPreference(Resources.GetString(Resource.String.AppAboutLabel)).OnPreferenceClickListener = this;
            // The memory notification and beacon entries are optional here, while every other
            // looked-up entry must exist in the resource.
            if (memoryPref != null)
            {
                memoryPref.OnPreferenceChangeListener = this;
            }
            _beaconPref = FindPreference(Constants.ShowBeaconOptions);
            if(_beaconPref != null)
            {
                _beaconPref.OnPreferenceChangeListener = this;
            }

            // Init first syncs the switches with stored values; UpdateForDemoMode then sets
            // visibility and the phone switch's enabled state from the stored demo flag.
            Init();
            UpdateForDemoMode();
			Logger.AnalyticsScreenEvent("SettingsScreen");
        }

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			// The cast expects the base preference view to be a LinearLayout, so the reset button
			// is appended below the list.
			LinearLayout view = (LinearLayout)base.OnCreateView(inflater, container, savedInstanceState);

			Button button = new Button(this.Activity.ApplicationContext);
			button.Text = Resources.GetString(Resource.String.ResetAppButtonTitle);

            // The height of 150 and the side margins of 150 are in pixels, not dp, so the button's
            // size varies with screen density.
            LinearLayout .LayoutParams layoutParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 150);
            button.SetBackgroundResource(Resource.Drawable.btn_gray);
            layoutParam.SetMargins(150, 20, 150, 20);
			button.LayoutParameters = layoutParam;
			view.AddView(button);

			button.Click += ResetAppButtonClicked;

			return view;
		}

		void ResetAppButtonClicked(object sender, System.EventArgs e)
		{
            // Only the confirm action has a callback: it calls GoToApplicationSettings and then
            // shows the replacement coachmarks on the parent's coachmark view. The cancel action
            // has no callback.
            AndroidUtils.ShowPromptWithTwoOptions(this.Activity, Resources.GetString(Resource.String.ResetAppPromptTitle), string.Format(Resources.GetString(Resource.String.ResetAppPromptMessage), Resources.GetString(Resource.String.AppTitle)), Resources.GetString(Resource.String.ResetAlertButton), Resources.GetString(Resource.String.CancelButtonText), () =>
			{
				AndroidUtils.GoToApplicationSettings(Activity);
                ReplacementScenarioCoachmarks.ShowCoachmarks(this.Activity, _parent.GetViewForCoachmarks());
			}, null, true);
		}

		#endregion

		#region Init

		void Init()
        {            
            //Keep track of the demo mode preference when this view loads.
            //This will allow us to determine if we should show a navigation progress
            //modal on segue to the setup screen.
            _demoModeAtStart = PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey);

			// Only ever turns the switch on; a stored false leaves whatever checked state the
			// resource and shared preferences gave it.
			if(_demoModeAtStart)
			{
				_demoPref.Checked = true;
			}

			// If the phone-call option is stored as on but read-phone permission is not granted,
			// both the stored flag and the switch are turned off.
			if (ContextCompat.CheckSelfPermission(Android.App.Application.Context, PermissionsHelper.PermissionReadPhone) != Permission.Granted && PersistentApplicationDefaults.GetBoolForKey(Resources.GetString(Resource.String.IncomingPhoneCallPrefKey)))
			{
				PersistentApplicationDefaults.SetBoolForKey(false, Resources.GetString(Resource.String.IncomingPhoneCallPrefKey));
				_phonePref.Checked = false;
			}
		}

        #endregion

        public bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue)
        {
            if(preference.Key == Resources.GetString(Resource.String.DemoModeSettingLabel))
            {
                // There are four cases against the start value. On to off forces SetupActivity,
                // off to on forces MainActivity, and an unchanged value clears both parent flags.
                // For example, starting off, toggling on and then back off ends with no forced
                // activity.
                bool value = (bool)newValue;

                //Write this to persistent store.
                PersistentApplicationDefaults.SetBoolForKey(value, Constants.DemoModeKey);

                Logger.AnalyticsEvent("DemoModeEvent", value? "True" : "False");

                //If demo mode was enabled and the setting is toggled off, show the setup screen.
                if (!value && _demoModeAtStart)
                {
                    //When demo mode is off, show the setup screen.
                    _parent.ForceActivityAfterChange = typeof(SetupActivity);
                    _parent.NeedsToSetDemoState = true;
                }
                else if(!_demoModeAtStart & value)
                {                    
                    //When demo mode is on, go to the main screen instead.
                    _parent.ForceActivityAfterChange = typeof(MainActivity);
                    _parent.NeedsToSetDemoState = true;
                }
				else if (!value && !_demoModeAtStart)
				{
					//Demo mode off now and was off so we need clear the flag.
					_parent.ForceActivityAfterChange = null;
					_parent.NeedsToSetDemoState = false;
				}
				else if (value && _demoModeAtStart)
				{
					//Demo mode is still on, so no change.
					_parent.ForceActivityAfterChange = null;
					_parent.NeedsToSetDemoState = false;
				}

				// Refreshes noise control visibility and the phone switch from the flag just
				// written.
				UpdateForDemoMode();
            }
            else if (preference.Key == Constants.ShowMemoryChangeNotificationsKey)
            {
            }
            else if(preference.Key == Resources.GetString(Resource.String.NoiseControlSettingLabel))
            {
                bool value = (bool)newValue;
                // Turning the switch off also turns noise control off on the connected dispenser;
                // turning it on only logs. Nothing is sent when no dispenser is connected.
                if(!value && ConnectionState.Instance.AidDispenser != null)
                {
                    ConnectionState.Instance.AidDispenser.SetNoiseControl(false);
                    Logger.AnalyticsEvent("SettingsScreen", new Dictionary<string, string> { { "EnableNoiseControlButtonEvent", "False" } });
					
                }
                else if (value && ConnectionState.Instance.AidDispenser != null)
                {
                    Logger.AnalyticsEvent("SettingsScreen", new Dictionary<string, string> { { "EnableNoiseControlButtonEvent", "True" } });
                }
            }
            else if(preference.Key == Resources.GetString(Resource.String.IncomingPhoneCallPrefKey)) {
				var value = (bool)newValue;
				// When GetPhoneStatePermission returns false, the change is rejected and the
				// switch keeps its old state; OnRequestPermissionsResult later sets the flag and
				// switch from the grant result.
				if (!PermissionsHelper.GetPhoneStatePermission(this)) {
					return false;
				} else {
					PersistentApplicationDefaults.SetBoolForKey(value, Resources.GetString(Resource.String.IncomingPhoneCallPrefKey));

					if (value) {
						PhoneCoordinator.Instance.StartListeningForRingTone();
					} else {
						PhoneCoordinator.Instance.StopListeningForRingTone();
					}

					return true;
				}
			}
            else if(preference.Key == Constants.ShowBeaconOptions)
            {
                var value = (bool)newValue;
				// Updates the live ConnectionState flag and persists it under
				// ShowBeaconOptionsKey, a different constant from the preference key
				// ShowBeaconOptions.
				ConnectionState.Instance.ShowBeacons = value;
				PersistentApplicationDefaults.SetBoolForKey(value, Constants.ShowBeaconOptionsKey);
            }
            // Every other key accepts the change and lets the preference framework persist it.
            return true;
        }

        public bool OnPreferenceClick(Preference preference)
        {
            if(preference.Key == Resources.GetString(Resource.String.AppFindMyHearingAidLabel))
            {
                _parent.StartFindMyHearingAid();
            }
            else if(preference.Key == Resources.GetString(Resource.String.AppHelpLabel))
            {
                _parent.StartHelp();
            }
            else if (preference.Key == Resources.GetString(Resource.String.AppManualLabel))
            {
                _parent.StartManuals();
            }
            else if (preference.Key == Resources.GetString(Resource.String.AppAboutLabel))
            {
                _parent.StartAbout();
            }
            else if (preference.Key == Resources.GetString(Resource.String.AppFeedbackLabel))
            {
                _parent.StartFeedback();
            }

            // Returning true marks every click as handled, including keys with no branch.
            return true;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            if(requestCode == PermissionsHelper.RequestPhoneStateId)
            {
                // Only the first grant result is checked; an empty or denied result turns the
                // phone option off both in storage and on the switch.
                if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    PhoneCoordinator.Instance.StartListeningForRingTone();
                    PersistentApplicationDefaults.SetBoolForKey(true, Resources.GetString(Resource.String.IncomingPhoneCallPrefKey));
                    _phonePref.Checked = true;
                }
                else
                {
                    PersistentApplicationDefaults.SetBoolForKey(false, Resources.GetString(Resource.String.IncomingPhoneCallPrefKey));
                    _phonePref.Checked = false;
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();

			// Subscribes only if a dispenser exists at resume; OnPause removes the same three
			// handlers from whatever dispenser is present at that time.
			if (ConnectionState.Instance.AidDispenser != null)
			{
				ConnectionState.Instance.AidDispenser.MemoriesReadyEvent += HandleMemoriesReady;
				ConnectionState.Instance.AidDispenser.NewAidDiscovered += HandleNewAidDiscovered;
				ConnectionState.Instance.AidDispenser.AidDisconnected += HandleAidDisconnected;
			}
        }

        public override void OnPause()
        {
            base.OnPause();

            if (ConnectionState.Instance.AidDispenser != null)
            {
				ConnectionState.Instance.AidDispenser.MemoriesReadyEvent -= HandleMemoriesReady;
				ConnectionState.Instance.AidDispenser.AidDisconnected -= HandleAidDisconnected;
				ConnectionState.Instance.AidDispenser.NewAidDiscovered -= HandleNewAidDiscovered;
            }
        }

        void HandleNewAidDiscovered (object sender, SideEventArgs e)
        {
            UpdateNoiseControl();
        }

        void HandleMemoriesReady(object sender, System.EventArgs e)
        {
        }
            
		void UpdateNoiseControl()
		{
            // _iqPref is null when the resource lacks the noise control key, and then nothing is
            // done.
            if (_iqPref == null) return;
			if (!ShouldShowNoiseControl())
			{
                // Removal goes through the Controls category, which must exist, while re-adding
                // puts the entry at the screen's top level rather than back in that category.
                if(_preferenceScreen.FindPreference(_iqPref.Key) != null)
                {
                    ((PreferenceCategory)_preferenceScreen.FindPreference(Resources.GetString(Resource.String.ControlsTabName))).RemovePreference(_iqPref);
                }
			}
			else
			{
                if(_preferenceScreen.FindPreference(_iqPref.Key) == null)
                {
                    _preferenceScreen.AddPreference(_iqPref);
                }
			}
		}

		bool ShouldShowNoiseControl()
		{
			// The entry is shown when a dispenser is connected, its active side is not Tinnitus
			// and the audio config supports noise control. It is also shown whenever demo mode is
			// stored as on.
			return (ConnectionState.Instance.AidDispenser != null 
			        && ConnectionState.Instance.AidDispenser.ActiveSide != FittingSide.Tinnitus 
			        && AudioConfigInfo.SupportsNoiseControl)
				|| PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);
		}

		void HandleAidDisconnected(object sender, SideEventArgs e)
		{
			UpdateNoiseControl();
		}

        void UpdateForDemoMode()
        {
            // Both branches refresh noise control; demo mode only decides whether the phone switch
            // is enabled.
            if (PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey)) {
                UpdateNoiseControl();
				_phonePref.Enabled = false;
            } else {
                UpdateNoiseControl();
				_phonePref.Enabled = true;
            }
        }
    }
}
