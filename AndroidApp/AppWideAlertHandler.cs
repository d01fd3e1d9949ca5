/*
 * Turns connection, firmware, memory and car-detection events into notifications, popup activities
 * and dialogs. The constructor creates an AppAlertBroadcastReceiver and subscribes to the
 * Bluetooth and aid-dispenser sources. UpdateDispenser swaps those sources by unhooking the old
 * ones before hooking the new. When an aid disconnects with no active side, a one-shot timer
 * starts that later opens the connection-help popup, and discovering an aid cancels it. If the
 * timer fires while no activity exists, a flag holds the popup back until ShowHelpPopupIfNeeded is
 * called.
 */
using System;
using AndroidApp.Activities;
using Android.App;
using Android.Content;
using evlaLio.Common;
using evlaLio.Bluetooth;
using MainActivity = AndroidApp.Activities.MainActivity;
using evlaLio.Logic;
using System.Timers;
using System.Threading.Tasks;

namespace AndroidApp
{
	public class AppWideAlertHandler
	{
		AppAlertBroadcastReceiver _receiver;
		IBluetooth _bluetooth;
		IBringTheGeoAidsToTheParty _aids;
		const int CHANGEMEMPROMPTID = 907;
		const int NEEDRESETPROMPTID = 905;
		const int AIDCONNECTFAIL = 904;
		const int GEOTAGPROMPTID = 906;
		/// <summary>
		/// True between HookEvents and UnhookEvents, so calling UnhookEvents again does nothing.
		/// </summary>
		bool _hooked;
		/// <summary>
		/// Set when the help popup was due but no activity existed. ShowHelpPopupIfNeeded consumes
		/// it, and HandleNewAidDiscovered clears it.
		/// </summary>
		bool _showAidsDisconnectedDialog;
		/// <summary>
		/// Countdown for the help popup. It is non-null only while running, and only StartTimer and
		/// StopTimer create or release it.
		/// </summary>
		System.Timers.Timer _timer;


		public AppWideAlertHandler (IBluetooth bluetooth, IBringTheGeoAidsToTheParty aids)
		{
			_receiver = new AppAlertBroadcastReceiver ();
			_receiver.CustomMemoryCorrupted += HandleCustomMemoryCorrupted;
			_receiver.DifferentNumberOfMemoriesPerSide += HandleDifferentNumberOfMemoriesPerSide;
			_bluetooth = bluetooth;
			_aids = aids;
			_hooked = false;
			HookEvents ();
		}

		/// <summary>
		/// Unhooking before reassigning detaches the handlers from the old objects, so a replaced
		/// dispenser's events no longer reach this handler.
		/// </summary>
		public void UpdateDispenser (IBluetooth bluetooth, IBringTheGeoAidsToTheParty aids)
		{
			UnhookEvents ();
			_bluetooth = bluetooth;
			_aids = aids;
			HookEvents ();
		}

		/// <summary>
		/// This method has no guard of its own. It is called only from the constructor and right
		/// after UnhookEvents, because a second call while hooked would attach every handler twice.
		/// </summary>
		void HookEvents()
		{
			_bluetooth.BluetoothErrorOccurred += HandleBluetoothErrorOccurred;
			_bluetooth.ActiveMemoryWriteFailed += HandleActiveMemoryWriteFailed;
			_aids.FirmwareVersionErrorOccurred += HandleFirmwareVersionErrorOccurred;
			_aids.DifferentAidsConnected += HandleDifferentAidsConnected;
			_aids.NeedToReconnect += HandleNeedToReconnect;	
			_bluetooth.AidConnectFailure += HandleAidConnectFailure;
			_bluetooth.DeviceConnected += HandleDeviceConnected;
			_aids.AidDisconnected += HandleAidDisconnected;
			_aids.NewAidDiscovered += HandleNewAidDiscovered;
			_aids.FirmwareUpgradedFromHaloToJackson += HandleFirmwareUpgradedFromHaloToJackson;
			_aids.ActiveMemoryChanged += HandleActiveMemoryChanged;
			_bluetooth.AidsAreNotAPairError += HandleHearingAidsNotPair;
			(Android.App.Application.Context as GlobalApplication).CarMemoryDetection.AutomaticCarMemoryOverriden += HandleAutomaticCarMemoryOverriden;
			_hooked = true;
		}

