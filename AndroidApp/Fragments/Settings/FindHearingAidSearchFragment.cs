/*
 * Shows live signal strength for the hearing aids in two search bars, and speaks their state
 * through accessibility announcements. OnCreateView finds the bars and calls Init, which labels
 * them by fitting side and creates a five-second timer. OnStart and OnStop subscribe and
 * unsubscribe the signal-strength and disconnect handlers, and start and stop the timer. The
 * handlers update the bars and keep the leftConnected and rightConnected flags, which the timer
 * reads. The _disposed flag lets timer and handler callbacks that arrive after OnDestroy return
 * early.
 */
namespace AndroidApp.Fragments.Settings
{
	using Android.OS;
	using Android.Views;
	using AndroidApp.Views;
	using evlaLio.Common;
	using evlaLio.Location.Android;
	using System;
	using System.ComponentModel;
	using System.Timers;



	/// <summary>
	/// Find hearing aid search fragment.
	/// </summary>
	public class FindHearingAidSearchFragment : BaseFragment
	{
		/// <summary>
		/// The top search.
		/// </summary>
		private FindHearingAidSearchBar _top;

		/// <summary>
		/// The bottom search.
		/// </summary>
		private FindHearingAidSearchBar _bottom;

		/// <summary>
		/// Each flag becomes true on the first signal-strength reading for its side and false again
		/// on that side's disconnect. Because of this, the "connected" announcement is made once
		/// per connection, and the timer only announces for connected sides.
		/// </summary>
		private bool leftConnected = false;
		private bool rightConnected = false;
		public const int NORSSIVALUE = -100;
		/// <summary>
		/// Created in Init, started in OnStart, stopped in OnStop and disposed in OnDestroy, so it
		/// exists only after OnCreateView has run.
		/// </summary>
		Timer timer;

		/// <summary>
		/// Set in OnDestroy and checked first in the timer callback and the signal handler, because
		/// events already queued can still arrive after the bars have been released.
		/// </summary>
		bool _disposed = false;

		/// <summary>
		/// Ons the create.
		/// </summary>
		/// <param name="savedInstanceState">Saved instance state.</param>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		/// <summary>
		/// Ons the create view.
		/// </summary>
		/// <returns>The create view.</returns>
		/// <param name="inflater">Inflater.</param>
		/// <param name="container">Container.</param>
		/// <param name="savedInstanceState">Saved instance state.</param>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var v = inflater.Inflate(Resource.Layout.FragmentFindHearingAidsSearch, container, false);
			_top = v.FindViewById<FindHearingAidSearchBar>(Resource.Id.fragmentTopInclude);
			_bottom = v.FindViewById<FindHearingAidSearchBar>(Resource.Id.fragmentBottomInclude);
			_top.SetUpsideDown();
			_fragmentRoot = v;

			// Init is called here because it needs _top and _bottom from the lines above, and it
			// creates the timer that OnStart starts.
			Init();

			return v;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			_top.Dispose();
			_bottom.Dispose();
			timer.Dispose();
			_top = null;
			_bottom = null;
			// Pending main-thread lambdas test this flag or _top for null before touching the
			// views.
			_disposed = true;
		}

