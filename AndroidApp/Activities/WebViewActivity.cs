using Android.App;
using Android.OS;
using Android.Views;
using AndroidApp.Fragments.Settings;
using evlaLio.Common;
using evlaLio.Common.Android;

namespace AndroidApp.Activities
{
	/// <summary>
	/// Shows the help, manual or about document named by the "WebViewType" extra
	/// (HelpWebView, ManualsWebView, AboutWebView) in a web view fragment.
	/// </summary>
	[Activity(ParentActivity = typeof(SettingsActivity), Theme = "@style/AppThemeNormalActionBar")]
	public class WebViewActivity : BaseActivity
	{
		public const string EXTRA_WEBVIEWTYPE = "WebViewType";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			_showCustomActionBar = ActionBarVisibility.ShowDefaultActionBar;
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.activity_web_view);
			SetSupportActionBar(FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.web_view_activity_toolbar));
			SetupActionBar();
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			// A recreated activity keeps the fragment it already has.
			if (savedInstanceState == null)
			{
				var fragment = new WebviewFragment();
				var arguments = new Bundle();
				arguments.PutString(WebviewFragment.KeyWebviewUrl, SettingsUrlBuilder.CreateURL(GetDocumentType(Intent.GetStringExtra(EXTRA_WEBVIEWTYPE)), new AppInfo()));
				fragment.Arguments = arguments;
				SupportFragmentManager.BeginTransaction().Replace(Resource.Id.web_view_content_frame, fragment).Commit();
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// 16908332 is the ID for the back (up) button
			if (item.ItemId == 16908332)
			{
				Finish();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Help is the troubleshooting document; any other type shows the about page.
		/// </summary>
		private static DocumentType GetDocumentType(string webViewType)
		{
			switch (webViewType)
			{
				case "HelpWebView":
					return DocumentType.Troubleshooting;
				case "ManualsWebView":
					return DocumentType.Manual;
				default:
					return DocumentType.About;
			}
		}
	}
}