		public void UnhookEvents()
		{
			if (!_hooked)
				return;
			_bluetooth.BluetoothErrorOccurred -= HandleBluetoothErrorOccurred;
			_aids.FirmwareVersionErrorOccurred -= HandleFirmwareVersionErrorOccurred;
			_aids.DifferentAidsConnected -= HandleDifferentAidsConnected;
			_bluetooth.AidConnectFailure -= HandleAidConnectFailure;
			_bluetooth.DeviceConnected -= HandleDeviceConnected;
			_aids.NeedToReconnect -= HandleNeedToReconnect;
			_aids.AidDisconnected -= HandleAidDisconnected;
			_aids.NewAidDiscovered -= HandleNewAidDiscovered;
			_bluetooth.ActiveMemoryWriteFailed -= HandleActiveMemoryWriteFailed;
			_aids.FirmwareUpgradedFromHaloToJackson -= HandleFirmwareUpgradedFromHaloToJackson;
			_aids.ActiveMemoryChanged -= HandleActiveMemoryChanged;
			_bluetooth.AidsAreNotAPairError -= HandleHearingAidsNotPair;
			(Android.App.Application.Context as GlobalApplication).CarMemoryDetection.AutomaticCarMemoryOverriden -= HandleAutomaticCarMemoryOverriden;
			_hooked = false;
		}

		void HandleAutomaticCarMemoryOverriden (object sender, EventArgs e)
		{
			// The dialog is shown only when an activity exists to host it; otherwise the event is
			// dropped.
			if (GlobalApplication.IsActivityCreated)
			{
				AndroidUtils.ShowPromptWithOneOption (
					(Android.App.Application.Context as GlobalApplication).CurrentActivity,
					Android.App.Application.Context.Resources.GetString(Resource.String.automatic_mem_switched_title),
					Android.App.Application.Context.Resources.GetString(Resource.String.automatic_mem_switched_body),
					Android.App.Application.Context.Resources.GetString(Resource.String.alert_button_accept),
					null,
                    false);
			}
		}

        /// <summary>
        /// The device name is put into both the title and message format strings, and the popup
        /// activity is started from the application context.
        /// </summary>
        void HandleFirmwareUpgradedFromHaloToJackson (object sender, EventArgs e)
        {
            var devicename = Application.Context.GetString(Resource.String.device_name_jackson);
            var title = string.Format(Application.Context.GetString(Resource.String.FIRMWAREUPDATE_TITLE), devicename);
            var message = String.Format(Application.Context.GetString(Resource.String.FIRMWAREUPDATE_MESSAGE), devicename);
            var buttonText = Application.Context.GetString(Resource.String.alert_button_accept);
            Application.Context.StartActivity(GenericPopupActivity.GetIntent(title, message, buttonText));
        }

		void HandleActiveMemoryWriteFailed (object sender, ErrorMessageEventArgs e)
		{
		}

		void HandleDeviceConnected (object sender, PeripheralArgs e)
		{
			Logger.Debug ("Handling device connected. Dismissing popup if needed");
			// The peripheral's string form tells the dismiss broadcast which connection-failure
			// popup to close.
			var id = e.Peripheral.ToString ();
			Application.Context.SendBroadcast (ConnectionFailureDismissListener.GetDismissIntent(id));
		}


		void HandleAidConnectFailure (object sender, StringEventArgs e)
		{
			Logger.Debug ("Handling aid connect failure");
			// Skipped when no activity exists, when an app reset is pending, or when a help or
			// failure popup is already up.
			if (GlobalApplication.IsActivityCreated &&
				!PersistentApplicationDefaults.GetBoolForKey (UIConstants.NeedAppResetKey) &&
				ShouldShowHelpPopup()) 
			{
				Application.Context.StartActivity (ConnectionFailurePopupActivity.GetIntent (e.Value));
			}
		}

		void HandleDifferentAidsConnected (object sender, EventArgs e)
		{
			// The persisted reset flag also suppresses later connect-failure popups and the help
			// timer, since both check this key.
			PersistentApplicationDefaults.SetBoolForKey (true, UIConstants.NeedAppResetKey);
			// Tapping the notification opens MainActivity. UpdateCurrent reuses any existing
			// pending intent with request code 0 and updates its extras.
			var pending = PendingIntent.GetActivity (Application.Context, 0, new Intent (Application.Context, typeof(MainActivity)), PendingIntentFlags.UpdateCurrent);
			GenerateComplexNotification (Application.Context.GetString (Resource.String.AppReset_Popup_Heading), pending, NEEDRESETPROMPTID);


			var intent = new Intent(Application.Context, typeof(SettingsActivity));
			// NewTask is required because the activity is started from the application context
			// rather than from an activity.
			intent.AddFlags (ActivityFlags.NewTask | ActivityFlags.ClearTop);
			Application.Context.StartActivity (intent);
		}

