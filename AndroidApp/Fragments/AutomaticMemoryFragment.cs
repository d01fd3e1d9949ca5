/*
 * A screen that lets the user make one stored memory, chosen by the index passed in its arguments,
 * the automatic memory for the car connection, the phone, or both. OnCreateView records which
 * memory currently holds each role and sets the two switches and their labels to match. The switch
 * handlers change only pending flags and labels, and SetSaveButtonState compares those flags with
 * the starting state to decide whether Save is offered. HandleSaveClick then writes the car role
 * to the memory store and the phone role to the autostream records, starts or stops detection, and
 * returns to the parent activity. Turning the phone switch on may need a runtime permission, and
 * that path is completed in OnRequestPermissionsResult.
 */
using System.Linq;

using Android;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Util;

using evlaLio.Logic;
using evlaLio.Data;
using evlaLio.Common;
using evlaLio.Common.Android;
using evlaLio.Logic.Android;

using Android.Support.V4.App;
using Android.Gms.Common;
using AndroidFragment = Android.Support.V4.App.Fragment;
using AndroidApp.Activities;
using AndroidApp.Helpers;
using Android.Support.V4.Content;

using evlaLio.Location.Android;
using System;

namespace AndroidApp.Fragments
{
    public class AutomaticMemoryFragment : BaseFragment
    {
		/// <summary>
		/// Bundle key for the memory index; NewInstance writes it and OnCreate reads it back to
		/// load _memory.
		/// </summary>
		public const string EXTRA_STARTINDEX = "com.zenrovio.xf.android.automaticmemoryfragment.startindex";

		Button _cancelButton;
		Button _saveButton;
		TextView _phoneThisMemoryText;
		TextView _phoneSelectedMemoryText;
		Switch _setPhoneSwitch;
		TextView _carMemoryText;
		TextView _carOtherMemoryText;
		Switch _setCarSwitch;
		/// <summary>
		/// Pending choice for the car role, which becomes persistent only when Save is pressed; it
		/// is compared against _startingCarMemory.
		/// </summary>
		bool _carMemorySetToThisMemory = false;

		bool _deleteButtonEnabled;
		IGeoMemory _memory;
		readonly string[] PermissionsPhoneState = {Manifest.Permission.ReadPhoneState };

		/// <summary>
		/// Baseline values captured in OnCreateView; a null value means no memory held that role
		/// when the screen opened.
		/// </summary>
		IGeoMemory _startingCarMemory = null;
		IAutostreamMemoryData _startingPhoneMemory = null;

		/// <summary>
		/// Pending choice for the phone role, handled the same way as _carMemorySetToThisMemory.
		/// </summary>
		bool _phoneMemorySetToThisMemory = false;
		/// <summary>
		/// The permission checked in OnCreateView before the stored phone memory is shown as
		/// belonging to this memory.
		/// </summary>
		const string permission = Manifest.Permission.ReadPhoneState;

		IAutoMemoryParent _parent;

		public static AutomaticMemoryFragment NewInstance(int memoryIndex)
		{
			var frag = new AutomaticMemoryFragment();
			var arguments = new Bundle();
			arguments.PutInt(EXTRA_STARTINDEX, memoryIndex);
			frag.Arguments = arguments;
			return frag;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			evlaLio.Common.Logger.AnalyticsScreenEvent("AutomaticMemoriesScreen");
			base.OnCreate(savedInstanceState);
			// The hosting activity must implement IAutoMemoryParent; otherwise _parent is null and
			// Save and Cancel cannot navigate back.
			_parent = Activity as IAutoMemoryParent;

			_carMemorySetToThisMemory = false;

			_memory = ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetMemory(Arguments.GetInt(EXTRA_STARTINDEX));

			_phoneMemorySetToThisMemory = false;

        }

		string GetMemoryText(string memoryName)
		{
			// Produces "(<label>: <name>)", which is used wherever the role is held by another
			// memory or by none.
			return "(" + Resources.GetString(Resource.String.memory_none_all_caps) + ": " + memoryName + ")";
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.AutomaticMemoryLayout, container, false);

			_cancelButton = view.FindViewById<Button>(Resource.Id.cancel_button);
			_saveButton = view.FindViewById<Button>(Resource.Id.save_button);

			SetSaveButtonState();

			_cancelButton.Click += HandleCancelClick;
			_saveButton.Click += HandleSaveClick;

			view.FindViewById<TextView>(Resource.Id.memory_name).Text = _memory.Name;

			_phoneThisMemoryText = view.FindViewById<TextView>(Resource.Id.phone_this_memory);
			_phoneSelectedMemoryText = view.FindViewById<TextView>(Resource.Id.phone_selected_memory);
			_setPhoneSwitch = view.FindViewById<Switch>(Resource.Id.on_this_phone_switch);

