// Stands in for Android.Webkit (WebView, WebViewClient, WebSettings), Android.Print and
// Android.Transitions. A web view keeps what it is asked to show: pages from the network fail as with no
// connection (the client hears of it), local files and data load. Print jobs are kept, not printed;
// layout transitions are not animated.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	/// <summary>
	/// WebView runs each load's client callbacks later through ActivityThread.Post, on the client
	/// that was set when the load began. LoadUrl reads assets or local files and reports an error
	/// for anything else, while data loads set Content at once.
	/// </summary>
	public enum ClientError
	{
		Unknown = -1,
		HostLookup = -2,
		UnsupportedAuthScheme = -3,
		Authentication = -4,
		ProxyAuthentication = -5,
		Connect = -6,
		Io = -7,
		Timeout = -8,
		RedirectLoop = -9,
		UnsupportedScheme = -10,
		FailedSslHandshake = -11,
		BadUrl = -12,
		File = -13,
		FileNotFound = -14,
		TooManyRequests = -15
	}

	public enum CacheModes
	{
		Default = -1,
		Normal = 0,
		CacheElseNetwork = 1,
		NoCache = 2,
		CacheOnly = 3
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool DomStorageEnabled { get; set; }
		public bool AllowFileAccess { get; set; } = true;
		public bool BuiltInZoomControls { get; set; }
		public bool LoadWithOverviewMode { get; set; }
		public bool UseWideViewPort { get; set; }
		public CacheModes CacheMode { get; set; } = CacheModes.Default;
		public string AppCachePath { get; private set; }
		public bool AppCacheEnabled { get; private set; }
		public void SetAppCachePath(string appCachePath) { AppCachePath = appCachePath; }
		public void SetAppCacheEnabled(bool flag) { AppCacheEnabled = flag; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
		public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl) { }
	}

	public class WebView : Android.Widget.AbsoluteLayout
	{
		WebViewClient _client = new WebViewClient();

		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		/// <summary>
		/// Never set here, so it stays null. Android gives the loaded page's title.
		/// </summary>
		public string Title { get; private set; }

		/// <summary>What the view shows: the page's data, or nothing when loading failed.</summary>
		internal string Content { get; private set; }

		public void SetWebViewClient(WebViewClient client) { _client = client ?? new WebViewClient(); }

		/// <summary>Loads a page: local files (file:///android_asset/ is the app's Assets folder) load;
		/// anything on the network fails as it does with no connection.</summary>
		public virtual void LoadUrl(string url)
		{
			Url = url;
			var client = _client;
			Android.App.ActivityThread.Post(() =>
			{
				client.OnPageStarted(this, url, null);
				try
				{
					Content = ReadLocal(url);
				}
				catch (Exception e) when (e is System.IO.IOException || e is Java.IO.IOException || e is UriFormatException)
				{
					Content = null;
					var error = url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? ClientError.HostLookup : ClientError.FileNotFound;
					client.OnReceivedError(this, error, error == ClientError.HostLookup ? "net::ERR_NAME_NOT_RESOLVED" : e.Message, url);
				}
				client.OnPageFinished(this, url);
			});
		}

		/// <summary>A tapped link: the client may take it, else the view loads it.</summary>
		internal void Follow(string url)
		{
			if (!_client.ShouldOverrideUrlLoading(this, url))
				LoadUrl(url);
		}

		static string ReadLocal(string url)
		{
			const string asset = "file:///android_asset/";
			if (url.StartsWith(asset, StringComparison.Ordinal))
				using (var s = Android.Content.Res.AssetManager.Shared.Open(url.Substring(asset.Length)))
				using (var r = new System.IO.StreamReader(s))
					return r.ReadToEnd();
			if (url.StartsWith("file://", StringComparison.Ordinal))
				return System.IO.File.ReadAllText(new Uri(url).LocalPath);
			throw new System.IO.IOException("No network on the stand-in");
		}

		public void LoadData(string data, string mimeType, string encoding)
		{
			LoadDataWithBaseURL(null, data, mimeType, encoding, null);
		}

		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Url = baseUrl ?? "about:blank";
			Content = data;
			var client = _client;
			var url = Url;
			Android.App.ActivityThread.Post(() =>
			{
				client.OnPageStarted(this, url, null);
				client.OnPageFinished(this, url);
			});
		}

		/// <summary>
		/// After LoadData the Url is the base URL or about:blank. A reload then goes through
		/// LoadUrl, and for about:blank it reports FileNotFound and clears Content, where Android
		/// reloads the data.
		/// </summary>
		public void Reload() { if (Url != null) LoadUrl(Url); }
		public void OnPause() { }
		public void OnResume() { }
		public static void SetWebContentsDebuggingEnabled(bool enabled) { }
		public void StopLoading() { }
		/// <summary>
		/// No history is kept: this is always false and GoBack does nothing, unlike Android.
		/// </summary>
		public bool CanGoBack() { return false; }
		public void GoBack() { }
		public void ClearCache(bool includeDiskFiles) { }

		public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter() { return CreatePrintDocumentAdapter(Title ?? Url ?? ""); }
		public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName) { return new Android.Print.WebPrintAdapter(documentName, Content); }
	}
}

namespace Android.Widget
{
	public class AbsoluteLayout : Android.Views.ViewGroup
	{
		public AbsoluteLayout(Context context) : base(context) { }
		public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AbsoluteLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}

namespace Android.Print
{
	public abstract class PrintDocumentAdapter : Java.Lang.Object
	{
	}

	internal sealed class WebPrintAdapter : PrintDocumentAdapter
	{
		public WebPrintAdapter(string name, string content) { Name = name; Content = content; }
		public string Name { get; }
		public string Content { get; }
	}

	public sealed class PrintAttributes : Java.Lang.Object
	{
		public sealed class Builder : Java.Lang.Object
		{
			public PrintAttributes Build() { return new PrintAttributes(); }
		}
	}

	public sealed class PrintJob : Java.Lang.Object
	{
		internal PrintJob(string name) { Name = name; }
		public string Name { get; }
	}

	/// <summary>Keeps print jobs: there is no printer on the stand-in.</summary>
	public sealed class PrintManager : Java.Lang.Object
	{
		readonly List<PrintJob> _jobs = new List<PrintJob>();

		public IList<PrintJob> PrintJobs { get { return _jobs.ToArray(); } }

		/// <summary>
		/// The adapter and attributes are ignored and no print dialog opens, as one would with
		/// Android's print manager.
		/// </summary>
		public PrintJob Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
		{
			var job = new PrintJob(printJobName);
			_jobs.Add(job);
			return job;
		}
	}
}

namespace Android.Transitions
{
	public abstract class Transition : Java.Lang.Object
	{
	}

	public class TransitionSet : Transition
	{
	}

	public class AutoTransition : TransitionSet
	{
	}

	/// <summary>Layout changes happen at once (nothing is animated).</summary>
	public static class TransitionManager
	{
		public static void BeginDelayedTransition(ViewGroup sceneRoot) { }
		public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition) { }
	}
}
