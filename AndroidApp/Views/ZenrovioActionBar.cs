/*
 * An action bar that shows left and right connection badges with battery levels, a manufacturer
 * logo or a demo-mode label, a help button and a drawer opener. Initialize inflates the layout,
 * starts both badges with SetInvisibleRemove, subscribes to the shared ConnectionState dispenser
 * and Bluetooth events, and then syncs battery, connection state and logo once; Dispose removes
 * the same subscriptions. Discovery, disconnection and battery events change badge visibility and
 * levels. Tapping a badge asks Bluetooth to refresh while the active side differs from the
 * displayed side. Help and drawer clicks are re-raised as this view's own events.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using evlaLio.Common;
using evlaLio.Logic;
using evlaLio.Bluetooth;
using Constants = evlaLio.Common.Constants;

namespace AndroidApp.Views
{
public class ZenrovioActionBar : RelativeLayout
{
	public ZenrovioActionBar (Context context) : base(context) { Initialize (); }
	public ZenrovioActionBar (Context context, IAttributeSet attrs) : base(context, attrs) { Initialize (); }
	public ZenrovioActionBar (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize (); }

	ConnectionStatusContainer _leftStatus;
	ConnectionStatusContainer _rightStatus;
    ImageButton _helpButton;
	/// <summary>
	/// May be null when the layout has no drawer_handler_button; its click is wired only when it is
	/// present.
	/// </summary>
	public ImageButton DrawerOpener;
	ImageView _logo;
	TextView _demoModeTextview;

	public event EventHandler HelpButtonClicked;
	public event EventHandler DrawerOpenerClicked;

	void Initialize ()
	{
		Inflate (Context, Resource.Layout.actionbar, this);

		_leftStatus = FindViewById<ConnectionStatusContainer>(Resource.Id.left_connection_status);
		_rightStatus = FindViewById<ConnectionStatusContainer>(Resource.Id.right_connection_status);

		_leftStatus.SetInvisibleRemove();
		_rightStatus.SetInvisibleRemove();

		_leftStatus.Tapped += HandleTapped;
		_rightStatus.Tapped += HandleTapped;

		_demoModeTextview = FindViewById<TextView>(Resource.Id.demo_mode_textview);
		if (_demoModeTextview != null)
			_demoModeTextview.SetInvisibleRemove();

		_logo = FindViewById<ImageView>(Resource.Id.logo);

        _helpButton = FindViewById<ImageButton>(Resource.Id.helpButton);
        _helpButton.Click += (sender, e) => HelpButtonClicked.SafeInvoke(sender, e);
        
		DrawerOpener = FindViewById<ImageButton>(Resource.Id.drawer_handler_button);
		if (DrawerOpener != null) {
			DrawerOpener.Click += (sender, e) => DrawerOpenerClicked.SafeInvoke(sender, e);
		}

		// ConnectionState.Instance outlives this view, so these handlers are removed in Dispose
		// under the same null checks. A dispenser or Bluetooth object that is missing here gets no
		// subscription.
		if (ConnectionState.Instance.AidDispenser != null)
		{
			ConnectionState.Instance.AidDispenser.BatteryLevelChanged += HandleBatteryLevelChanged;
			ConnectionState.Instance.AidDispenser.NewAidDiscovered += ActionBarHandleNewAidDiscovered;
			ConnectionState.Instance.AidDispenser.AidDisconnected += HandleAidDisconnected;
		}
		if (ConnectionState.Instance.Bluetooth != null) {
			ConnectionState.Instance.Bluetooth.ManufacturerChanged += HandleManufacturerChanged;
		}

		// The handler ignores its event args, so null is passed to load the current levels once at
		// startup.
		HandleBatteryLevelChanged (this, null);
		UpdateConnectionStatusIcon ();
		SetLogo();
	}

	void HandleManufacturerChanged (object sender, StringCharacteristicEventArgs e)
	{
		SetLogo (e.Value);
	}

	void HandleAidDisconnected (object sender, SideEventArgs e)
	{
		UpdateConnectionStatusIcon ();
		// Connection icons are recomputed first, then the side that dropped shows a battery level
		// of 0.
		SetBatteryLevel (e.Side, 0);
	}

	void ActionBarHandleNewAidDiscovered(object sender, SideEventArgs e)
	{
		// Nothing changes when no side is active or demo mode is on; in demo mode SetLogo keeps
		// the badges removed.
		if (ConnectionState.Instance.AidDispenser.ActiveSide == FittingSide.None || PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey))
			return;

		// oppositeSide is Left whenever a left aid object exists and Right otherwise; that aid's
		// OtherID decides between the paired and single branches below.
		var oppositeSide = ConnectionState.Instance.AidDispenser.LeftAid != null ? FittingSide.Left : FittingSide.Right;
		//If we've received the other side's info, that means they are connected and both sides should show connection status.
        if (ConnectionState.Instance.AidDispenser.GetAid(oppositeSide).OtherID != String.Empty)
        {
            // Paired case: each badge is marked connected only if its aid object exists, and both
            // are made visible.
            SetDefaultBatteryLevel();
            _leftStatus.SetConnectionStatus(ConnectionState.Instance.AidDispenser.LeftAid != null);
            _rightStatus.SetConnectionStatus(ConnectionState.Instance.AidDispenser.RightAid != null);
            _leftStatus.SetVisible();
            _rightStatus.SetVisible();
        }
        else
        {
            //If we've received one side's info AND that side's other side id is empty, then we're just connecting one side.
			if (oppositeSide == FittingSide.Left)
			{
				_rightStatus.SetInvisibleRemove();
				_leftStatus.SetConnectionStatus(true);
				_leftStatus.SetVisible();
            }
            else
            {
                _leftStatus.SetInvisibleRemove();
                _rightStatus.SetConnectionStatus(true);
                _rightStatus.SetVisible();
            }
        }
	}

	/// <summary>
	/// Each active side gets its level and an accessibility description. The level is multiplied by
	/// 10 for the text, so a level of 7 reads as 70. A formatting failure is logged and does not
	/// stop the other side; right is handled before left.
	/// </summary>
	void HandleBatteryLevelChanged (object sender, IntCharacteristicEventArgs e)
	{
		if (ConnectionState.Instance.AidDispenser == null)
			return;
		if (ConnectionState.Instance.AidDispenser.ActiveSide.IsSideIncluded (FittingSide.Right)) {
			SetBatteryLevel (Side.Right, ConnectionState.Instance.AidDispenser.RightAid.SafeGetBatteryLevel ());
			var batteryPercentageRight = 10 * ConnectionState.Instance.AidDispenser.RightAid.SafeGetBatteryLevel ();
			try {
				_rightStatus.ContentDescription = string.Format (StringProvider.GetString ("right_battery_level"), batteryPercentageRight);
			} 
			catch (Exception ex) {
				Logger.Debug (ex.Message + ex.StackTrace);
			}
		}
		if (ConnectionState.Instance.AidDispenser.ActiveSide.IsSideIncluded (FittingSide.Left)) {
			//we might have just connected one side and already know it's battery level
			SetBatteryLevel (Side.Left, ConnectionState.Instance.AidDispenser.LeftAid.SafeGetBatteryLevel ());

			var batteryPercentageLeft = 10 * ConnectionState.Instance.AidDispenser.LeftAid.SafeGetBatteryLevel ();
			try {
				_leftStatus.ContentDescription = string.Format (StringProvider.GetString ("left_battery_level"), batteryPercentageLeft);
			} 
			catch (Exception ex) {
				Logger.Debug (ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// Pushes the current level for whichever aid objects exist and leaves the other badge as it
	/// was.
	/// </summary>
	void SetDefaultBatteryLevel ()
	{
		if (ConnectionState.Instance.AidDispenser.LeftAid != null)
			SetBatteryLevel (Side.Left, ConnectionState.Instance.AidDispenser.LeftAid.SafeGetBatteryLevel ());
		if (ConnectionState.Instance.AidDispenser.RightAid != null)
			SetBatteryLevel (Side.Right, ConnectionState.Instance.AidDispenser.RightAid.SafeGetBatteryLevel ());
	}

	/// <summary>
	/// Any side other than Left goes to the right badge.
	/// </summary>
	void SetBatteryLevel (Side side, int level)
	{
		if (side == Side.Left)
            LeftStatus.SetBatteryLevel(level);
		else 
            RightStatus.SetBatteryLevel (level);
	}

	/// <summary>
	/// Mirrors the subscriptions made in Initialize so the singleton's events stop calling into
	/// this view.
	/// </summary>
	protected override void Dispose (bool disposing)
	{
		base.Dispose (disposing);

		if (ConnectionState.Instance.AidDispenser != null)
		{
			ConnectionState.Instance.AidDispenser.BatteryLevelChanged -= HandleBatteryLevelChanged;
			ConnectionState.Instance.AidDispenser.NewAidDiscovered -= ActionBarHandleNewAidDiscovered;
			ConnectionState.Instance.AidDispenser.AidDisconnected -= HandleAidDisconnected;
		}
		if (ConnectionState.Instance.Bluetooth != null) {
			ConnectionState.Instance.Bluetooth.ManufacturerChanged -= HandleManufacturerChanged;
		}
	}

	void HandleTapped (object sender, EventArgs e)
    {
		RefreshBluetoothIfNecessary ();
	}

	void RefreshBluetoothIfNecessary ()
    {
		if (!CanRefreshBluetooth())
			return;

		ConnectionState.Instance.Bluetooth.Refresh ();
	}

	/// <summary>
	/// False in demo mode or when there is no dispenser. Otherwise a refresh is allowed unless
	/// ActiveSide already equals DisplaySide; for example, a bilateral display with only the left
	/// aid active allows one.
	/// </summary>
	bool CanRefreshBluetooth()
    {
		if (PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey) || ConnectionState.Instance.AidDispenser == null)
			return false;

		var bothSidesConnected = ConnectionState.Instance.AidDispenser.ActiveSide == ConnectionState.Instance.DisplaySide;
		return !bothSidesConnected;
	}

	/// <summary>
	/// Connected flags come from ActiveSide and visibility from DisplaySide: bilateral shows both
	/// badges, a single side shows that badge and removes the other, and any other value uses
	/// SetInvisibleStay on both instead of removing them.
	/// </summary>
	void UpdateConnectionStatusIcon(){
		if (ConnectionState.Instance.AidDispenser == null)
			return;

		RightStatus.SetConnectionStatus (ConnectionState.Instance.AidDispenser.ActiveSide.IsSideIncluded (FittingSide.Right));
		LeftStatus.SetConnectionStatus (ConnectionState.Instance.AidDispenser.ActiveSide.IsSideIncluded (FittingSide.Left));

		if (ConnectionState.Instance.DisplaySide == FittingSide.Bilateral) {
			_leftStatus.SetVisible ();
			_rightStatus.SetVisible ();
        } 
        else if (ConnectionState.Instance.DisplaySide == FittingSide.Left) {
            _leftStatus.SetVisible();
            _rightStatus.SetInvisibleRemove ();
        } 
        else if (ConnectionState.Instance.DisplaySide == FittingSide.Right){
            _rightStatus.SetVisible ();
            _leftStatus.SetInvisibleRemove ();
        } else {
            _leftStatus.SetInvisibleStay ();
            _rightStatus.SetInvisibleStay ();
        }
    }

	//manufacturer may be set by the aid dispenser already or should be set when connecting to a new aid
	void SetLogo(string manufacturerName = null)
    {
		// Without a dispenser, the logo and demo label are left as they are.
		if (ConnectionState.Instance.AidDispenser == null)
			return;
      
		if (PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey)) {
			if (_logo != null)
				_logo.SetInvisibleRemove ();

			if (_demoModeTextview != null)
				_demoModeTextview.SetVisible ();
			
			//Remove connection icons because we don't want them in demo mode.
			_leftStatus.SetInvisibleRemove ();
			_rightStatus.SetInvisibleRemove ();
			
			return;
		}
		//Show demo mode logo invisible/removed
		if (_demoModeTextview != null)
			_demoModeTextview.SetInvisibleRemove ();

		//if we are not connected use default method to get manufacturer
		string aManufacturerName;
		// A non-empty name from the manufacturer event is used first; a null or empty one falls
		// back to AndroidUtils.GetManufacturersName.
		if (!string.IsNullOrEmpty (manufacturerName))
			aManufacturerName = manufacturerName;
		else
			aManufacturerName = AndroidUtils.GetManufacturersName(ConnectionState.Instance.AidDispenser);

		//if we have not reset the app manufactures name and we have a name from our imageHelpers class
		if (string.IsNullOrEmpty (ConnectionState.Instance.AppManufacturerName) && !string.IsNullOrEmpty (aManufacturerName))
			ConnectionState.Instance.AppManufacturerName = aManufacturerName;

		//get the image within our imageHelpers class
		var drawable = LogoImageHelper.GetLogoResourceForManufacturer (ConnectionState.Instance.AppManufacturerName);

		// AppManufacturerName is filled only while it is empty, so the first known name keeps
		// deciding the logo: once it is set to A, a later event carrying B still shows the logo
		// for A. A resource id of 0 or less clears the image.
		if (_logo != null)
        {
            if (drawable > 0)
                _logo.SetImageResource(drawable);
            else
                _logo.SetImageDrawable(null);
        }  
	}

    /// <summary>
    /// Hiding uses SetInvisibleStay, the same call used on both badges when no display side
    /// matches.
    /// </summary>
    public void SetHelpIconVisible(bool visible)
    {
        if (visible)
            _helpButton.SetVisible();
        else
            _helpButton.SetInvisibleStay();
    }

    /// <summary>
    /// Both badges are exposed as IConnectionStatus, and SetBatteryLevel and
    /// UpdateConnectionStatusIcon reach them through these properties.
    /// </summary>
    public IConnectionStatus LeftStatus
    {
        get { return _leftStatus; }
    }

    public IConnectionStatus RightStatus
    {
        get { return _rightStatus; }
    }
}
}