			// A null result means no phone autostream record exists.
			_startingPhoneMemory = AutostreamMemoryAccess.GetAutostreamMemory(AutomaticMemoryType.Phone);

			if (_startingPhoneMemory != null) {
				// Without the phone-state permission the phone role is shown as off and unset,
				// even if the stored record points at this memory.
				if (ContextCompat.CheckSelfPermission(Android.App.Application.Context, permission) != Permission.Granted) {
					_phoneMemorySetToThisMemory = false;
					_setPhoneSwitch.Checked = false;
					string noneText = StringProvider.GetString("None");
					_phoneThisMemoryText.Visibility = ViewStates.Gone;
					_phoneSelectedMemoryText.Visibility = ViewStates.Visible;
					_phoneSelectedMemoryText.Text = GetMemoryText(noneText);
				} else if (_startingPhoneMemory.MemoryIndex == _memory.MemoryIndex) {
					// Copies the memory's current name into the stored record so the saved phone
					// entry and the label stay in step after a rename.
					_startingPhoneMemory.MemoryName = _memory.Name;
					AutostreamMemoryAccess.UpdateAutostreamMemory(_startingPhoneMemory);

					_phoneThisMemoryText.Text = _startingPhoneMemory.MemoryName;
					_phoneSelectedMemoryText.Visibility = ViewStates.Gone;
					_setPhoneSwitch.Checked = true;
					_phoneMemorySetToThisMemory = true;
				} else {
					_setPhoneSwitch.Checked = false;
					_phoneThisMemoryText.Visibility = ViewStates.Gone;
					_phoneSelectedMemoryText.Text = GetMemoryText(_startingPhoneMemory.MemoryName);
				}
			} else {
				_phoneSelectedMemoryText.Text = GetMemoryText(Resources.GetString(Resource.String.memory_none));
				_phoneThisMemoryText.Visibility = ViewStates.Gone;
				_setPhoneSwitch.Checked = false;
			}

			// Handlers are attached only after the initial Checked values are set, so setup does
			// not run the toggle logic.
			_setPhoneSwitch.CheckedChange += HandlePhoneButtonClick;
			AndroidExtensions.SetVisible(_setPhoneSwitch);

			_carMemoryText = view.FindViewById<TextView>(Resource.Id.car_this_memory);
			_carOtherMemoryText = view.FindViewById<TextView>(Resource.Id.car_other_memory);
			_setCarSwitch = view.FindViewById<Switch>(Resource.Id.connected_in_car_switch);

			// The car role is held by the first memory flagged IsCarMemory; null means none holds
			// it.
			_startingCarMemory = ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetAllMemories().FirstOrDefault(x => x.IsCarMemory);

			if (_startingCarMemory != null) {
				if (_startingCarMemory.MemoryIndex == _memory.MemoryIndex) {
					_carMemoryText.Text = _startingCarMemory.Name;
					_carOtherMemoryText.Visibility = ViewStates.Gone;
					_setCarSwitch.Checked = true;
					_carMemorySetToThisMemory = true;
				}
				else {
					_carMemoryText.Visibility = ViewStates.Gone;
					_carOtherMemoryText.Text = GetMemoryText(_startingCarMemory.Name);
					_setCarSwitch.Checked = false;
				}
			}
			else {
				_carOtherMemoryText.Text = GetMemoryText(Resources.GetString(Resource.String.memory_none));
				_carMemoryText.Visibility = ViewStates.Gone;
				_setCarSwitch.Checked = false;
			}

			_setCarSwitch.CheckedChange += HandleCarButtonClick;
			AndroidExtensions.SetVisible(_setCarSwitch);

			return view;
		}

