/*
 * Checks and requests runtime permissions for location, external storage and phone state, from an
 * Activity or a fragment. Each getter returns true at once if the permission is already held.
 * Otherwise it may show a one-button explanation and then always fires the system request,
 * returning false without waiting for an answer. The answer arrives later through the caller's
 * permission-result callback, tagged with one of the request ids exposed here, so callers must
 * match on those ids and redo their work once access is granted.
 */
using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Android.Content;

namespace AndroidApp.Helpers
{
	public static class PermissionsHelper
	{
		/// <summary>
		/// Request codes passed to RequestPermissions (1, 2 and 3, each distinct); a result
		/// callback compares against them to tell which request finished.
		/// </summary>
		public static int RequestPhoneStateId { get { return 1; } }
		public static int RequestLocationId { get { return 2; } }
		public static int RequestExternalStorageId { get { return 3; } }

		/// <summary>
		/// Single permissions used for the granted check and for deciding whether to explain; the
		/// arrays below are what actually gets requested.
		/// </summary>
		const string permissionLocation = Android.Manifest.Permission.AccessFineLocation;

		const string permissionReadExternal = Android.Manifest.Permission.ReadExternalStorage;
		const string permissionWriteExternal = Android.Manifest.Permission.WriteExternalStorage;

		const string permissionReadPhone = Android.Manifest.Permission.ReadPhoneState;
		public static string PermissionReadPhone { get { return permissionReadPhone; } }

		/// <summary>
		/// Groups requested together: the location check tests only fine location, but the request
		/// asks for coarse and fine, and the storage request also asks for WriteSettings, which no
		/// check here tests.
		/// </summary>
		static readonly string[] PermissionsLocation = { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation };
		static readonly string[] PermissionsExternalStorage = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage, Manifest.Permission.WriteSettings};
		static readonly string[] PermissionsPhoneState = { Manifest.Permission.ReadPhoneState };
		//default to false, since most will be performed in the background and we don't want the process to hang
		//until the user responds to the prompt
		public static bool GetLocationPermission (Activity activity)
		{
			// Already granted: no prompt and no request, so the caller can continue right away.
			if (ContextCompat.CheckSelfPermission (activity, permissionLocation) == Permission.Granted)
			{
				return true;
			}
			// The explanation appears only when the system reports an earlier denial. Its OK
			// action does nothing, so the request below is made right after the prompt is shown,
			// not once it is dismissed.
			if (ActivityCompat.ShouldShowRequestPermissionRationale (activity, permissionLocation))
			{
				AndroidUtils.ShowPromptWithOneOption (
					activity,
					activity.Resources.GetString (Resource.String.permission_required),
					string.Format (activity.Resources.GetString (Resource.String.device_location_required), ((GlobalApplication)Android.App.Application.Context).AppInfo.Title),
					activity.Resources.GetString (Resource.String.ok_string),
					() => { },
					false);
			}
			// Asynchronous: the answer comes back with RequestLocationId.
			ActivityCompat.RequestPermissions (activity, PermissionsLocation, RequestLocationId);
			return false;
		}

		//default to false, since most will be performed in the background and we don't want the process to hang
		//until the user responds to the prompt
		public static bool GetExternalStoragePermission(Activity activity)
		{
			// Read and write must both already be granted; if either is missing, the code falls
			// through to the request.
			if (ContextCompat.CheckSelfPermission (activity, permissionReadExternal) == Permission.Granted && ContextCompat.CheckSelfPermission (activity, permissionWriteExternal) == Permission.Granted) {
				return true;
			}
			// Only read access decides whether the explanation appears.
			if (ActivityCompat.ShouldShowRequestPermissionRationale (activity, permissionReadExternal))
			{
				AndroidUtils.ShowPromptWithOneOption (
					activity,
					activity.Resources.GetString (Resource.String.permission_required),
					string.Format (activity.Resources.GetString (Resource.String.external_storage_permission_required), ((GlobalApplication)Android.App.Application.Context).AppInfo.Title),
					activity.Resources.GetString (Resource.String.ok_string),
					() => { },
					false);
			}
			// Requests all three storage-group permissions under RequestExternalStorageId.
			ActivityCompat.RequestPermissions (activity, PermissionsExternalStorage, RequestExternalStorageId);
			return false;
		}

		//default to false, since most will be performed in the background and we don't want the process to hang
		//until the user responds to the prompt
		public static bool GetPhoneStatePermission (Activity activity)
		{
			// Checked against the application context rather than the activity; grants belong to
			// the app, so the outcome is the same.
			if (ContextCompat.CheckSelfPermission (Android.App.Application.Context, permissionReadPhone) == Permission.Granted) {
				return true;
			}
			if (ActivityCompat.ShouldShowRequestPermissionRationale (activity, permissionReadPhone))
			{
				AndroidUtils.ShowPromptWithOneOption (
					activity,
					activity.Resources.GetString (Resource.String.permission_required),
					string.Format (activity.Resources.GetString (Resource.String.phone_permission_required), ((GlobalApplication)Android.App.Application.Context).AppInfo.Title),
					activity.Resources.GetString (Resource.String.ok_string),
					() => { },
					false);
			}
			ActivityCompat.RequestPermissions (activity, PermissionsPhoneState, RequestPhoneStateId);
			return false;
		}

        // overload for Fragments (as opposed to Activities)
        public static bool GetPhoneStatePermission(Android.App.Fragment frag)
        {
            // Platform-fragment variant: strings come from the application context, the prompt is
            // attached to the fragment's Activity, and the request goes through the fragment, so
            // the answer reaches the fragment's own result callback.
            if (ContextCompat.CheckSelfPermission(Android.App.Application.Context, permissionReadPhone) == Permission.Granted) {
                return true;
            }
            if (frag.ShouldShowRequestPermissionRationale(permissionReadPhone))
            {
                AndroidUtils.ShowPromptWithOneOption(
                    frag.Activity,
                    Android.App.Application.Context.Resources.GetString(Resource.String.permission_required),
                    string.Format(Android.App.Application.Context.Resources.GetString(Resource.String.phone_permission_required), ((GlobalApplication)Android.App.Application.Context).AppInfo.Title),
                    Android.App.Application.Context.Resources.GetString(Resource.String.ok_string),
                    () => { },
                    false);
            }
            frag.RequestPermissions(PermissionsPhoneState, RequestPhoneStateId);
            return false;
        }

        // overload for Support Library Fragments (as opposed to Activities)
        public static bool GetPhoneStatePermission(Android.Support.V4.App.Fragment frag)
        {
            // Same flow for support-library fragments; the request is routed through the fragment,
            // so its host delivers the answer to this fragment's callback.
            if (ContextCompat.CheckSelfPermission(Android.App.Application.Context, permissionReadPhone) == Permission.Granted) {
                return true;
            }
            if (frag.ShouldShowRequestPermissionRationale(permissionReadPhone))
            {
                AndroidUtils.ShowPromptWithOneOption(
                    frag.Activity,
                    Android.App.Application.Context.Resources.GetString(Resource.String.permission_required),
                    string.Format(Android.App.Application.Context.Resources.GetString(Resource.String.phone_permission_required), ((GlobalApplication)Android.App.Application.Context).AppInfo.Title),
                    Android.App.Application.Context.Resources.GetString(Resource.String.ok_string),
                    () => { },
                    false);
            }
            frag.RequestPermissions(PermissionsPhoneState, RequestPhoneStateId);
            return false;
        }
    }
}
