// Stands in for Android.Views.Animations: view animations end at once (an endless one only starts); the
// start and end events run on the main looper. AnimationUtils reads the app's anim resource file.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views.Animations
{
	public enum Dimension
	{
		Absolute = 0,
		RelativeToSelf = 1,
		RelativeToParent = 2
	}

	public enum RepeatMode
	{
		Restart = 1,
		Reverse = 2
	}

	public interface IInterpolator : Android.Animation.ITimeInterpolator
	{
	}

	public class LinearInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) { return input; } }
	public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) { return (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f; } }
	public class AccelerateInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) { return input * input; } }
	public class DecelerateInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) { return 1f - (1f - input) * (1f - input); } }

	public abstract class Animation : Java.Lang.Object
	{
		public const int Infinite = -1;

		public interface IAnimationListener : IJavaObject
		{
			void OnAnimationEnd(Animation animation);
			void OnAnimationRepeat(Animation animation);
			void OnAnimationStart(Animation animation);
		}

		public class AnimationStartEventArgs : EventArgs
		{
			public AnimationStartEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}

		public class AnimationRepeatEventArgs : EventArgs
		{
			public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}

		IAnimationListener _listener;
		bool _cancelled;

		protected Animation() { }

		public long Duration { get; set; }
		public long StartOffset { get; set; }
		public int RepeatCount { get; set; }
		public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;
		public IInterpolator Interpolator { get; set; }
		public bool FillAfter { get; set; }
		public bool FillBefore { get; set; } = true;
		public bool HasStarted { get; private set; }
		public bool HasEnded { get; private set; }

		public event EventHandler<AnimationStartEventArgs> AnimationStart;
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;
		public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

		public void SetAnimationListener(IAnimationListener listener) { _listener = listener; }
		/// <summary>
		/// Here Cancel only marks the animation cancelled. Android's Cancel also reports the end to
		/// the listener when the animation has started and not yet ended.
		/// </summary>
		public void Cancel() { _cancelled = true; }
		public void Reset() { _cancelled = false; HasStarted = false; HasEnded = false; }
		/// <summary>
		/// Both arguments are ignored in this stub, so the interpolator stays as it was. Android
		/// loads the interpolator resource and sets it.
		/// </summary>
		public void SetInterpolator(Context context, int resID) { }

		internal void Run(View view)
		{
			_cancelled = false;
			Android.App.ActivityThread.Post(() =>
			{
				if (_cancelled || view.Animation != this)
					return;
				HasStarted = true;
				_listener?.OnAnimationStart(this);
				AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
				if (RepeatCount == Infinite || _cancelled)
					return;
				HasEnded = true;
				_listener?.OnAnimationEnd(this);
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
			});
		}
	}

	public class AlphaAnimation : Animation
	{
		public AlphaAnimation(float fromAlpha, float toAlpha) { FromAlpha = fromAlpha; ToAlpha = toAlpha; }
		internal float FromAlpha { get; }
		internal float ToAlpha { get; }
	}

	public class RotateAnimation : Animation
	{
		/// <summary>
		/// The rotate, translate and scale constructors here drop their arguments. Android's keep
		/// them to transform the view while it runs.
		/// </summary>
		public RotateAnimation(float fromDegrees, float toDegrees) { }
		public RotateAnimation(float fromDegrees, float toDegrees, float pivotX, float pivotY) { }
		public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
		public TranslateAnimation(Dimension fromXType, float fromXValue, Dimension toXType, float toXValue, Dimension fromYType, float fromYValue, Dimension toYType, float toYValue) { }
	}

	public class ScaleAnimation : Animation
	{
		public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
		public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
	}

	public class AnimationSet : Animation
	{
		public AnimationSet(bool shareInterpolator) { }
		/// <summary>
		/// Only the child's endless repeat is kept, not the child itself. Android's AnimationSet
		/// holds its children and runs them together.
		/// </summary>
		public void AddAnimation(Animation a) { if (a.RepeatCount == Infinite) RepeatCount = Infinite; }
	}

	public static class AnimationUtils
	{
		/// <summary>Reads the app's anim resource; the animation repeats endlessly when the file's root
		/// says android:repeatCount="infinite".</summary>
		public static Animation LoadAnimation(Context context, int id)
		{
			var root = Android.Content.Res.ResourceTable.LoadXml(id).Root;
			// This always returns an AnimationSet, whatever the root element is. Android returns
			// the kind the root names, such as an AlphaAnimation for <alpha>.
			var set = new AnimationSet(true);
			foreach (var e in root.DescendantsAndSelf())
			{
				var repeat = new Android.Util.XmlAttributeSet(e).AndroidValue("repeatCount");
				if (repeat == "infinite" || repeat == "-1")
					set.RepeatCount = Animation.Infinite;
			}
			return set;
		}
	}
}
