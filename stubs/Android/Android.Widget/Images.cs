// Stands in for Android.Widget ImageView/ImageButton (they keep the drawable or resource they show),
// ProgressBar, SeekBar (progress, max and change events; a user move reports fromUser) and VideoView
// (keeps the video it is given; nothing plays).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			var src = (attrs as XmlAttributeSet)?.AndroidValue("src");
			if (src != null && src != "@null")
				Drawable = LayoutInflater.ParseDrawable(src);
		}
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public enum ScaleType { Matrix, FitXy, FitStart, FitCenter, FitEnd, Center, CenterCrop, CenterInside }

		public Drawable Drawable { get; private set; }
		public int ImageAlpha { get; set; } = 255;

		public virtual void SetImageResource(int resId) { Drawable = resId == 0 ? null : Context.Resources.GetDrawable(resId); }
		public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
		public virtual void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); }
		public void SetImageURI(Android.Net.Uri uri) { Drawable = uri == null ? null : new Drawable { ResourceName = uri.ToString() }; }
		/// <summary>
		/// Does nothing in this stub, unlike Android, which tints the shown drawable with the
		/// color; this overload and the next one.
		/// </summary>
		public void SetColorFilter(Color color) { }
		public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
		public void ClearColorFilter() { }
		/// <summary>
		/// The scale type is dropped in this stub, unlike Android, which keeps it and uses it to
		/// fit the drawable into the view.
		/// </summary>
		public void SetScaleType(ScaleType scaleType) { }
		/// <summary>
		/// Ignored in this stub, unlike Android, which resizes the view to the drawable's aspect
		/// ratio.
		/// </summary>
		public void SetAdjustViewBounds(bool adjustViewBounds) { }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
		protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class ProgressBar : View
	{
		int _progress;
		int _max = 100;

		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			var set = attrs as XmlAttributeSet;
			var v = set?.AndroidValue("max");
			if (v != null)
				_max = XmlAttributeSet.ParseInt(Android.Content.Res.Resources.Resolve(v));
			v = set?.AndroidValue("progress");
			if (v != null)
				_progress = Math.Max(0, Math.Min(_max, XmlAttributeSet.ParseInt(Android.Content.Res.Resources.Resolve(v))));
			v = set?.AndroidValue("indeterminate");
			if (v != null)
				Indeterminate = v == "true";
		}
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
		protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool Indeterminate { get; set; }
		public int SecondaryProgress { get; set; }
		// The theme's default drawables, as on Android.
		public Drawable ProgressDrawable { get; set; } = new Drawable();
		public Drawable IndeterminateDrawable { get; set; } = new Drawable();

		public virtual int Max
		{
			get { return _max; }
			set
			{
				_max = Math.Max(0, value);
				if (_progress > _max)
					SetProgress(_max, false);
			}
		}

		public virtual int Progress
		{
			get { return _progress; }
			set { SetProgress(value, false); }
		}

		public void IncrementProgressBy(int diff) { SetProgress(_progress + diff, false); }

		/// <summary>Clamps to 0..Max; a change is reported to subclasses with whether the user made it.</summary>
		internal void SetProgress(int progress, bool fromUser)
		{
			progress = Math.Max(0, Math.Min(_max, progress));
			if (progress == _progress)
				return;
			_progress = progress;
			OnProgressRefresh(progress, fromUser);
		}

		internal virtual void OnProgressRefresh(int progress, bool fromUser) { }
	}

	public abstract class AbsSeekBar : ProgressBar
	{
		protected AbsSeekBar(Context context) : base(context) { }
		protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AbsSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Drawable Thumb { get; set; } = new Drawable();
		public int ThumbOffset { get; set; }
		public void SetThumb(Drawable thumb) { Thumb = thumb; }
	}

	public class SeekBar : AbsSeekBar
	{
		IOnSeekBarChangeListener _listener;

		public SeekBar(Context context) : base(context) { }
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public interface IOnSeekBarChangeListener : IJavaObject
		{
			void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
			void OnStartTrackingTouch(SeekBar seekBar);
			void OnStopTrackingTouch(SeekBar seekBar);
		}

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}

		public class StartTrackingTouchEventArgs : EventArgs
		{
			public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
			public SeekBar SeekBar { get; }
		}

		public class StopTrackingTouchEventArgs : EventArgs
		{
			public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
			public SeekBar SeekBar { get; }
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
		public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

		public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) { _listener = l; }

		internal override void OnProgressRefresh(int progress, bool fromUser)
		{
			_listener?.OnProgressChanged(this, progress, fromUser);
			ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, fromUser));
		}

		/// <summary>What a finger does: touch the thumb, move it to the value, let go.</summary>
		internal void MoveByUser(int progress)
		{
			_listener?.OnStartTrackingTouch(this);
			StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
			SetProgress(progress, true);
			_listener?.OnStopTrackingTouch(this);
			StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
		}
	}

	public class VideoView : SurfaceView
	{
		MediaPlayer.IOnPreparedListener _prepared;

		public VideoView(Context context) : base(context) { }
		public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public VideoView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public Android.Net.Uri VideoUri { get; private set; }
		public bool IsPlaying { get; private set; }
		/// <summary>
		/// Both properties give a fixed 0 in this stub, unlike Android, which reports the playback
		/// position and the video's length.
		/// </summary>
		public int CurrentPosition { get { return 0; } }
		public int Duration { get { return 0; } }

		public event EventHandler Prepared;
		public event EventHandler Completion;

		/// <summary>Keeps the video; it is "prepared" at once (the prepared listener and event run on the
		/// main looper).</summary>
		public void SetVideoURI(Android.Net.Uri uri)
		{
			VideoUri = uri;
			Android.App.ActivityThread.Post(() =>
			{
				// The listener gets a new MediaPlayer here, unlike Android, where it receives the
				// player that holds the video.
				_prepared?.OnPrepared(new MediaPlayer());
				Prepared?.Invoke(this, EventArgs.Empty);
			});
		}

		public void SetVideoPath(string path) { SetVideoURI(Android.Net.Uri.Parse(path)); }
		public void SetOnPreparedListener(MediaPlayer.IOnPreparedListener l) { _prepared = l; }
		/// <summary>
		/// Ignored in this stub, unlike Android, which attaches the controller to the video.
		/// </summary>
		public void SetMediaController(MediaController controller) { }

		/// <summary>Playing a video here ends at once: start, then completion.</summary>
		public void Start()
		{
			IsPlaying = true;
			Android.App.ActivityThread.Post(() =>
			{
				if (!IsPlaying)
					return;
				IsPlaying = false;
				Completion?.Invoke(this, EventArgs.Empty);
			});
		}

		public void Pause() { IsPlaying = false; }
		public void StopPlayback() { IsPlaying = false; }
		/// <summary>
		/// Ignored in this stub, unlike Android, which moves playback to the given millisecond.
		/// </summary>
		public void SeekTo(int msec) { }
		public void Resume() { }
	}

	public class MediaController : FrameLayout
	{
		public MediaController(Context context) : base(context) { }
	}

	public class Space : View
	{
		public Space(Context context) : base(context) { }
		public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Android.Views
{
	public class SurfaceView : View
	{
		public SurfaceView(Context context) : base(context) { }
		public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public SurfaceView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
	}
}