		void HandleFirmwareVersionErrorOccurred (object sender, EventArgs e)
		{
			// Unsubscribing first means the popup appears at most once until UpdateDispenser hooks
			// the sources again.
			_aids.FirmwareVersionErrorOccurred -= HandleFirmwareVersionErrorOccurred;
			_bluetooth.DisconnectFromAllPeripherals();
			Application.Context.StartActivity (FirmwareVersionErrorPopupActivity.GetIntent ());
		}

		void HandleActiveMemoryChanged (object sender, EventArgs e)
		{
			// Monaural case: the alert shows when the active memory is the custom index and no
			// custom memories exist. Binaural case: both sides must be on the custom index, so
			// left custom with right on another memory shows nothing.
			if((Android.App.Application.Context as GlobalApplication).CurrentActivity != null)
			{
				if(ConnectionState.Instance.AidDispenser.IsMonaural())
				{
					if((ConnectionState.Instance.AidDispenser.GetMemoryProvider() != null
					    && ConnectionState.Instance.AidDispenser.GetMemoryProvider().ActiveMemory.MemoryIndex == Constants.CustomMemoryIndex)
					   && (ConnectionState.Instance.AidDispenser.GetMemoryProvider().CustomMemories == null
					   || ConnectionState.Instance.AidDispenser.GetMemoryProvider().CustomMemories.Count == 0))
					{
						ShowTruLinkMemoryAlert();
					}
				}
				else
				{
					// A missing aid on either side counts as not being on the custom memory.
					var isActiveMem1Left = ConnectionState.Instance.AidDispenser.LeftAid != null && ConnectionState.Instance.AidDispenser.LeftAid.ActiveMemory.MemoryIndex == Constants.CustomMemoryIndex;
					var isActiveMem1Right = ConnectionState.Instance.AidDispenser.RightAid != null && ConnectionState.Instance.AidDispenser.RightAid.ActiveMemory.MemoryIndex == Constants.CustomMemoryIndex;

					if(isActiveMem1Left && isActiveMem1Right)
					{
						if(ConnectionState.Instance.AidDispenser.GetMemoryProvider().CustomMemories == null
						   || ConnectionState.Instance.AidDispenser.GetMemoryProvider().CustomMemories.Count == 0)
						{
							ShowTruLinkMemoryAlert();
						}
					}
				}
			}
		}

		void HandleHearingAidsNotPair(object sender, StringEventArgs e)
		{
			Logger.Debug("Handling Hearing aids not a pair");
			Application.Context.StartActivity(HearingAidsNotPairActivity.GetIntent());
		}

		void HandleNeedToReconnect (object sender, EventArgs e)
		{
			Logger.Debug ("Need To Reconnect");
			// Every known connection is queued as pending and then connected on a thread-pool
			// task, so the handler returns without waiting.
			ConnectionState.Instance.PendingConnections = ConnectionState.Instance.ConnectionNameLookup;
			Task.Run (() => {
				ConnectionState.Instance.ConnectToPendingDevices ();
			});
		}

		void HandleBluetoothErrorOccurred (object sender, ErrorMessageEventArgs e)
		{
			GenerateSimpleNotification (e.ErrorMessage);
		}

		void HandleDifferentNumberOfMemoriesPerSide (object sender, EventArgs e)
		{
			GenerateSimpleNotification (Android.App.Application.Context.Resources.GetString (Resource.String.different_num_memories_per_side));
		}

		void HandleCustomMemoryCorrupted (object sender, EventArgs e)
		{
			GenerateSimpleNotification (Android.App.Application.Context.Resources.GetString (Resource.String.customMemoryCorrupted));
		}

		void DisableApp()
		{
			_bluetooth.DisconnectFromAllPeripherals ();
		}

		void HandleNewAidDiscovered (object sender, SideEventArgs e)
		{
			// A newly found aid ends the whole help flow: it clears the deferred flag, closes any
			// failure popup by broadcast and stops the countdown.
			_showAidsDisconnectedDialog = false;
			Application.Context.SendBroadcast(ConnectionFailurePopupActivity.GetDismissIntent());
			StopTimer ();
		}

