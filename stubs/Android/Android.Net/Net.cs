// Stands in for Android.Net: Uri (parsed with System.Uri where it can be) and ConnectivityManager (the
// stand-in phone reports no network, so nothing reaches outside the process).
using System;
using Android.OS;

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object, IParcelable, IComparable
	{
		public abstract string Scheme { get; }
		public abstract string Path { get; }
		public abstract string Host { get; }
		public abstract string LastPathSegment { get; }

		public static Uri Parse(string uriString) { return new StringUri(uriString); }

		public static Uri FromFile(Java.IO.File file) { return new StringUri("file://" + file.AbsolutePath); }

		public int CompareTo(object obj) { return string.CompareOrdinal(ToString(), obj?.ToString()); }
		public override bool Equals(object obj) { return obj is Uri u && u.ToString() == ToString(); }
		public override int GetHashCode() { return ToString().GetHashCode(); }

		sealed class StringUri : Uri
		{
			readonly string _text;
			readonly System.Uri _uri;

			public StringUri(string text)
			{
				_text = text ?? "";
				System.Uri.TryCreate(_text, UriKind.Absolute, out _uri);
			}

			public override string Scheme
			{
				get
				{
					var colon = _text.IndexOf(':');
					return colon > 0 ? _text.Substring(0, colon) : null;
				}
			}

			public override string Path
			{
				get
				{
					if (Scheme == "file")
						return System.Uri.UnescapeDataString(_text.Substring("file://".Length));
					return _uri?.AbsolutePath;
				}
			}

			public override string Host { get { return _uri?.Host; } }

			public override string LastPathSegment
			{
				get
				{
					var p = Path ?? _text;
					var i = p.TrimEnd('/').LastIndexOf('/');
					return i < 0 ? p : p.TrimEnd('/').Substring(i + 1);
				}
			}

			public override string ToString() { return _text; }
		}
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected { get { return true; } }
		public bool IsConnectedOrConnecting { get { return true; } }
	}

	/// <summary>The stand-in phone has a network only while the host says so (nothing leaves the
	/// process); else there is no active network.</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		internal static volatile bool Online;
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
		public NetworkInfo ActiveNetworkInfo { get { return Online ? new NetworkInfo() : null; } }
	}
}
