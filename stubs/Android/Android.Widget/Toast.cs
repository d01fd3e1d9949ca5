// Stands in for Android.Widget Toast (shown toasts are kept for the host to print) and RemoteViews (the
// view calls an app widget or notification layout would get are recorded, nothing is drawn).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public class Toast : Java.Lang.Object
	{
		static readonly List<string> _shown = new List<string>();

		readonly Context _context;

		public Toast(Context context) { _context = context; }

		public string Text { get; private set; }
		public ToastLength Duration { get; set; }

		/// <summary>The texts of toasts shown since the host last took them.</summary>
		internal static string[] TakeShown()
		{
			lock (_shown)
			{
				var r = _shown.ToArray();
				_shown.Clear();
				return r;
			}
		}

		public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(context) { Text = text, Duration = duration }; }
		public static Toast MakeText(Context context, int resId, ToastLength duration) { return MakeText(context, context.GetString(resId), duration); }
		public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) { return MakeText(context, text?.ToString(), duration); }

		public void SetText(string s) { Text = s; }
		public void SetText(int resId) { Text = _context.GetString(resId); }
		/// <summary>
		/// Gravity and offsets are ignored here, unlike Android, which positions the toast by them.
		/// </summary>
		public void SetGravity(Android.Views.GravityFlags gravity, int xOffset, int yOffset) { }

		public void Show()
		{
			lock (_shown)
				_shown.Add(Text);
			Android.Util.Log.Info("Toast", Text);
		}

		public void Cancel() { }
	}

	public class RemoteViews : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<int, string> _texts = new Dictionary<int, string>();
		readonly Dictionary<int, int> _images = new Dictionary<int, int>();
		readonly Dictionary<int, PendingIntent> _clicks = new Dictionary<int, PendingIntent>();

		public RemoteViews(string packageName, int layoutId) { Package = packageName; LayoutId = layoutId; }

		public string Package { get; }
		public int LayoutId { get; }

		public void SetTextViewText(int viewId, string text) { _texts[viewId] = text; }
		public void SetTextViewText(int viewId, Java.Lang.ICharSequence text) { _texts[viewId] = text?.ToString(); }
		public void SetImageViewResource(int viewId, int srcId) { _images[viewId] = srcId; }
		public void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent) { _clicks[viewId] = pendingIntent; }
		internal PendingIntent ClickOn(int viewId) { PendingIntent p; return _clicks.TryGetValue(viewId, out p) ? p : null; }
		/// <summary>
		/// These four calls keep nothing here, while Android records them and applies them when the
		/// remote layout is inflated.
		/// </summary>
		public void SetInt(int viewId, string methodName, int value) { }
		public void SetBoolean(int viewId, string methodName, bool value) { }
		public void SetViewVisibility(int viewId, Android.Views.ViewStates visibility) { }
		public void SetTextColor(int viewId, Android.Graphics.Color color) { }
	}
}
