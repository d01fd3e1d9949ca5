// Stands in for Android.Animation: property animators end at once; on Start the update listeners see the
// last value and the end listeners run, on the main looper.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Animation
{
	public interface ITimeInterpolator : IJavaObject
	{
		float GetInterpolation(float input);
	}

	public abstract class Animator : Java.Lang.Object
	{
		public interface IAnimatorListener : IJavaObject
		{
			void OnAnimationCancel(Animator animation);
			void OnAnimationEnd(Animator animation);
			void OnAnimationRepeat(Animator animation);
			void OnAnimationStart(Animator animation);
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animator animation) { Animation = animation; }
			public Animator Animation { get; }
		}

		public class AnimationStartEventArgs : EventArgs
		{
			public AnimationStartEventArgs(Animator animation) { Animation = animation; }
			public Animator Animation { get; }
		}

		readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();
		bool _cancelled;

		public long Duration { get; private set; }
		public long StartDelay { get; set; }
		public bool IsRunning { get; private set; }

		public event EventHandler<AnimationStartEventArgs> AnimationStart;
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		public virtual Animator SetDuration(long duration) { Duration = duration; return this; }
		/// <summary>
		/// The interpolator is ignored in this stub, while Android applies it to the timing.
		/// </summary>
		public virtual void SetInterpolator(ITimeInterpolator value) { }
		public void AddListener(IAnimatorListener listener) { _listeners.Add(listener); }
		public void RemoveAllListeners() { _listeners.Clear(); }

		public virtual void Start()
		{
			_cancelled = false;
			IsRunning = true;
			// The whole animation runs in one step after StartDelay and ignores Duration, unlike
			// Android, which steps the values frame by frame.
			Android.App.ActivityThread.Main.PostDelayed(() =>
			{
				if (_cancelled)
					return;
				foreach (var l in _listeners.ToArray()) l.OnAnimationStart(this);
				AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
				Finish();
				IsRunning = false;
				foreach (var l in _listeners.ToArray()) l.OnAnimationEnd(this);
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
			}, StartDelay);
		}

		/// <summary>Takes the animation to its end state.</summary>
		internal virtual void Finish() { }

		public virtual void Cancel()
		{
			if (!IsRunning)
				return;
			_cancelled = true;
			IsRunning = false;
			// Only the cancel listeners run here, while Android also calls OnAnimationEnd after a
			// cancel.
			foreach (var l in _listeners.ToArray()) l.OnAnimationCancel(this);
		}

		/// <summary>
		/// Does nothing in this stub; on Android, End jumps to the final values and notifies the
		/// end listeners.
		/// </summary>
		public virtual void End() { }
	}

	public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
	{
		public virtual void OnAnimationCancel(Animator animation) { }
		public virtual void OnAnimationEnd(Animator animation) { }
		public virtual void OnAnimationRepeat(Animator animation) { }
		public virtual void OnAnimationStart(Animator animation) { }
	}

	public class ValueAnimator : Animator
	{
		public class AnimatorUpdateEventArgs : EventArgs
		{
			public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
			public ValueAnimator Animation { get; }
		}

		object[] _values = new object[0];

		public event EventHandler<AnimatorUpdateEventArgs> Update;

		public static ValueAnimator OfInt(params int[] values) { var a = new ValueAnimator(); a.SetIntValues(values); return a; }
		public static ValueAnimator OfFloat(params float[] values) { var a = new ValueAnimator(); a.SetFloatValues(values); return a; }

		public void SetIntValues(params int[] values) { _values = Array.ConvertAll(values, v => (object)v); }
		public void SetFloatValues(params float[] values) { _values = Array.ConvertAll(values, v => (object)v); }

		public Java.Lang.Object AnimatedValue { get; private set; }
		public float AnimatedFraction { get; private set; }

		public new ValueAnimator SetDuration(long duration) { base.SetDuration(duration); return this; }

		internal override void Finish()
		{
			AnimatedFraction = 1f;
			AnimatedValue = _values.Length == 0 ? null : Java.Lang.Object.Wrap(_values[_values.Length - 1]);
			Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
		}
	}
}
