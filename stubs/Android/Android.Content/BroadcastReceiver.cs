// Stands in for Android.Content BroadcastReceiver, IServiceConnection, IDialogInterface (with its
// listeners) and ContentResolver.
using System;
using System.IO;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver() { }
		protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract void OnReceive(Context context, Intent intent);

		public bool IsInitialStickyBroadcast { get; internal set; }
		public int ResultCode { get; set; }
		public string ResultData { get; set; }

		/// <summary>
		/// This is empty here, unlike Android, where it stops an ordered broadcast from reaching
		/// further receivers.
		/// </summary>
		public void AbortBroadcast() { }

		public PendingResult GoAsync() { return new PendingResult(); }

		public sealed class PendingResult : Java.Lang.Object
		{
			/// <summary>
			/// This does nothing here; Android uses it to end the async broadcast and hand on its
			/// result.
			/// </summary>
			public void Finish() { }
		}
	}

	public class IntentSender : Java.Lang.Object
	{
		public class SendIntentException : Android.Util.AndroidException
		{
			public SendIntentException(string message) : base(message) { }
		}
	}

	public interface IServiceConnection : IJavaObject
	{
		void OnServiceConnected(ComponentName name, IBinder service);
		void OnServiceDisconnected(ComponentName name);
	}

	public interface IDialogInterface : IJavaObject
	{
		void Cancel();
		void Dismiss();
	}

	public interface IDialogInterfaceOnClickListener : IJavaObject
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	public interface IDialogInterfaceOnDismissListener : IJavaObject
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnCancelListener : IJavaObject
	{
		void OnCancel(IDialogInterface dialog);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3
	}

	public static class DialogInterface
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
		public const int ButtonNeutral = -3;
	}

	/// <summary>Opens content by uri: file uris read the host file; other content is not on the
	/// stand-in phone.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Shared = new ContentResolver();

		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			if (uri.Scheme == "file")
				return File.OpenRead(uri.Path);
			throw new Java.IO.FileNotFoundException("No content provider: " + uri);
		}

		public Stream OpenOutputStream(Android.Net.Uri uri)
		{
			if (uri.Scheme == "file")
				return File.Create(uri.Path);
			throw new Java.IO.FileNotFoundException("No content provider: " + uri);
		}
	}
}