		/// <summary>
		/// Once layout is done, both bars are reset to their disconnected display until the first
		/// signal reading arrives.
		/// </summary>
		protected override void LayoutReady ()
		{
			base.LayoutReady ();

			_top.SetDisconnectedValue ();
			_bottom.SetDisconnectedValue ();
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		private void Init()
		{
			// In monaural mode only the top bar is used. Its label, Side and accessibility
			// description all follow DisplaySide.
			if (AndroidUtils.IsMonoaural())
			{
				_bottom.SetInvisibleRemove();
				_top.SetText((ConnectionState.Instance.DisplaySide == FittingSide.Left) ? Resources.GetString(Resource.String.left_hearing_aid) : Resources.GetString(Resource.String.right_hearing_aid));
				_top.Side = (ConnectionState.Instance.DisplaySide == FittingSide.Left) ? Side.Left : Side.Right;
				_top.ContentDescription = (ConnectionState.Instance.DisplaySide == FittingSide.Left) ? Resources.GetString(Resource.String.lpa_connected) : Resources.GetString(Resource.String.rpa_connected);
			}
			else
			{
				// In binaural mode, sides are assigned only when DisplaySide is Both: right goes
				// on top and left at the bottom. For any other value the bars keep their default
				// Side.
				if (ConnectionState.Instance.DisplaySide == FittingSide.Both)
				{
					_top.SetText(Resources.GetString(Resource.String.right_hearing_aid));
					_top.Side = Side.Right;
					_bottom.SetText(Resources.GetString(Resource.String.left_hearing_aid));
					_bottom.Side = Side.Left;
				}
			}

			_top.ShowConnecting();
			_bottom.ShowConnecting();

			// Elapsed runs on a thread-pool thread every 5000 ms, so the body hops to the main
			// thread before it reads any view.
			timer = new Timer(5000);
			timer.Start();
			timer.Elapsed +=  (sender, e) =>
	       {
				MainThreadProvider.InvokeOnMainThread(() =>
				{
				if (_disposed) return;
				// A focused top bar announces only when the aid for its own side is connected.
				if(_top.IsAccessibilityFocused)
				{
					if((_top.Side == Side.Right && rightConnected) || (_top.Side == Side.Left && leftConnected))
					{
						_top.AnnounceForAccessibility(_top.hearingAidIsCloser());
					}
				}
				// The bottom bar holds the left aid in the binaural layout, so only leftConnected
				// gates its announcement.
				if(_bottom.IsAccessibilityFocused)
				{
					if(leftConnected)
					{
						_bottom.AnnounceForAccessibility(_bottom.hearingAidIsCloser());
					}
				}
				});
	       };
		}

		#region Lifecycle

		public override void OnStop()
		{
			base.OnStop();

			// Unsubscribing here, and subscribing again in OnStart, keeps exactly one set of
			// handlers attached while the fragment is visible.
			StopWatchingForHA();
			// The timer is stopped here and started again in OnStart.
			timer.Stop();
		}

		public override void OnStart()
		{
			base.OnStart();

			StartWatchingForHA();
			timer.Start();
		}
		#endregion

		#region Event Handling



		/// <summary>
		/// Handles the aid disconnected.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void HandleAidDisconnected(object sender, SideEventArgs e)
		{
			// In monaural mode the top bar is reset whichever side is reported. In binaural mode a
			// left disconnect resets the bottom bar and any other side resets the top bar. The
			// announcement is spoken through _top in every case, and the flag is cleared so the
			// next signal reading announces the connection again.
			Logger.Debug("HA disconnected in FMHA side: " + e.Side.ToString());
			MainThreadProvider.InvokeOnMainThread(() =>
				{
					if (AndroidUtils.IsMonoaural())
					{
						_top.ShowConnecting();
						_top.SetDisconnectedValue();
						_top.ContentDescription = Resources.GetString(Resource.String.lpa_not_connected);
					}
					else
					{
						if (e.Side == Side.Left)
						{
							_bottom.ShowConnecting();
							_bottom.ContentDescription = Resources.GetString(Resource.String.left_hearing_aid_disconnected);
						}
						else
						{
							_top.ShowConnecting();
							_top.ContentDescription = Resources.GetString(Resource.String.right_hearing_aid_disconnected);
						}
				}
				});

			if (e.Side == Side.Left)
			{
				leftConnected = false;
				MainThreadProvider.InvokeOnMainThread(() => _top.AnnounceForAccessibility(Resources.GetString(Resource.String.left_hearing_aid_disconnected)));
			}
			else
			{
				rightConnected = false;
				MainThreadProvider.InvokeOnMainThread(() => _top.AnnounceForAccessibility(Resources.GetString(Resource.String.right_hearing_aid_disconnected)));
			}
		}


		/// <summary>
		/// Routes each reading to a bar: in monaural mode to the top bar, otherwise left goes to
		/// the bottom bar and any other side to the top bar. For example, a left reading of -60 in
		/// binaural mode updates the bottom bar with -60.
		/// </summary>
		private void HandleSignalStrengthChanged(object sender, IntCharacteristicEventArgs e)
		{
			if (_disposed) return;

			Logger.Debug("Signal Strength Updated Side: " + e.Side.ToString() + " - " + e.Value);
			MainThreadProvider.InvokeOnMainThread(() =>
				{
					if (AndroidUtils.IsMonoaural() && _top != null)
					{
						_top.Update(e.Value);
						_top.ShowConnected();
						_top.ContentDescription = (ConnectionState.Instance.DisplaySide == FittingSide.Left) ? Resources.GetString(Resource.String.lpa_connected) : Resources.GetString(Resource.String.rpa_connected);
						
					}
					else if (e.Side == Side.Left && _bottom != null)
					{
						_bottom.Update(e.Value);
						_bottom.ShowConnected();
						_bottom.ContentDescription = Resources.GetString(Resource.String.lpa_connected);
					}
					else if (_top != null)
					{
						_top.Update(e.Value);
						_top.ShowConnected();
						_top.ContentDescription = Resources.GetString(Resource.String.rpa_connected);
					}
				});

			// The flag is set only after the announcement has been queued, so the announcement
			// fires only on the transition from disconnected to connected.
			if (e.Side == Side.Left)
			{
				if (!leftConnected && _top != null)
				{
					MainThreadProvider.InvokeOnMainThread(() =>
						{
							if (_top != null)
							{
								_top.AnnounceForAccessibility(Resources.GetString(Resource.String.left_hearing_aid_connected));
							}
						});
					leftConnected = true;
				}
			}
			else
			{
				if (!rightConnected && _top != null)
				{
					MainThreadProvider.InvokeOnMainThread(() =>
						{
							if (_top != null)
							{
								_top.AnnounceForAccessibility(Resources.GetString(Resource.String.right_hearing_aid_connected));
							}
						});
					rightConnected = true;
				}
			}
		}
		#endregion
		/// <summary>
		/// Handles the refresh aid monitors.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void HandleRefreshAidMonitors(object sender, RefreshAidMonitoringEventArgs e)
		{
			RefreshAidWatchers();
		}

		/// <summary>
		/// Refreshs the aid watchers by toggling the state.
		/// </summary>
		private void RefreshAidWatchers()
		{
			// Stopping first removes the existing handlers, so the StartWatchingForHA call that
			// follows does not attach them twice.
			StopWatchingForHA();
			StartWatchingForHA();
		}

		#region Monitor for Left/Right HA updates

		/// <summary>
		/// Starts the watching for HA.
		/// </summary>
		private void StartWatchingForHA()
		{
			Logger.Info("Latching on to the device for updates");
			GeoLocationCoordinator.Instance.RefreshAidMonitors += HandleRefreshAidMonitors;
			ConnectionState.Instance.AidDispenser.AidsSource.SignalStrengthChanged += HandleSignalStrengthChanged;
			ConnectionState.Instance.AidDispenser.AidDisconnected += HandleAidDisconnected;
			// RSSI listening starts after the handlers are attached, so the first reading is not
			// missed.
			ConnectionState.Instance.AidDispenser.AidsSource.StartListeningForRSSI();

			if (AndroidUtils.IsMonoaural())
			{
				_top.ShowConnecting();
			}
			else
			{
				_top.ShowConnecting();
				_bottom.ShowConnecting();
			}
		}

		/// <summary>
		/// Stops the watching for HA.
		/// </summary>
		private void StopWatchingForHA()
		{
			Logger.Info("Detaching from device updates");
			GeoLocationCoordinator.Instance.RefreshAidMonitors -= HandleRefreshAidMonitors;
			// RSSI listening is stopped before the handler is removed.
			ConnectionState.Instance.AidDispenser.AidsSource.StopListeningForRSSI();
			ConnectionState.Instance.AidDispenser.AidsSource.SignalStrengthChanged -= HandleSignalStrengthChanged;
			ConnectionState.Instance.AidDispenser.AidDisconnected -= HandleAidDisconnected;
		}
		#endregion
	}
}