		void HandleAidDisconnected (object sender, SideEventArgs e)
		{
            if (e.Side == Side.Left)
            {
                Logger.AnalyticsEvent("HA Left disconnected");
            }
            else if (e.Side == Side.Right)
            {
                Logger.AnalyticsEvent("HA Right disconnected");
            }
				

			// The countdown starts only when the dispenser's ActiveSide is None, no app reset is
			// pending and trusted addresses are stored.
			if (_aids.ActiveSide == FittingSide.None &&
				!PersistentApplicationDefaults.GetBoolForKey (UIConstants.NeedAppResetKey) &&
				PersistentApplicationDefaults.HasTrustedAddresses())
			{
				StartTimer ();
			}
		}

		void StartTimer()
		{
			Logger.Debug ("Starting timer for help connecting");
			// Stopping first keeps at most one timer alive, so repeated disconnects restart the
			// countdown from the beginning.
			StopTimer ();
			_timer = new System.Timers.Timer (UIConstants.NeedHelpConnectingTimeout);
			_timer.Elapsed += HandleElapsed;
			_timer.Start ();
		}

		void StopTimer()
		{
			Logger.Debug ("Stopping timer for help connecting");
			// Does nothing when no timer is running.
			if (_timer != null)
			{
				_timer.Stop ();
				_timer.Elapsed -= HandleElapsed;
				_timer.Dispose ();
				_timer = null;
			}
		}

		/// <summary>
		/// Elapsed runs on a thread-pool thread, and a System.Timers.Timer repeats by default.
		/// Stopping the timer first makes the popup fire only once.
		/// </summary>
		void HandleElapsed(object sender, ElapsedEventArgs e)
		{
			StopTimer ();
			ShowHelpPopup ();
		}

		void ShowHelpPopup ()
		{
			Logger.Debug ("Starting help connecting popup");
			// If no activity exists yet, the flag is set so the popup can be shown later instead
			// of now.
			if (ShouldShowHelpPopup())
			{
				if (GlobalApplication.IsActivityCreated) 
				{
					System.Console.WriteLine("Global App: " + GlobalApplication.IsActivityCreated);
					Application.Context.StartActivity (ConnectionFailurePopupActivity.GetIntent ());
				}
				else{
					_showAidsDisconnectedDialog = true;
				}
			}
		}

		/// <summary>
		/// For callers that gain an activity later. ShowHelpPopup checks ShouldShowHelpPopup again
		/// before opening anything.
		/// </summary>
		public void ShowHelpPopupIfNeeded()
		{
			if(_showAidsDisconnectedDialog)
			{
				ShowHelpPopup();
				_showAidsDisconnectedDialog = false;
			}
		}

		void GenerateSimpleNotification(string message)
		{
			NotificationProvider.PostLocalNotification(message, DateTime.Now, false);
		}

		void GenerateComplexNotification(string message, PendingIntent pending, int id)
		{
			NotificationProvider.PostLocationNotificationComplex (message, pending, id, true);
		}

		/// <summary>
		/// Returns false while the swipeable help screen is visible or a connection-failure popup
		/// already exists, so popups do not stack.
		/// </summary>
		bool ShouldShowHelpPopup()
		{
			return !SwipeableHelpActivity.IsOnScreen
				&& !ConnectionFailurePopupActivity.Created;
		}

		private void ShowTruLinkMemoryAlert ()
		{
			// The title and body both include the app title, and the accept button runs an empty
			// callback.
			AndroidUtils.ShowPromptWithOneOption(
				(Android.App.Application.Context as GlobalApplication).CurrentActivity,
				string.Format(Android.App.Application.Context.Resources.GetString(Resource.String.tru_link_custom_mem_on_title), (Android.App.Application.Context as GlobalApplication).AppInfo.Title),
				string.Format(Android.App.Application.Context.Resources.GetString(Resource.String.tru_link_custom_mem_on_body_content), (Android.App.Application.Context as GlobalApplication).AppInfo.Title),
				Android.App.Application.Context.Resources.GetString(Resource.String.alert_button_accept),
				() => {},
				false);

			// Unsubscribing means this alert shows at most once until the sources are hooked
			// again.
			_aids.ActiveMemoryChanged -= HandleActiveMemoryChanged;
		}
	}
}
