namespace AndroidApp.Fragments.Settings
{
	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Views;
	using Android.Webkit;
	using AndroidApp.Activities;
	using System;
	using System.IO;
	using evlaLio.Common;
	using evlaLio.Common.Android;
	using Resource = AndroidApp.Resource;

	public class WebviewFragment : BaseFragment
	{
		/// <summary>
		/// The key webview URL.
		/// </summary>
		public const string KeyWebviewUrl = "com.zenrovio.xf.webview.url";

		/// <summary>
		/// The webview.
		/// </summary>
		private WebView _webview;

		/// <summary>
		/// Set in OnAttach by casting the activity, so a host that does not implement IParent
		/// throws there.
		/// </summary>
		private IParent _parent;
		private TrulinkWebClient _client;
		private string _url;

		public override void OnCreate(Bundle savedInstanceState)
		{
			HasOptionsMenu = true;

			base.OnCreate(savedInstanceState);

			if (Arguments != null)
			{
				_url = Arguments.GetString(KeyWebviewUrl);
			}

			// OnCreateView builds a fresh client when a URL is present, and that later instance is
			// the one given to the WebView.
			_client = new TrulinkWebClient(_url);
		}

		public override void OnAttach(Activity activity)
		{
			base.OnAttach(activity);

			_parent = (IParent)activity;
		}

		/// <summary>
		/// Pause and resume are forwarded to the WebView only once OnCreateView has created it.
		/// </summary>
		public override void OnPause()
		{
			if (_webview != null)
			{
				_webview.OnPause();
			}

			base.OnPause();
		}

		public override void OnResume()
		{
			if (_webview != null)
			{
				_webview.OnResume();
			}

			base.OnResume();
		}

		public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			var iv = inflater.Inflate(Resource.Layout.FragmentWebview, container, false);

			_webview = iv.FindViewById<WebView>(Resource.Id.webview);
			_webview.Settings.JavaScriptEnabled = true;

			// With no URL argument nothing is loaded and the indicator is never shown.
			if (!string.IsNullOrEmpty(_url))
			{
				_parent.StartShowingActivityIndicator(Resources.GetString(Resource.String.loading_title));
				_client = new TrulinkWebClient(_url);
				// A true result only hides the indicator. A false result means both the network
				// and the cache-only attempts failed.
				_client.PageFinished += (object sender, BoolEventArgs e) =>
				{
					_parent.StopShowingActivityIndicator();

					if (!e.Result)
					{
						//load the offline cached version
						var cachedVersion = LoadOffline();
						_webview.LoadData(cachedVersion, "text/html", "UTF-8");
					}
				};

				// The locale is read once here and reused by both email handlers.
				var locale = Resources.Configuration.Locale.Language;

				_client.EmailClicked += (object sender, EventArgs e) =>
				{
					StartActivity(AndroidLogUtils.GetSupportEmailIntent(Activity, locale, ConnectionState.Instance.AidDispenser, ConnectionState.Instance.AidDispenser));
				};

				_client.FeedbackLinkClicked += (object sender, EventArgs args) =>
				{
					StartActivity(AndroidLogUtils.GetFeedbackEmailIntent(Activity, locale, ConnectionState.Instance.AidDispenser, ConnectionState.Instance.AidDispenser));
				};

				_client.TelephoneLinkClicked += (object sender, StringEventArgs args) =>
				{
					var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(args.Value));
					StartActivity(intent);
				};


				_webview.SetWebViewClient(_client);
				_webview.Settings.DomStorageEnabled = true;
				_webview.Settings.SetAppCachePath(Application.Context.CacheDir.AbsolutePath);
				_webview.Settings.AllowFileAccess = true;
				_webview.Settings.SetAppCacheEnabled(true);
				// NoCache on the first load matters: OnReceivedError treats NoCache as "first
				// attempt" and switches to CacheOnly for the retry.
				_webview.Settings.CacheMode = CacheModes.NoCache;
				_webview.LoadUrl(_url);
			}

			return iv;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.webview_menu_actions, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_print:
					Print();
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		private void Print()
		{
			var printManager = (Android.Print.PrintManager)Activity.GetSystemService("print");
			Android.Print.PrintDocumentAdapter documentAdapter;

			// The titled overload is tried first, and if it throws, the untitled one is used.
			try
			{
				documentAdapter = _webview.CreatePrintDocumentAdapter(Resources.GetString(Resource.String.page_title));
			}
			catch (Exception)
			{
				documentAdapter = _webview.CreatePrintDocumentAdapter();
			}

			var jobName = GetString(Resource.String.App_Title) + " " + GetString(Resource.String.Document);

			//creates the Printer screen
			printManager.Print(jobName, documentAdapter, new Android.Print.PrintAttributes.Builder().Build());
		}

		/// <summary>
		/// Reads the bundled offline support page fully into a string; the using blocks close the
		/// reader and the stream.
		/// </summary>
		private string LoadOffline()
		{
			using (Stream stream = Resources.OpenRawResource(Resource.Raw.support_offline))
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}

	public class TrulinkWebClient : WebViewClient
	{
		public event EventHandler<BoolEventArgs> PageFinished;
		public event EventHandler EmailClicked;
		public event EventHandler FeedbackLinkClicked;
		public event EventHandler<StringEventArgs> TelephoneLinkClicked;
		/// <summary>
		/// Only errors on this exact URL trigger the retry and the fallback; failures of other URLs
		/// go straight to the base handler.
		/// </summary>
		private readonly string _url;

		public TrulinkWebClient(string url)
		{
			_url = url;
		}

		public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
		{
			base.OnPageFinished(view, url);

			// This is also raised after a successful cache-only retry, which hides the indicator.
			PageFinished.SafeInvoke(this, new BoolEventArgs(true));
		}

		public override void OnReceivedError(global::Android.Webkit.WebView view, ClientError errorCode, string description, string failingUrl)
		{
			// Worked trace: the first failure of _url under NoCache switches to CacheOnly and
			// reloads. A second failure now finds CacheOnly, takes the else branch and reports
			// false.
			if (view.Settings.CacheMode == CacheModes.NoCache && _url == failingUrl)//first try at the request, retry with cache only
			{

				view.Settings.CacheMode = CacheModes.CacheOnly;
				view.LoadUrl(_url);
			}
			else
			{
				if (_url == failingUrl)
				{
					PageFinished.SafeInvoke(this, new BoolEventArgs(false));
				}

				base.OnReceivedError(view, errorCode, description, failingUrl);
			}
		}

		/// <summary>
		/// Returning true keeps the WebView from navigating to the custom scheme; other URLs fall
		/// through to the default handling.
		/// </summary>
		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			if (url.StartsWith("emaillogs://"))
			{
				EmailClicked.SafeInvoke(this, EventArgs.Empty);
				return true;
			}
			else if (url.StartsWith("mobilefeedback://"))
			{
				FeedbackLinkClicked.SafeInvoke(this, EventArgs.Empty);
				return true;
			}
			else if (url.StartsWith("tel:"))
			{
				TelephoneLinkClicked.SafeInvoke(this, new StringEventArgs { Value = url });
				return true;
			}
			return base.ShouldOverrideUrlLoading(view, url);
		}
	}
}
