/*
 * Hosts the sound-point screen: a single SoundspaceFragment, with no action bar, that reports back
 * through ISoundspaceParent. The launching intent supplies the memory index, start state and start
 * tab, and these decide where DoneSoundspacing and CancelSoundspacing lead. The fragment instance
 * is saved with the instance state and reused when the activity is recreated.
 */
using System;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Content.PM;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Coachmarks.Android;

using evlaLio.Common;
using evlaLio.Common.Android;
using evlaLio.Logic;

using AndroidApp.Fragments.Memory;
using AndroidApp.Helpers;
using AndroidApp.Views;
using AndroidApp.Fragments;

namespace AndroidApp.Activities
{
    /// <summary>
    /// Lets the sound-point fragment read how it was launched and end the flow through its host.
    /// </summary>
    public interface ISoundspaceParent {
        long StartState { get; }
        int MemoryIndex { get; }
		void CancelSoundspacing();
		void DoneSoundspacing(int memoryIndex, bool replaceCustom = false);
		void SetHelpIconVisibility(bool isVisible);
    }

	[Activity(ParentActivity = typeof(MainActivity))]
    public class SoundSpaceActivity : BaseActivity, ISoundspaceParent
    {
		private SoundspaceFragment _frag;
        private int _memoryIndex;
        private long _startState;
        public const int NO_MEMORYINDEX = -1;
        public const int DEFAULT_STARTSTATE = 0;
        private int _startTab;
		private const string SoundSpaceFragmentKey = "SoundspaceFragment";            

        protected override void OnCreate(Bundle bundle)
        {
			_showCustomActionBar = ActionBarVisibility.NoActionBar;

            base.OnCreate(bundle);

			SetContentView(Resource.Layout.activity_soundspace);

			// The index travels as a long extra and is narrowed to int; a missing extra gives
			// NO_MEMORYINDEX, which is -1.
			_memoryIndex = (Int32)Intent.GetLongExtra ("com.zenrovio.xf.android.memoryactivity.memoryindex", NO_MEMORYINDEX);
            _startState = Intent.GetLongExtra("com.zenrovio.xf.android.memoryactivity.startstate", DEFAULT_STARTSTATE);
            _startTab = Intent.Extras.GetInt("com.zenrovio.xf.android.mainactivity.starttab");
			NavigateTo_SoundspaceFragment(bundle);

            Logger.AnalyticsEvent("SoundPointScreen");
        }

        /// <summary>
        /// Stores the fragment so NavigateTo_SoundspaceFragment can restore the same instance after
        /// recreation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
			SupportFragmentManager.PutFragment (outState, SoundSpaceFragmentKey, _frag);
        }

		/// <summary>
		/// A restored bundle supplies the saved fragment; with no bundle, or no fragment saved in
		/// it, a new fragment is created before it is placed in the layout.
		/// </summary>
		private void NavigateTo_SoundspaceFragment(Bundle bundle)
		{
			if (bundle != null)
			{
				_frag = (SoundspaceFragment)SupportFragmentManager.GetFragment (bundle, SoundSpaceFragmentKey);
			}
			if (_frag == null)
			{
				_frag = new SoundspaceFragment ();
			}

			var fragmentTx = SupportFragmentManager.BeginTransaction();
			fragmentTx.Replace(Resource.Id.layout, _frag);
    		fragmentTx.AddToBackStack(null);
			fragmentTx.CommitAllowingStateLoss();
		}

		/// <summary>
		/// Opens the memory hub in MemoryHubView when launched for AddSound or when replaceCustom
		/// is false, and in ChangeSound otherwise. For example, a ChangeSound start with
		/// replaceCustom true reopens ChangeSound. The index is sent as a long to match how it is
		/// read in OnCreate.
		/// </summary>
		public void DoneSoundspacing(Int32 memoryIndex, bool replaceCustom = false)
		{
			Intent intent = new Intent (this, typeof(XFMemoryHubActivity));
			if (_startState == MemoryHubState.AddSound.ToInt () || !replaceCustom) {
				intent.PutExtra ("com.zenrovio.xf.android.memoryactivity.startstate", (long)MemoryHubState.MemoryHubView.ToInt ());
			} else {
				intent.PutExtra ("com.zenrovio.xf.android.memoryactivity.startstate", (long)MemoryHubState.ChangeSound.ToInt ());
			}
			intent.PutExtra ("com.zenrovio.xf.android.memoryactivity.memoryindex", (long)memoryIndex);
			StartActivity (intent);
			Finish ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_frag != null) {
				_frag.Dispose();
				_frag = null;
			}
			GC.Collect();
		} 


		/// <summary>
		/// A start state of 0, the DEFAULT_STARTSTATE, navigates up to MainActivity on the original
		/// tab. Any other state navigates up to the memory hub with the same state and index.
		/// </summary>
		public void CancelSoundspacing()
		{
			if (_startState == 0)
			{
				Intent intent = new Intent(Android.App.Application.Context, typeof (MainActivity));
				intent.PutExtra("com.zenrovio.xf.android.mainactivity.starttab", this._startTab);
				NavUtils.NavigateUpTo(this, intent);				
			}
			else
			{
				Intent intent = new Intent (this, typeof(XFMemoryHubActivity));

				intent.PutExtra ("com.zenrovio.xf.android.memoryactivity.startstate", _startState);
				intent.PutExtra ("com.zenrovio.xf.android.memoryactivity.memoryindex", (long)_memoryIndex);
				NavUtils.NavigateUpTo (this, intent);
			}
		}

        protected override void OnStop()
        {
            base.OnStop();
			// Clears any progress dialog so it does not outlive the visible screen.
			this.StopShowingActivityIndicator();
        }

		/// <summary>
		/// Back with one or no back-stack entry goes through the fragment's cancel handling,
		/// falling back to OnBackPressed when there is no fragment.
		/// </summary>
		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if(keyCode == Keycode.Back && FragmentManager.BackStackEntryCount <= 1) {
				if (_frag != null) {
					_frag.HandleCancelPressed ();
				} else {
					OnBackPressed ();
				}
				return true;
			}
			return base.OnKeyDown (keyCode, e);
		}

        public long StartState {
            get {
                return _startState;
            }
        }

        public int MemoryIndex
        {
            get {
                return _memoryIndex;
            }
        }

    }
}
