/*
 * Shared base for the app's activities: it builds the action bar in the style a subclass selects
 * through _showCustomActionBar, shows and hides one modal progress dialog, and gates work on
 * Bluetooth being enabled. Lifecycle overrides tie HockeyApp usage tracking to resume and pause,
 * and ask the geofence helper to register on every start. RegisterCrashes routes every
 * unhandled-exception channel to the HockeyApp trace writer once per process. The nested listener
 * attaches the tail of the latest log file to each crash report.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Support.V7.App;
using Android.Support.V7.Widget;


using HockeyApp.Android;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Location.Android;
using Coachmarks.Android;

using AndroidApp.Views;

namespace AndroidApp.Activities
{
	/// <summary>
	/// Lets child screens ask their host to show or clear a blocking progress message.
	/// </summary>
	public interface IParent
	{
		void StartShowingActivityIndicator(string message);
		void StopShowingActivityIndicator();
	}


	[Activity]
	public class BaseActivity : AppCompatActivity, IParent
	{
		/// <summary>
		/// Subclasses set this before SetupActionBar runs; SetupActionBar reads it to choose the
		/// custom, hidden or default bar.
		/// </summary>
		protected ActionBarVisibility _showCustomActionBar;
		protected bool _showSettingsButton = true;
		protected ZenrovioActionBar _customActionBar;

		private const int RequestBtEnable = 910;
		/// <summary>
		/// Raised by forwarding from the custom action bar, so subscribers attach to the activity
		/// rather than to the view.
		/// </summary>
		protected event EventHandler HelpButtonClicked;
		protected event EventHandler DrawerOpenerClicked;

		private string HOCKEYAPP_APPID = UIConstants.HockeyappID;

		/// <summary>
		/// Holds at most one progress dialog; starting a new indicator dismisses and disposes the
		/// previous one first.
		/// </summary>
		private ProgressDialog _dialog;

		/// <summary>
		/// Static, so crash handlers are registered once per process no matter how many activities
		/// call RegisterCrashes.
		/// </summary>
		private static bool _crashHandlerRegistered = false;

		protected override void OnDestroy()
		{
			base.OnDestroy ();

			if (_customActionBar != null) {
				_customActionBar.Dispose ();
			}
		}

		/// <summary>
		/// Uses SupportActionBar, so it must run after SetSupportActionBar. Any value other than
		/// the three handled ones leaves the bar untouched.
		/// </summary>
		public void SetupActionBar() {
			if (_showCustomActionBar == ActionBarVisibility.ShowCustomActionBar) {
				this._customActionBar = new ZenrovioActionBar (this);
				SupportActionBar.SetDisplayOptions ((int)ActionBarDisplayOptions.ShowCustom,
					(int)ActionBarDisplayOptions.ShowCustom);
				SupportActionBar.SetCustomView (_customActionBar,
					new Android.Support.V7.App.ActionBar.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
				// Zeroes the toolbar's content insets so the custom view fills the whole bar
				// width.
				_customActionBar.Parent.JavaCast<Toolbar>().SetContentInsetsAbsolute (0, 0);

				_customActionBar.LeftStatus.Initialize(Side.Left);
				_customActionBar.RightStatus.Initialize(Side.Right);
				_customActionBar.HelpButtonClicked +=(object sender, EventArgs e) => {
					HelpButtonClicked.SafeInvoke(this, EventArgs.Empty);
				};

				_customActionBar.DrawerOpenerClicked += (object sender, EventArgs e) => {
					DrawerOpenerClicked.SafeInvoke(this, EventArgs.Empty);
				};
			} else if (_showCustomActionBar == ActionBarVisibility.NoActionBar) {
				SupportActionBar.Hide ();
			} else if (_showCustomActionBar == ActionBarVisibility.ShowDefaultActionBar) {
				SupportActionBar.Show ();
			}
		}
		public void StartShowingActivityIndicator(string message)
		{
			// Posted to the UI thread so background tasks can call it; a finishing activity gets
			// no dialog.
			RunOnUiThread(() => {
				if(this.IsFinishing) {
					return;
				}
				if(_dialog != null) {
					_dialog.Dismiss();
					_dialog.Dispose();
					_dialog = null;
				}
				_dialog = new ProgressDialog (this);
				_dialog.SetMessage (message);	
				// Not cancelable, so only StopShowingActivityIndicator or a later Start call
				// removes it.
				_dialog.SetCancelable (false);
				_dialog.Show ();
			});

		}

		public void StopShowingActivityIndicator()
		{
			RunOnUiThread(() => {
				if(_dialog != null) {
					_dialog.Dismiss ();
				}
			});
		}

		public void SetHelpIconVisibility(Boolean isVisible)
		{
			if(_customActionBar != null) {
				_customActionBar.SetHelpIconVisible(isVisible);
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			HockeyApp.Android.Tracking.StartUsage(this);
		}

		protected override void OnStart()
		{
			base.OnStart();

			GeofencePersistHelpers.RegisterGeofenceIfNeeded(false);
		}

		protected void RegisterCrashes() {
			if(!_crashHandlerRegistered) {
				_crashHandlerRegistered = true;

				#region Hockeyapp Crashes

				// The same listener type supplies the description and the auto-upload choice for
				// both crash reports and traces.
				CrashManager.Register(ApplicationContext, HOCKEYAPP_APPID, new TrulinkCrashManagerListener());
				Net.Hockeyapp.Android.TraceWriter.AllowCachedDescription = true;
				Net.Hockeyapp.Android.TraceWriter.Initialize(new TrulinkCrashManagerListener());
				AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) => {
					Net.Hockeyapp.Android.TraceWriter.WriteTrace(args.Exception);
					// Marks the exception handled after its trace is written.
					args.Handled = true;
				};
				AppDomain.CurrentDomain.UnhandledException += (sender, args) => {
					Net.Hockeyapp.Android.TraceWriter.WriteTrace(args.ExceptionObject);
				};
				System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, args) => {
					Net.Hockeyapp.Android.TraceWriter.WriteTrace(args.Exception);
				};

				ExceptionSupport.UncaughtTaskExceptionHandler = Net.Hockeyapp.Android.TraceWriter.WriteTrace;
				#endregion

			}
		}

		private class TrulinkCrashManagerListener : CrashManagerListener
		{
			public override bool ShouldAutoUploadCrashes ()
			{
				return true;
			}

			public override bool OnCrashesFound ()
			{
				Logger.Debug ("Crash log found on device.");
				return base.OnCrashesFound ();
			}

			/// <summary>
			/// Returns at most the last 10000 characters of the latest log; for a 25000-character
			/// log, startIndex becomes 15000 and the length becomes 10000. Any failure, including
			/// null log data, returns a message with the stack trace instead of throwing.
			/// </summary>
			public override string Description {
				get {
					try{
						Console.WriteLine("Attempting to get Description");
						string data = ((GlobalApplication)Android.App.Application.Context).LoggerController.GetLatestLogFileData();
						Console.WriteLine("Writing Description: " + data + " : End Description");
						int textLength = data.Length;
						int startIndex = 0;
						if(textLength > 10000) {
							startIndex = data.Length - 10000;
							textLength = 10000;
						}
						return data.Substring(startIndex, textLength);
					} catch (System.Exception e) {
						return "We have an exception in getting the description: " + e.StackTrace;
					}
				}
			}
		}

		protected override void OnPause()
		{
			base.OnPause();

			HockeyApp.Android.Tracking.StopUsage(this);
		}
			
		/// <summary>
		/// Treats a missing adapter the same as a disabled one. On false the caller should stop;
		/// the prompt's button dismisses it and asks the system to enable Bluetooth, and
		/// OnActivityResult finishes the activity if the user declines.
		/// </summary>
		protected bool CheckForBluetoothEnabledness()
		{
			var adapter = ((BluetoothManager)GetSystemService (Context.BluetoothService)).Adapter;
			var response = adapter != null && adapter.IsEnabled;
			if (!response)
			{
				_btdialog = AndroidUtils.ShowAndReturnPromptWithOneOption(this,
					Resources.GetString(Resource.String.enable_bt_title),
					Resources.GetString(Resource.String.enable_bt_message),
					Resources.GetString(Resource.String.ok),
					() =>
					{
						OpenBluetoothPrompt();
					}, false);
			}
			return response;
		}

		private Android.App.AlertDialog _btdialog;

		private void OpenBluetoothPrompt()
		{
			if (_btdialog != null)
			{
				_btdialog.Dismiss ();
			}
			var intent = new Intent(BluetoothAdapter.ActionRequestEnable);
			StartActivityForResult(intent, RequestBtEnable);
		}

		/// <summary>
		/// Only the Bluetooth enable request is handled; any result other than Ok closes the
		/// activity.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (requestCode == RequestBtEnable)
			{
				if (resultCode != Result.Ok)
				{
					this.Finish();
				}
			}
		}

		/// <summary>
		/// Defaults to true; subclasses override it to opt out.
		/// </summary>
		protected virtual bool CheckForBluetoothOnResume()
		{
			return true;
		}
	}
}
