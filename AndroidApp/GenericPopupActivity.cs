/*
 * Shows a cancelable, dialog-themed popup whose title, message and single button label travel as
 * Intent extras. GetIntent packs them, while OnCreate and ButtonText read them back, so both sides
 * must use the same keys.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Provider;
using Android.Graphics;

using HockeyApp.Android;

namespace AndroidApp
{
	[Activity(Theme = "@style/ActivityDialogWithCorners")]
	public class GenericPopupActivity : PopupActivity
	{
		#region Fields

		private const string EXTRA_TITLE = "com.zenrovio.xf.android.genericpopup.title";
		private const string EXTRA_MESSAGE = "com.zenrovio.xf.android.genericpopup.message";
		private const string EXTRA_BUTTONTEXT = "com.zenrovio.xf.android.genericpopup.buttontext";

		#endregion

		#region Public methods

		public static Intent GetIntent(string title, string message, string buttonText)
		{
			var intent = new Intent(Application.Context, typeof(GenericPopupActivity));
			// NewTask lets the activity be started from the application context, which belongs to
			// no activity task.
			intent.SetFlags(ActivityFlags.NewTask);
			intent.PutExtra(EXTRA_TITLE, title);
			intent.PutExtra(EXTRA_MESSAGE, message);
			intent.PutExtra(EXTRA_BUTTONTEXT, buttonText);
			return intent;
		}

		#endregion

		#region Protected methods

		protected override void OnCreate(Bundle bundle)
		{

			base.OnCreate(bundle);

			SetInfo(Intent.GetStringExtra(EXTRA_TITLE), Intent.GetStringExtra(EXTRA_MESSAGE));
		}

		protected override bool IsCancelable()
		{
			return true;
		}

		protected override List<string> ButtonText()
		{
			List<string> buttons = new List<string>();
			// The list has exactly one entry, so index 0 is the only button. A missing extra adds
			// null as its label.
			buttons.Add(Intent.GetStringExtra(EXTRA_BUTTONTEXT));
			return buttons;
		}

		protected override bool OnButtonClick(int index)
		{
			return true;
		}

		#endregion
	}
}
