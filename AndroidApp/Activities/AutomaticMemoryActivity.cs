using Android.App;
using Android.Content;
using Android.OS;
using AndroidApp.Fragments;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The automatic memory changes of a memory (on phone calls, in the car); its fragment saves
	/// them, and both save and cancel return to the memory hub.
	/// </summary>
	[Activity(ParentActivity = typeof(XFMemoryHubActivity))]
	public class AutomaticMemoryActivity : BaseActivity, IAutoMemoryParent
	{
		private long _startState;
		private int _memoryIndex;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			_showCustomActionBar = ActionBarVisibility.NoActionBar;
			base.OnCreate(savedInstanceState);

			_startState = Intent.GetLongExtra(XFMemoryHubActivity.EXTRA_STARTSTATE, 0);
			_memoryIndex = (int)Intent.GetLongExtra(XFMemoryHubActivity.EXTRA_MEMORYINDEX, -1);

			SetContentView(Resource.Layout.activity_automatic_memory);
			if (savedInstanceState == null)
			{
				SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment, AutomaticMemoryFragment.NewInstance(_memoryIndex)).Commit();
			}
		}

		public override void OnBackPressed()
		{
			ReturnToMemoryHubActivity();
		}

		public void ReturnToMemoryHubActivity()
		{
			var intent = new Intent(this, typeof(XFMemoryHubActivity));
			intent.PutExtra(XFMemoryHubActivity.EXTRA_STARTSTATE, _startState);
			intent.PutExtra(XFMemoryHubActivity.EXTRA_MEMORYINDEX, (long)_memoryIndex);
			intent.SetFlags(ActivityFlags.ClearTop);
			StartActivity(intent);
			Finish();
		}
	}
}
