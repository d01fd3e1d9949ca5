/*
 * Shows one side's connection status in the action bar by inflating its layout into itself and
 * passing each setter on to the matching child view. The view-building constructors run the
 * private Initialize, which has to come before Initialize(Side) and the setters, because those use
 * the child views it finds.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using evlaLio.Common;

namespace AndroidApp.Views
{
	/// <summary>
	/// One side's status in the action bar: the side letter, a connecting spinner that turns into
	/// a connected image, and the battery level. A tap raises Tapped.
	/// </summary>
	public class ConnectionStatusContainer : LinearLayout, IConnectionStatus
	{
		TextView _sideText;
		ConnectionIndicator _connectionIndicator;
		BatteryIndicator _batteryIndicator;

		public event EventHandler Tapped;

		public ConnectionStatusContainer(Context context) : base(context) { Initialize(); }
		public ConnectionStatusContainer(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
		public ConnectionStatusContainer(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }
		/// <summary>
		/// This constructor, which wraps an existing Java object, does not call Initialize, so on
		/// this path the child view fields stay unset.
		/// </summary>
		protected ConnectionStatusContainer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		void Initialize()
		{
			Inflate(Context, Resource.Layout.view_connection_status_container, this);

			_sideText = FindViewById<TextView>(Resource.Id.connectionstatuscontainer_side);
			_connectionIndicator = FindViewById<ConnectionIndicator>(Resource.Id.connectionstatuscontainer_progress);
			_batteryIndicator = FindViewById<BatteryIndicator>(Resource.Id.connectionstatuscontainer_batteryIndicator);

			// The handler is on the whole container, so a tap anywhere on it raises Tapped, with
			// the container as sender.
			Click += (sender, e) => Tapped.SafeInvoke(this, EventArgs.Empty);
		}

		public void Initialize(Side side)
		{
			// Every side other than Side.Left shows the R string.
			_sideText.Text = Resources.GetString(side == Side.Left ? Resource.String.L : Resource.String.R);
		}

		public void SetConnectionStatus(bool isConnected)
		{
			_connectionIndicator.SetConnectionStatus(isConnected);
		}

		public void SetBatteryLevel(int level)
		{
			_batteryIndicator.SetBatteryLevel(level);
		}
	}
}
