/*
 * Shows a dialog whose title is built from the app's version name. Tapping the layout dismisses
 * it, and dismissal notifies the target fragment through WhatsNewDialogListener.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using evlaLio.Common.Android;

namespace AndroidApp
{
	public class WhatsNewFragment : DialogFragment, View.IOnClickListener
	{
		public interface WhatsNewDialogListener
		{
			void OnFinishWhatsNewDialog ();
		}

		private WhatsNewDialogListener _whatsNewDialogListener;
		private TextView _title;

		public static WhatsNewFragment NewInstance ()
		{
			WhatsNewFragment frag = new WhatsNewFragment ();
			return frag;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The title feature must be removed before the view is added to the dialog window.
			Dialog.Window.RequestFeature (WindowFeatures.NoTitle);
			View view = inflater.Inflate (Resource.Layout.whatsnew, container, false);
			_title = view.FindViewById<TextView> (Resource.Id.version_text);
			_title.Text = string.Format (Resources.GetString (Resource.String.whatsnew_title), this.Context.PackageManager.GetPackageInfo (this.Context.PackageName, 0).VersionName);
			view.FindViewById<LinearLayout> (Resource.Id.whats_new_layout).SetOnClickListener (this);
			return view;
		}

		public override void OnAttach (Android.Content.Context context)
		{
			base.OnAttach (context);
			// The caller must set a target fragment that implements WhatsNewDialogListener, or
			// this cast throws.
			_whatsNewDialogListener = (WhatsNewDialogListener)TargetFragment;
		}

		public override void OnDismiss (IDialogInterface dialog)
		{
			// The listener is told before the base dismissal runs.
			_whatsNewDialogListener.OnFinishWhatsNewDialog ();
			base.OnDismiss (dialog);
		}

		public void OnClick (View v)
		{
			Dismiss ();
		}

	}
}
