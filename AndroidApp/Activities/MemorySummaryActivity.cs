using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Android.Support.V4.View;
using Android.Views;
using AndroidApp.Fragments;
using Java.Lang;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The memory summary, opened from the drawer: a list tab and a map tab of the memories. The
	/// tabs share the flags that show each map prompt once.
	/// </summary>
	[Activity(ParentActivity = typeof(MainActivity), Theme = "@style/AppThemeNormalActionBar")]
	public class MemorySummaryActivity : BaseActivity, IHaveShownMapErrorPrompt
	{
		public bool HaveShownNoLocationPrompt { get; set; }

		public bool HaveShownNoNetworkPrompt { get; set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			_showCustomActionBar = ActionBarVisibility.ShowDefaultActionBar;
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.activity_memory_summary);
			SetSupportActionBar(FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.memory_summary_activity_toolbar));
			SetupActionBar();
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			var viewPager = FindViewById<ViewPager>(Resource.Id.Frag_SummaryContainer);
			viewPager.Adapter = new SummaryPagerAdapter(SupportFragmentManager, Resources);
			FindViewById<TabLayout>(Resource.Id.tab_layout).SetupWithViewPager(viewPager);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// 16908332 is the ID for the back (up) button
			if (item.ItemId == 16908332)
			{
				Finish();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// The list of memories at 0, their map at 1.
		/// </summary>
		private class SummaryPagerAdapter : FragmentPagerAdapter
		{
			private readonly Android.Content.Res.Resources _resources;

			public SummaryPagerAdapter(FragmentManager fm, Android.Content.Res.Resources resources) : base(fm)
			{
				_resources = resources;
			}

			public override int Count
			{
				get { return 2; }
			}

			public override Fragment GetItem(int position)
			{
				if (position == 0)
				{
					return XFMemorySummaryListFragment.NewInstance();
				}
				return XFMapSummaryFragment.NewInstance();
			}

			public override ICharSequence GetPageTitleFormatted(int position)
			{
				return new String(_resources.GetString(position == 0 ? Resource.String.list : Resource.String.map));
			}
		}
	}
}
