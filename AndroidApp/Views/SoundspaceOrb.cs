/*
 * Shows an orb from a layout whose pulse image can start or stop a pulse animation. Its position
 * is set and read by its center, not its top-left corner.
 */
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Util;

namespace AndroidApp.Views
{
	public class SoundspaceOrb : FrameLayout {
		ImageView _pulseImage;
		Animation _animation;

		public SoundspaceOrb (Context context) : base (context) {
			Initialize ();
		}

		public SoundspaceOrb (Context context, IAttributeSet attrs) : base (context, attrs) {
			Initialize ();
		}

		public SoundspaceOrb (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
			Initialize ();
		}

		private void Initialize()
		{
			Inflate (Context, Resource.Layout.layout_soundspace_orb, this);
			_pulseImage = FindViewById<ImageView> (Resource.Id.pulse_image);
			_animation = AnimationUtils.LoadAnimation (Context, Resource.Animation.pulse);
			// Reverse repeat plays each pulse forward and then back.
			_animation.RepeatMode = RepeatMode.Reverse;
		}

		public void SetPosition (float x, float y) {
			// Centers the view on the point. For a width of 40 and x of 100, the left edge goes to
			// 80.
			SetX (x - (Width / 2f));
			SetY (y - (Height / 2f));
		}

		public override float GetX () {
			// Returns the center, so GetX and GetY match what SetPosition takes.
			return base.GetX () + Width / 2f;
		}

		public override float GetY () {
			return base.GetY () + Height / 2f;
		}

		public void StartPulsating() {
			_pulseImage.StartAnimation (_animation);
		}

		public void StopPulsating() {
			_pulseImage.ClearAnimation ();
		}
	}
}
