/*
 * Shows a coachmark sequence on Android as a full-screen activity with one swipeable page per
 * scene. AndroidCoachmarkFactory serializes the Sequence and PagingOptions to JSON. It then either
 * starts CoachmarkActivity with that JSON or sends it as a refresh broadcast. Dismissal is
 * requested by broadcast, and a static flag covers a dismiss that arrives before the activity
 * exists. The activity deserializes the payload and builds a ViewPager whose adapter asks
 * ElementFactory to turn each scene's elements into positioned views. Single taps advance one
 * page, and a tap on the last page finishes the activity.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Coachmarks.Core.Abstract;
using Java.Lang;
using System;
using System.Linq;
using Coachmarks.Core;
using Coachmarks.Core.UI;
using Newtonsoft.Json;
using static Android.Views.View;
using Newtonsoft.Json.Converters;
using Coachmarks.Google;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Coachmarks.Android
{
    /// <summary>
    /// Uses the given activity to send broadcasts and to start CoachmarkActivity, and relays the
    /// completion receiver's event as Dismissed.
    /// </summary>
    public class AndroidCoachmarkFactory : ICoachmarksFactory
    {
        private global::Android.App.Activity _activity;
        /// <summary>
        /// Extra keys shared with CoachmarkActivity: KEY_DATA carries the JSON payload, and
        /// KEY_DATA_ACTIONDISMISS holds an intent action that the activity broadcasts after it
        /// finishes.
        /// </summary>
        public const string KEY_DATA = "com.zenrovio.coachmarks.sequencedata";
        public const string KEY_DATA_ACTIONDISMISS = "com.zenrovio.coachmarks.actiondismiss";
	    public const string ACTION_DISMISSED = "com.zenrovio.coachmarks.dismissed";

        CoachmarksDismissCompletedBroadcastReceiver _dismissedCompletedListener;
          
        public AndroidCoachmarkFactory(global::Android.App.Activity activity)
        {
            _activity = activity;
            _dismissedCompletedListener = new CoachmarksDismissCompletedBroadcastReceiver();
            // The receiver's DismissCompleted is raised again as this factory's Dismissed, with
            // the factory as sender.
            _dismissedCompletedListener.DismissCompleted += (sender, e) =>
            {
                Dismissed?.Invoke(this, EventArgs.Empty); 
            };
        }
        /// <summary>
        /// Static because the activity holds no reference to the factory and reads the flag in
        /// OnCreate; Dismiss sets it, and Create and the activity clear it.
        /// </summary>
        public static bool PENDING_CLOSE = false;
        public void Dismiss()
        {
            // Set before broadcasting because the activity's receiver is registered only in
            // OnCreate; an activity created after this call sees the flag and finishes instead.
            PENDING_CLOSE = true;
            var intent = new Intent("com.zenrovio.coachmarks.dismiss");
            _activity.SendBroadcast(intent);
        }

        public void Refresh(Sequence sequence, PagingOptions pagingOptions = null, string executeOnDimiss = null)
        {
            // TypeNameHandling.Objects writes type names into the JSON so that Scene.Elements, a
            // list of the IElement interface, can be read back as the concrete element types;
            // SetupViewPager uses the same setting.
            string json = JsonConvert.SerializeObject(new DataPassingWrapper() { Sequence = sequence, PagingOptions = pagingOptions }, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects
            });
            var intent = new Intent("com.zenrovio.coachmarks.refresh");
            var extras = new Bundle();
            extras.PutString(KEY_DATA, json);

            if (executeOnDimiss != null)
                extras.PutString(KEY_DATA_ACTIONDISMISS, executeOnDimiss);

            intent.PutExtras(extras);
            _activity.SendBroadcast(intent);
        }

        public void Create(Sequence sequence, PagingOptions pagingOptions = default(PagingOptions), string executeOnDimiss = default(string), long sleepTimeInMillis = 0)
        {
            // Blocks the calling thread before anything else is done; with the default of 0 there
            // is no delay.
            Java.Lang.Thread.Sleep(sleepTimeInMillis);
            // Cleared so that a Dismiss from an earlier sequence does not make the new activity
            // finish in OnCreate.
            PENDING_CLOSE = false;
            // A null sequence, or a scene list that is null or empty, is rejected before any
            // intent is built.
            if (sequence == null || sequence.Scences.IsListNullOrEmpty())
                throw new IllegalArgumentException("sequence must be valid and contain scences");

            
            string json = JsonConvert.SerializeObject(new DataPassingWrapper() { Sequence = sequence, PagingOptions = pagingOptions }, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects
            });
            var intent = new Intent(_activity, typeof(CoachmarkActivity));
            var extras = new Bundle();
            extras.PutString(KEY_DATA, json);

			// default(string) is null, so the extra is added only when an action was supplied; the
			// activity broadcasts that action once it finishes.
			if (executeOnDimiss != default(string))
				extras.PutString(KEY_DATA_ACTIONDISMISS, executeOnDimiss);

            intent.PutExtras(extras);
            _activity.StartActivity(intent);
        }

        public void HandleActivityDestroyed()
        {
            _dismissedCompletedListener.HandleDestroyed();
        }
        
        /// <summary>
        /// Only clears the activity reference; the receiver and the Dismissed subscriptions stay as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            _activity = null;
        }

        public event EventHandler Dismissed;
    }

    /// <summary>
    /// Hosts the pages, takes dismiss and refresh requests by broadcast, turns taps into page
    /// advances and turns back presses into page returns.
    /// </summary>
    [global::Android.App.Activity(Theme = "@style/Theme.Transparent")]
    class CoachmarkActivity : global::Android.App.Activity, IOnTouchListener
    {
        ViewPager mPager;
        PagerAdapter mPagerAdapter;

        /// <summary>
        /// Holds the scene count of the last payload loaded; HandleViewClick compares the current
        /// index with _numPages - 1 to detect the last page.
        /// </summary>
        int _numPages = 0;

        CoachmarksBroadcastReceiver _dismissListener;

        TapListener _tapListener;
        GestureDetectorCompat _gestureDetector;
        /// <summary>
        /// Intent action broadcast after Finish; when it is null, nothing is sent.
        /// </summary>
        string _executeOnDismiss;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _dismissListener = new CoachmarksBroadcastReceiver();
            _dismissListener.Dismiss += (sender, e) =>
                {
                    Dismiss();
                };
            _dismissListener.Refresh += RefreshCoachmarks;

            // The handlers are attached before Register, so a broadcast that arrives right after
            // registration is handled; OnDestroy unregisters the receiver.
            _dismissListener.Register();

            // Handles a Dismiss issued after Create but before this activity existed: the flag is
            // consumed and Finish is called. Finish only schedules the close, so the setup below
            // still runs.
            if (AndroidCoachmarkFactory.PENDING_CLOSE)
            {
                AndroidCoachmarkFactory.PENDING_CLOSE = false;
                Finish();
            }
            SetContentView(Resource.Layout.CoachmarkActivityLayout);

            mPager = FindViewById<ViewPager>(Resource.Id.pager);

            // With no extras, no pages are built and no tap handling is wired up.
            var extras = Intent.Extras;
            if (extras == null)
                return;

            SetupViewPager(extras.GetString(AndroidCoachmarkFactory.KEY_DATA));
            _executeOnDismiss = extras.GetString(AndroidCoachmarkFactory.KEY_DATA_ACTIONDISMISS);

        }

        /// <summary>
        /// Runs from OnCreate and again on every refresh. Each call replaces the adapter, the tap
        /// listener and the gesture detector, and recomputes _numPages, so nothing from the
        /// previous payload is kept.
        /// </summary>
        private void SetupViewPager(string json)
        {
            var dataObj = JsonConvert.DeserializeObject<DataPassingWrapper>(json, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects
            });

            // The status bar height is read once per setup and passed down, so every element's top
            // margin is reduced by the same pixel amount.
            mPagerAdapter = new ScreenSlidePagerAdapter(this, dataObj.Sequence, GetStatusBarHeight());
            _numPages = dataObj.Sequence.Scences.Count;
            mPager.Adapter = mPagerAdapter;

            _tapListener = new TapListener();
            _tapListener.Clicked += (sender, e) =>
            {
                HandleViewClick();
            };
            _gestureDetector = new GestureDetectorCompat(this, _tapListener);
            // Touches on the pager go to OnTouch, which feeds the gesture detector; only single
            // taps reach HandleViewClick.
            mPager.SetOnTouchListener(this);

            var indicator = FindViewById<DK.Ostebaronen.Droid.ViewPagerIndicator.UnderlinePageIndicator>(Resource.Id.indicator);
            // The page indicator is linked and tinted only when PagingOptions were supplied;
            // otherwise Gone removes it from the layout.
            if (dataObj.PagingOptions != null)
            {
                indicator.SetViewPager(mPager);
                indicator.SelectedColor = dataObj.PagingOptions.PagingColor.ConvertToAndroid();
                indicator.MakeBackgroundTransparent();
                indicator.Fades = false;
            }
            else
            {
                indicator.Visibility = ViewStates.Gone; 
            }
        }


        /// <summary>
        /// Finish and the _executeOnDismiss broadcast are posted with RunOnUiThread. The completion
        /// broadcast is sent only when alert is true, and it goes out directly from the calling
        /// thread. Only the tap on the last page passes true; a dismiss requested through the
        /// factory uses the default false.
        /// </summary>
        void Dismiss(bool alert = false)
        {
            RunOnUiThread(new Action(() => { 
                Finish();

                if (_executeOnDismiss != null)
                {
                    SendBroadcast(new Intent(_executeOnDismiss));
                }
            }));


            if (alert)
            {
                var intentStatus = new Intent("com.zenrovio.coachmarks.dismisscompleted");
            
                SendBroadcast(intentStatus);
            }
        }
       
        /// <summary>
        /// Saves the page index, rebuilds from the new JSON, then restores the index, so a refresh
        /// while on page 2 leaves the pager on page 2 rather than page 0.
        /// </summary>
        private void RefreshCoachmarks(object sender, StringEventArgs e)
        {
            var tempPos = mPager.CurrentItem;
            SetupViewPager(e.StringArg);
            mPager.CurrentItem = tempPos;
        }

        private void HandleViewClick()
        {
            RunOnUiThread(new Action(() =>
            {
                // Example: with 3 scenes the pages are 0 to 2; a tap on page 1 animates to page 2,
                // and a tap on page 2 dismisses and sends the completion broadcast.
                if (this.mPager.CurrentItem == _numPages - 1)
                {
                    Dismiss(true);
                }
                else
                {
                    this.mPager.SetCurrentItem(this.mPager.CurrentItem + 1, true);

                }

            }));
        }

        /// <summary>
        /// Returns false so the touch is not consumed and the ViewPager still handles swipes; the
        /// detector only observes the events.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            _gestureDetector.OnTouchEvent(e);
            return false;
        }
        /// <summary>
        /// On the first page, back works as usual and closes the activity without either dismiss
        /// broadcast; on any later page it animates one page back.
        /// </summary>
        public override void OnBackPressed()
        {
            if (this.mPager.CurrentItem == 0)
            {
                base.OnBackPressed();
            }
            else
            {
                this.mPager.SetCurrentItem(this.mPager.CurrentItem - 1, true);
            }
        }

        /// <summary>
        /// Looks up the platform status_bar_height dimension by name; GetIdentifier returns 0 when
        /// the name is not found, and the height then stays 0.
        /// </summary>
        int GetStatusBarHeight()
        {
            int result = 0;
            int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                result = Resources.GetDimensionPixelSize(resourceId);
            }
            return result;
        }

        /// <summary>
        /// The null-conditional covers a destroy that happens without a receiver having been
        /// created.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            _dismissListener?.Unregister();
        }
    }

    /// <summary>
    /// Builds each page on demand from the scene at that index; the returned view serves both as
    /// the page and as its key, which IsViewFromObject relies on.
    /// </summary>
    class ScreenSlidePagerAdapter : PagerAdapter
    {
        private global::Android.App.Activity _context;
        private Sequence _sequence;
        private int _statusBarHeight;
        public ScreenSlidePagerAdapter(global::Android.App.Activity context, Sequence sequence, int statusBarHeight)
        {
            _context = context;
            _sequence = sequence;
            _statusBarHeight = statusBarHeight;

        }
        public override int Count => _sequence.Scences.Count;

        /// <summary>
        /// By the PagerAdapter contract, the page must be added to the container here, because the
        /// pager does not add it.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(View container, int position)
        {

            var scene = ElementFactory.CreateScene(_context, _sequence.Scences.ElementAt(position), _sequence.Frame, _statusBarHeight);

            ((ViewGroup)container).AddView(scene);
            return scene;
        }
        public override void DestroyItem(View container, int position, Java.Lang.Object @object)
        {
            ((ViewGroup)container).RemoveView((View)@object);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        /// <summary>
        /// PositionNone tells the pager that every page is gone on a data set change, so pages are
        /// rebuilt instead of reused.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            return PagerAdapter.PositionNone;
        }
    }


    /// <summary>
    /// Raises Clicked on a single tap-up; returning true tells the detector the tap was handled.
    /// </summary>
    public class TapListener : global::Android.Views.GestureDetector.SimpleOnGestureListener
    {
        public override bool OnSingleTapUp(MotionEvent e)
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public event EventHandler Clicked;
    }



    /// <summary>
    /// Turns core elements into Android views. Each view is sized by measuring it, then placed with
    /// left and top margins built from its ElementPosition, the sequence frame's X and Y, its
    /// offsets and the status bar height.
    /// </summary>
    static class ElementFactory
    {
        internal static global::Android.Views.View CreateScene(global::Android.App.Activity activity, Scene scene, Rectangle frame, int statusBarHeight)
        {

            var relativeLayout = new RelativeLayout(activity);
            relativeLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            relativeLayout.MakeBackgroundTransparent();
            // Children of a RelativeLayout draw in insertion order, so later elements are drawn
            // over earlier ones.
            foreach (var element in scene.Elements)
            {

                relativeLayout.AddView(CreateView(activity, frame, element, statusBarHeight));

            }
            return relativeLayout;
        }

        static global::Android.Views.View CreateView(global::Android.App.Activity activity, Rectangle frame, IElement element, int statusBarHeight)
        {

            // Patterns are tried in the order ILabel, IGraphic, IMultiStringLabel, so an element
            // that implements more than one is built by the first match; any other element gives
            // null.
            switch (element)
            {
                case ILabel itemAsELabel: return CreateLabel(activity, itemAsELabel, frame, statusBarHeight);
                case IGraphic itemAsEImage: return CreateImage(activity, itemAsEImage, frame, statusBarHeight);
                case IMultiStringLabel elementFromView: return CreateViewFromLayout(activity, elementFromView, frame, statusBarHeight);
                default: return null;
            }
        }

        /// <summary>
        /// Each text element becomes a TextView, stacked vertically in list order, with its own
        /// color, size in dip and optional bold.
        /// </summary>
        static global::Android.Views.View CreateViewFromLayout(global::Android.App.Activity activity, IMultiStringLabel elementFromView, Rectangle frame, int statusBarHeight)
        {
            var linearLayout = new LinearLayout(activity);
            linearLayout.Orientation = Orientation.Vertical;


            foreach (var textElement in elementFromView.textElements)
            {
                var textview = new TextView(activity);
                textview.Text = textElement.Text;
                textview.SetTextColor(textElement.Options.Color.ConvertToAndroid());
                textview.SetTextSize(global::Android.Util.ComplexUnitType.Dip, textElement.Options.FontSize);
                if (textElement.Options.Bolded)
                    textview.SetTypeface(textview.Typeface, TypefaceStyle.Bold);
                linearLayout.AddView(textview);
            }
            if (elementFromView.BackgroundOptions != null)
            {
                // The 32-pixel padding on each side is applied only when there is a background,
                // and it counts toward the measured size used for placement.
                linearLayout.SetPadding(32, 32, 32, 32);
                linearLayout.SetBackgroundDrawable(GetBackgroundDrawable(elementFromView.BackgroundOptions.Color.ConvertToAndroid(), elementFromView.BackgroundOptions.CornerRadius.HasValue ? elementFromView.BackgroundOptions.CornerRadius.Value : 0));

            }
            // Text wraps within 80 percent of the frame width: a 1000-pixel frame gives a maxWidth
            // of 800.
            int maxWidth = (int)(frame.Width * 0.8);
            var sizeOfView = CalculateTextViewSize(linearLayout, maxWidth);
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams((int)sizeOfView.Width, (int)sizeOfView.Height);
            var coordsFromPosition = CalculateCoordinates(elementFromView, sizeOfView);
            // Each part is truncated to int separately. Example: anchor (85, 240), frame origin
            // (0, 0), left offset 0, top offset 10 and status bar 60 give LeftMargin 85 and
            // TopMargin 240 + 10 - 60 = 190.
            layoutParams.LeftMargin = (int)coordsFromPosition.X + (int)frame.X + elementFromView.Position.LeftOffset;

            layoutParams.TopMargin = (int)coordsFromPosition.Y + (int)frame.Y + elementFromView.Position.TopOffset - statusBarHeight;


            linearLayout.LayoutParameters = layoutParams;
            return linearLayout;
        }

        /// <summary>
        /// Measures and places a single TextView the same way as CreateViewFromLayout. TextOptions
        /// must be set, because its Color and FontSize are read unconditionally.
        /// </summary>
        static TextView CreateLabel(global::Android.App.Activity activity, ILabel label, Rectangle frame, int statusBarHeight)
        {
            var textview = new TextView(activity);
            textview.SetTextColor(label.TextOptions.Color.ConvertToAndroid());
            textview.SetTextSize(global::Android.Util.ComplexUnitType.Dip, label.TextOptions.FontSize);

            textview.Text = label.Text;
            if (label.BackgroundOptions != null)
            {
                textview.SetPadding(32, 32, 32, 32);
                textview.SetBackgroundDrawable(GetBackgroundDrawable(label.BackgroundOptions.Color.ConvertToAndroid(), label.BackgroundOptions.CornerRadius.HasValue ? label.BackgroundOptions.CornerRadius.Value : 0));

            }
            int maxWidth = (int)(frame.Width * 0.8);
            var sizeOfView = CalculateTextViewSize(textview, maxWidth);
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams((int)sizeOfView.Width, (int)sizeOfView.Height);
            var coordsFromPosition = CalculateCoordinatesTextView(label, textview, sizeOfView);
            layoutParams.LeftMargin = (int)coordsFromPosition.X + (int)frame.X + label.Position.LeftOffset;

            layoutParams.TopMargin = (int)coordsFromPosition.Y + (int)frame.Y + label.Position.TopOffset - statusBarHeight;


            textview.LayoutParameters = layoutParams;
            return textview;
        }

        /// <summary>
        /// Filepath is parsed as a drawable resource id; a value that is not an integer makes
        /// int.Parse throw a FormatException.
        /// </summary>
        static ImageView CreateImage(global::Android.App.Activity activity, IGraphic graphic, Rectangle frame, int statusBarHeight)
        {
            var imageView = new ImageView(activity);

            imageView.SetImageResource(int.Parse(graphic.Filepath));

            // The image keeps its wrapped size; the size used for placement comes from the
            // unconstrained Measure in CalculateCoordinatesImage.
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            var sizeOfView = CalculateCoordinatesImage(graphic, imageView);

            layoutParams.LeftMargin = (int)sizeOfView.X + (int)frame.X + graphic.Position.LeftOffset;
            layoutParams.TopMargin = (int)sizeOfView.Y + (int)frame.Y + graphic.Position.TopOffset - statusBarHeight;

            imageView.LayoutParameters = layoutParams;

            // Rotation is applied after the margins are computed, so the image is placed by its
            // unrotated bounds and then turned about its pivot, which by default is the view's
            // center.
            imageView.Rotation = graphic.Rotation;

            return imageView;
        }

        static Core.Point CalculateCoordinatesImage(IGraphic graphic, ImageView imageView)
        {
            // A spec of 0 means mode UNSPECIFIED with size 0, so the measured size is the
            // drawable's intrinsic size.
            imageView.Measure(0, 0);
            var sizeOfView = new Size(imageView.MeasuredWidth, imageView.MeasuredHeight);
            return CalculateCoordinates(graphic, sizeOfView);

        }

        static Core.Point CalculateCoordinatesTextView(ILabel label, TextView textview, Size size)
        {
            return CalculateCoordinates(label, size);

        }

        /// <summary>
        /// Returns the view's top-left corner so that the view sits against the chosen side of
        /// RelativeParent, centered along that side. Example with RelativeParent (100, 200, 50, 40)
        /// and an 80 x 30 view: Below gives (85, 240), Above (85, 170), ToLeft (20, 205), ToRight
        /// (150, 205), Center (85, 205) and BelowCenter (85, 220).
        /// </summary>
        static Core.Point CalculateCoordinates(IElement element, Size sizeOfView)
        {
            switch (element.Position.RelativeLocation)
            {
                case RelativeLocation.Below:
                    return new Core.Point(element.Position.RelativeParent.GetCenterBottom().X - sizeOfView.Width / 2, element.Position.RelativeParent.GetCenterBottom().Y);
                case RelativeLocation.Above:
                    return new Core.Point(element.Position.RelativeParent.GetCenterTop().X - sizeOfView.Width / 2, element.Position.RelativeParent.GetCenterTop().Y - sizeOfView.Height);
                case RelativeLocation.ToLeft:
                    return new Core.Point(element.Position.RelativeParent.GetCenterLeft().X - sizeOfView.Width, element.Position.RelativeParent.GetCenterLeft().Y - sizeOfView.Height / 2);
                case RelativeLocation.ToRight:
                    return new Core.Point(element.Position.RelativeParent.GetCenterRight().X, element.Position.RelativeParent.GetCenterRight().Y - sizeOfView.Height / 2);
                case RelativeLocation.Center:
                    return new Core.Point(element.Position.RelativeParent.GetCenter().X - sizeOfView.Width / 2, element.Position.RelativeParent.GetCenter().Y - sizeOfView.Height / 2);
                case RelativeLocation.BelowCenter:
                    return new Core.Point(element.Position.RelativeParent.GetCenter().X - sizeOfView.Width / 2, element.Position.RelativeParent.GetCenter().Y);
                // Any other RelativeLocation value gives null.
                default:
                    return null;
            }

        }
        /// <summary>
        /// Measures only the glyph bounds of the text at the view's text size, ignoring padding,
        /// wrapping and line spacing.
        /// </summary>
        static Size CalculateTextViewSize(TextView text)
        {
            var rect = new global::Android.Graphics.Rect();
            var paint = new global::Android.Graphics.Paint() { TextSize = text.TextSize };
            paint.GetTextBounds(text.Text, 0, text.Text.Length, rect);
            return new Size(rect.Width(), rect.Height());
        }

        /// <summary>
        /// AT_MOST caps the width at deviceWidth, and UNSPECIFIED lets the height grow as wrapped
        /// text needs; the result includes padding.
        /// </summary>
        public static Size CalculateTextViewSize(LinearLayout linearLayout, int deviceWidth)
        {
            var widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(deviceWidth, MeasureSpecMode.AtMost);
            var heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            linearLayout.Measure(widthMeasureSpec, heightMeasureSpec);
            return new Size(linearLayout.MeasuredWidth, linearLayout.MeasuredHeight);
        }

        public static Size CalculateTextViewSize(TextView textView, int deviceWidth)
        {
            var widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(deviceWidth, MeasureSpecMode.AtMost);
            var heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            textView.Measure(widthMeasureSpec, heightMeasureSpec);
            return new Size(textView.MeasuredWidth, textView.MeasuredHeight);
        }
        
        /// <summary>
        /// Solid fill with rounded corners; the radius is in pixels, and 0 gives square corners.
        /// </summary>
        private static Drawable GetBackgroundDrawable(global::Android.Graphics.Color color, int cornerRadius)
        {
            var gd = new GradientDrawable();
            // Set corner radius
            gd.SetCornerRadius(cornerRadius);
            gd.SetColor(color);
            return gd;

        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Color.Rgb returns an opaque color with alpha 255.
        /// </summary>
        internal static global::Android.Graphics.Color ConvertToAndroid(this RGBColor color)
        {
            return global::Android.Graphics.Color.Rgb(color.R, color.G, color.B);
        }

        /// <summary>
        /// Returns the view's top-left corner in window coordinates, as filled in by
        /// GetLocationInWindow.
        /// </summary>
        internal static Core.Point GetLocation(this View view)
        {
            var location = new int[2];
            view.GetLocationInWindow(location);
            return new Core.Point(location[0], location[1]);

        }
        /// <summary>
        /// Adds up Left values along the parent chain until the parent is the root view. Example: a
        /// view at Left 10 inside a parent at Left 20, whose parent is the root, gives 30.
        /// </summary>
        static int GetRelativeLeft(this View myView)
        {
            if (myView.Parent == myView.RootView)
                return myView.Left;
            else
                return myView.Left + GetRelativeLeft((View)myView.Parent);
        }
        static int GetRelativeTop(this View myView)
        {
            if (myView.Parent == myView.RootView)
                return myView.Top;
            else
                return myView.Top + GetRelativeTop((View)myView.Parent);
        }

        /// <summary>
        /// Combines the root-relative left and top with the view's current size; before layout,
        /// Width and Height are 0.
        /// </summary>
        public static Core.Rectangle GetViewRectangle(this View view)
        {

            return new Core.Rectangle(GetRelativeLeft(view), GetRelativeTop(view), view.Width, view.Height);
        }

        /// <summary>
        /// Resolves the theme's actionBarSize attribute to pixels, or returns 0 when the theme does
        /// not resolve it.
        /// </summary>
        public static int GetActionBarHeight(global::Android.App.Activity activity)
        {
            var tv = new global::Android.Util.TypedValue();
            if (activity.Theme.ResolveAttribute(global::Android.Resource.Attribute.ActionBarSize, tv, true))
                return global::Android.Util.TypedValue.ComplexToDimensionPixelSize(tv.Data, activity.Resources.DisplayMetrics);
            return 0;
        }

        /// <summary>
        /// Sets the black color resource at alpha 45 out of 255, about 18 percent opaque, so the
        /// content behind stays visible through a dark tint.
        /// </summary>
        internal static void MakeBackgroundTransparent(this View view)
        {
            view.SetBackgroundResource(Resource.Color.black);
            view.Background.SetAlpha(45);
        }


    }

}
