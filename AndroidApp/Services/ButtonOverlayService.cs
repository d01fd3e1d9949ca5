/*
 * Floats a draggable button over other apps through the window manager and, when the button is
 * tapped, opens the help or the setup screen and then stops itself. OnCreate builds the button and
 * adds it to the window. OnStartCommand, which runs after OnCreate, records which screen a tap
 * should open. OnTouch moves the window while the finger drags and treats a release close to the
 * press point as a tap. OnDestroy removes the view, so StopSelf after a tap also takes the button
 * off screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Interop;
using AndroidApp.Activities;

namespace AndroidApp.Services
{
	/// <summary>
	/// Started service only: OnBind returns null, so clients cannot bind to it.
	/// </summary>
	[Service]
	public class ButtonOverlayService : Service, View.IOnTouchListener
	{
		private IWindowManager windowManager;
		private WindowManagerLayoutParams parms;
		private Button button;
		private int _xDelta;
		private int _yDelta;
		private string _incomingAction;

		/// <summary>
		/// Intent extra key whose value is compared with EXTRA_SETUP or EXTRA_CONNECTIONHELP to
		/// choose the screen a tap opens.
		/// </summary>
		public const string EXTRA_KEY = "com.zenrovio.xf.android.services.buttonoverlay.destinationkey";
		public const string EXTRA_SETUP = "setup";
		public const string EXTRA_CONNECTIONHELP = "connhelp";

		private int initialX;
		private int initialY;
		private float initialTouchX;
		private float initialTouchY;

		public static void StopService(Context context)
		{
			context.StopService (new Intent (context, typeof(ButtonOverlayService)));
		}

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		/// <summary>
		/// The intent can be null when the system restarts the service. In that case the last
		/// recorded action is kept, which is null on a fresh instance.
		/// </summary>
		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			if (intent != null)
				_incomingAction = intent.GetStringExtra (EXTRA_KEY);

			return base.OnStartCommand (intent, flags, startId);
		}

		public override void OnCreate()
		{
			base.OnCreate ();
		
			windowManager = GetSystemService (WindowService).JavaCast<IWindowManager> ();
		
			button = new Button (this);
			button.SetBackgroundResource (Resource.Drawable.green_round_button);
			button.SetTextColor (Application.Context.Resources.GetColor (Resource.Color.whitePure));
			button.Text = string.Format (GetString (Resource.String.proximity_off_band_label), ((GlobalApplication)Application.Context).AppInfo.Title);

			button.Click += HandleClick;

			// Sized to wrap the button. NotFocusable lets key input pass to whatever is
			// underneath, and Translucent keeps the rounded background's transparency.
			parms = new WindowManagerLayoutParams (
				WindowManagerLayoutParams.WrapContent,
				WindowManagerLayoutParams.WrapContent,
				WindowManagerTypes.Phone,   
				WindowManagerFlags.NotFocusable,    
				Format.Translucent);     

			parms.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
			parms.X = 0;
			// With Bottom gravity, Y is the distance up from the bottom edge, so the button starts
			// 300 px above it.
			parms.Y = 300;

			button.SetOnTouchListener (this);

			windowManager.AddView (button, parms);
		}

		void HandleClick (object sender, EventArgs e)
		{
			HandleClick ();
		}

		void HandleClick ()
		{
			Intent launchIntent = null;

			if (_incomingAction == EXTRA_CONNECTIONHELP) {
				launchIntent = new Intent (Application.Context, typeof (SwipeableHelpActivity));	
			} else if (_incomingAction == EXTRA_SETUP) {
				launchIntent = new Intent (Application.Context, typeof (SetupActivity));
			} else {
				// A restart with no intent names no screen: the button only goes away.
				StopSelf ();
				return;
			}
			
			launchIntent.SetFlags (ActivityFlags.NewTask |
			ActivityFlags.ClearTop);

			StartActivity (launchIntent);

			StopSelf ();
		}

		public override void OnDestroy()
		{
			base.OnDestroy ();
			if (button != null)
				windowManager.RemoveView (button);
		}

		public bool OnTouch(View view, MotionEvent e)
		{
			switch (e.Action)
			{
			case MotionEventActions.Down:
				initialX = parms.X;
				initialY = parms.Y;
				initialTouchX = e.RawX;
				initialTouchY = e.RawY;
				return true;
			case MotionEventActions.Up:
				// A release counts as a tap only when neither axis moved more than 5 px from the
				// press point.
				if (!HasMoved ((int) initialTouchX, (int) e.RawX) && !HasMoved ((int) initialTouchY, (int) e.RawY)) {
					HandleClick ();
				}
				return true;
			case MotionEventActions.Move:
				parms.X = initialX + (int)(e.RawX - initialTouchX);
				// Y is subtracted because it grows upward from the bottom edge. A finger dragged
				// 50 px down from Y 300 leaves Y at 250.
				parms.Y = initialY - (int)(e.RawY - initialTouchY);
				windowManager.UpdateViewLayout(button, parms);
				return true;
			}

			return false;
		}

		private bool HasMoved (int lastX, int xNow)
		{
			// The comparison is strict: a press at 100 and a release at 105 still counts as not
			// moved.
			return Math.Abs (lastX - xNow) > 5;
		}

	}
}
