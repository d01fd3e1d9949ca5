/*
 * Shows a popup dialog that the user can't cancel, built from three connection-state string
 * resources, with a single OK button. GetIntent starts it from the application context.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidApp
{
	[Activity (Theme = "@style/ActivityDialogWithCorners", LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
	public class HearingAidsNotPairActivity : PopupActivity
	{
		public static Intent GetIntent ()
		{
			var intent = new Intent (Application.Context, typeof (HearingAidsNotPairActivity));
			// NewTask is required because the intent is started from the application context
			// rather than from an activity.
			intent.SetFlags (ActivityFlags.NewTask);
			return intent;
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			var title = Application.Context.Resources.GetString (Resource.String.ConnectionState_DiagRefission3);
			var messageFormat = Application.Context.Resources.GetString (Resource.String.ConnectionState_DiagRefission2);
			// The second resource is a format string whose placeholder receives the third
			// resource's text. The result is passed to SetInfo together with the first resource.
			string message = string.Format (messageFormat, title);
			SetInfo (GetString (Resource.String.ConnectionState_DiagRefission1), message);
		}

		protected override bool IsCancelable ()
		{
			return false;
		}

		protected override List<string> ButtonText ()
		{
			return new List<string> { GetString (Android.Resource.String.Ok) };
		}

		protected override bool OnButtonClick (int index)
		{
			return true;
		}
	}
}