        /// <summary>
        /// Toggles the pending car choice from the flag rather than from the switch value,
        /// refreshes the labels, and may show an informational prompt.
        /// </summary>
        private void HandleCarButtonClick(object sender, System.EventArgs e)
		{
			// The car role depends on Google Play services, so the switch is forced off when they
			// are unavailable.
			if (!ServicesConnected()) {
				_setCarSwitch.Checked = false;
				return;
			}

			if (_carMemorySetToThisMemory) {
				_carMemorySetToThisMemory = false;
				_setCarSwitch.Checked = false;
				// When turning off, the label names the memory that will keep the car role after
				// saving: either the other memory that held it at the start, or none if this
				// memory held it or nobody did.
				string noneText = (_startingCarMemory == null || _startingCarMemory.MemoryIndex == _memory.MemoryIndex) ? StringProvider.GetString("None") : _startingCarMemory.Name;
				_carMemoryText.Visibility = ViewStates.Gone;
				_carOtherMemoryText.Visibility = ViewStates.Visible;
				_carOtherMemoryText.Text = GetMemoryText(noneText);
				// This prompt appears only when the user is removing the role from the memory that
				// held it at the start.
				if (_startingCarMemory != null && _startingCarMemory.MemoryIndex == _memory.MemoryIndex) {
					AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.automatic_memory_detection_on), Resources.GetString(Resource.String.automatic_memory_detection_off_message), Resources.GetString(Resource.String.OK), null, false);
				}
			} else {
				_carMemorySetToThisMemory = true;
				_setCarSwitch.Checked = true;
				_carOtherMemoryText.Visibility = ViewStates.Gone;
				_carMemoryText.Visibility = ViewStates.Visible;
				_carMemoryText.Text = _memory.Name;
				// This prompt appears only when no memory had the car role before, meaning
				// detection would be newly switched on.
				if (_startingCarMemory == null) {
					AndroidUtils.ShowPromptWithOneOption(Activity, Resources.GetString(Resource.String.automatic_memory_detection_on), Resources.GetString(Resource.String.automatic_memory_detection_on_message), Resources.GetString(Resource.String.OK), null, false);
				}
			}
			SetSaveButtonState();
        }

		/// <summary>
		/// Returns true only for ConnectionResult.Success; otherwise it shows Google's resolution
		/// dialog when one is available.
		/// </summary>
		bool ServicesConnected()
		{
			// Check that Google Play services is available
			int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Activity);

			// If Google Play services is available
			if (ConnectionResult.Success == resultCode)
			{
				// Log the status
				Log.Debug("Geofence Detection", "Google Play services is available.");
				// Continue
				return true;
				// Google Play services was not available for some reason
			}
			else {
				// Get the error dialog from Google Play services
				Dialog errorDialog = GoogleApiAvailability.Instance.GetErrorDialog(Activity, resultCode, 9000);

				// If Google Play services can provide an error dialog
				if (errorDialog != null) {
					// Create a new DialogFragment for the error dialog
					var errorFragment = new PlayServicesErrorDialog();

					// Set the dialog in the DialogFragment
					errorFragment.SetDialog(errorDialog);

					// Show the error dialog in the DialogFragment
					errorFragment.Show(Activity.FragmentManager, "Geofence Detection");
				}
				// Returns false even after showing the dialog, so the caller still resets the
				// switch.
				return false;
			}
		}

        private void HandlePhoneButtonClick(object sender, System.EventArgs e)
		{
			if (_phoneMemorySetToThisMemory) {
				_phoneMemorySetToThisMemory = false;
				_setPhoneSwitch.Checked = false;
				// The label is chosen the same way as for the car role: it names the other memory
				// that keeps the phone role, or none.
				string noneText = (_startingPhoneMemory == null || _startingPhoneMemory.MemoryIndex == _memory.MemoryIndex) ? StringProvider.GetString("None") : _startingPhoneMemory.MemoryName;
				_phoneThisMemoryText.Visibility = ViewStates.Gone;
				_phoneSelectedMemoryText.Visibility = ViewStates.Visible;
				_phoneSelectedMemoryText.Text = GetMemoryText(noneText);
			} else {
				// When this returns false, nothing changes here and the permission result is
				// handled in OnRequestPermissionsResult.
				if (PermissionsHelper.GetPhoneStatePermission(this)) {
					_phoneMemorySetToThisMemory = true;
					_setPhoneSwitch.Checked = true;
					_phoneSelectedMemoryText.Visibility = ViewStates.Gone;
					_phoneThisMemoryText.Visibility = ViewStates.Visible;
					_phoneThisMemoryText.Text = _memory.Name;
				}
			}
			SetSaveButtonState();
        }

        /// <summary>
        /// Save is needed when a pending flag differs from the starting state. For example, if this
        /// memory has index 3 and the car memory started at index 5, setting the flag requires
        /// saving, while leaving it clear does not. If the car memory started at index 3, only
        /// clearing the flag requires saving.
        /// </summary>
        private void SetSaveButtonState()
		{

			bool needToSave = false;
			if (_carMemorySetToThisMemory) {
				if (_startingCarMemory == null || _startingCarMemory.MemoryIndex != _memory.MemoryIndex) {
					needToSave = true;
				}
			} else {
				if (_startingCarMemory != null && _startingCarMemory.MemoryIndex == _memory.MemoryIndex) {
					needToSave = true;
				}
			}

			if (_phoneMemorySetToThisMemory) {
				if (_startingPhoneMemory == null || _startingPhoneMemory.MemoryIndex != _memory.MemoryIndex) {
					needToSave = true;
				}
			} else {
				if (_startingPhoneMemory != null && _startingPhoneMemory.MemoryIndex == _memory.MemoryIndex) {
					needToSave = true;
				}
			}

			if (needToSave) {
				_saveButton.Enabled = true;
				_saveButton.SetVisible();
			} else {
				_saveButton.Enabled = false;
				// The button stays hidden but keeps its space, so the layout does not shift when
				// it reappears.
				_saveButton.SetInvisibleStay();
			}
        }

        private void HandleSaveClick(object sender, System.EventArgs e)
		{
			// With no memory provider, or in demo mode, the pending choices are discarded and the
			// screen simply closes.
			if (ConnectionState.Instance.AidDispenser.GetMemoryProvider() == null || PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey)) {
				_parent.ReturnToMemoryHubActivity();
				return;
			}
			//Car Memory
			if (_carMemorySetToThisMemory) {
				// The previous car memory is cleared before this one is set, so at most one memory
				// keeps the car flag.
				if (_startingCarMemory != null && _startingCarMemory.MemoryIndex != _memory.MemoryIndex) {
					ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetMemoryStore().ClearCarMemory();
				}
				ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetMemoryStore().SetCarMemory(_memory);
				// Detection is started only when no car memory existed before.
				if (_startingCarMemory == null) {
					((GlobalApplication)Android.App.Application.Context).CarMemoryDetection.Start();
				}
				if (_memory.IsUserCreated) { Logger.AnalyticsEvent("ModifyAutomaticMemoriesCarWithCustomMemory"); }
			} else if (_startingCarMemory != null && _startingCarMemory.MemoryIndex == _memory.MemoryIndex) {
				//This memory is the car memory and is being turned off as the automatic car memory
				ConnectionState.Instance.AidDispenser.GetMemoryProvider().GetMemoryStore().ClearCarMemory();
				((GlobalApplication)Android.App.Application.Context).CarMemoryDetection.Stop();
				if (_memory.IsUserCreated) { Logger.AnalyticsEvent("ModifyAutomaticMemoriesCarWithCustomMemory"); }
			}

			//Phone Memory
			if (_phoneMemorySetToThisMemory) {
				// Nothing is written if this memory already held the phone role; otherwise every
				// phone record is deleted before one new record is added, so at most one remains.
				if (_startingPhoneMemory == null || _startingPhoneMemory.MemoryIndex != _memory.MemoryIndex) {
					AutostreamMemoryAccess.DeleteAllMemoryWithType(AutomaticMemoryType.Phone);

					AutostreamMemory memory = new AutostreamMemory();
					memory.IsCustomMemory = _memory.IsUserCreated;
					memory.MemoryIndex = _memory.MemoryIndex;
					memory.MemoryName = _memory.Name;
					memory.StreamingMemoryType = AutomaticMemoryType.Phone;
					AutostreamMemoryAccess.AddAutostreamMemory(memory);
					PhoneCoordinator.Instance.Start();
					if (_memory.IsUserCreated) { Logger.AnalyticsEvent("ModifyAutomaticMemoriesPhoneWithCustomMemory"); }
				}
			} else if (!_phoneMemorySetToThisMemory && _startingPhoneMemory != null && _startingPhoneMemory.MemoryIndex == _memory.MemoryIndex) {
				// Removes the phone role from this memory, which held it at the start, and stops
				// phone coordination.
				AutostreamMemoryAccess.DeleteAllMemoryWithType(AutomaticMemoryType.Phone);
				PhoneCoordinator.Instance.Stop();
				if (_memory.IsUserCreated) { Logger.AnalyticsEvent("ModifyAutomaticMemoriesPhoneWithCustomMemory"); }
			}
			_parent.ReturnToMemoryHubActivity();
		}

		/// <summary>
		/// Completes a phone toggle that was waiting for the user's permission decision.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			if (requestCode == PermissionsHelper.RequestPhoneStateId) {
				// Received permission result for phone state permission.
				if (grantResults.Length > 0 && grantResults[0] == Permission.Granted) {
					// Mirrors the grant branch in HandlePhoneButtonClick, then recomputes whether
					// Save is needed.
					_phoneMemorySetToThisMemory = true;
					_setPhoneSwitch.Checked = true;
					_phoneSelectedMemoryText.Visibility = ViewStates.Gone;
					_phoneThisMemoryText.Visibility = ViewStates.Visible;
					_phoneThisMemoryText.Text = _memory.Name;
					SetSaveButtonState();
				} else {
					// The handler is detached while the switch is reset; otherwise the reset would
					// re-enter HandlePhoneButtonClick and ask for the permission again.
					_setPhoneSwitch.CheckedChange -= HandlePhoneButtonClick;
					_setPhoneSwitch.Checked = false;
					_setPhoneSwitch.CheckedChange += HandlePhoneButtonClick;
				}
			}
		}

		private void HandleCancelClick(object sender, System.EventArgs e)
		{
			// Cancel leaves without saving, because the pending flags were never persisted.
			_parent.ReturnToMemoryHubActivity();
		}
    }
}
