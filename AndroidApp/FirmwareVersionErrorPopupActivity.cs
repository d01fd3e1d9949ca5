/*
 * Shows a popup reporting that the firmware version check failed, with the application title
 * formatted into the message. The base popup builds the layout and one button per ButtonText
 * entry; here Back is ignored and the single OK button closes the popup.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using System.Collections.Generic;

namespace AndroidApp
{
	[Activity(Theme = "@style/ActivityDialogWithCorners", LaunchMode=Android.Content.PM.LaunchMode.SingleInstance)]
	public class FirmwareVersionErrorPopupActivity : PopupActivity
	{

		public static Intent GetIntent()
		{
			var intent = new Intent(Application.Context, typeof(FirmwareVersionErrorPopupActivity));
			// NewTask is needed because the intent is built from the application context, not from
			// an activity.
			intent.SetFlags(ActivityFlags.NewTask);
			return intent;
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

            var title = Application.Context.Resources.GetString(Resource.String.application_title);
			var message = String.Format(Application.Context.Resources.GetString(Resource.String.firmware_version_check_fail_message), title);

			SetInfo(GetString(Resource.String.firmware_version_check_fail_title), message);
		}

		protected override bool IsCancelable()
		{
			return false;
		}

		protected override List<string> ButtonText()
		{
			var result = new List<string>();
			result.Add(GetString(Android.Resource.String.Ok));
			return result;
		}

		protected override bool OnButtonClick(int index)
		{
			return true;
		}
	}
}
