/*
 * Shows a tabbed pager screen under a toolbar action bar with up navigation. OnCreate sets the
 * action bar mode, installs the layout's toolbar as the support action bar, builds a
 * FindHearingAidPagerAdapter over the view pager and links the tab layout to that pager.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using AndroidApp.Adapters;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.View;

namespace AndroidApp.Activities
{
    [Activity(ParentActivity = typeof(SettingsActivity), Theme = "@style/AppThemeNormalActionBar")]
    public class FindHearingAidActivity : BaseActivity
    {
        FindHearingAidPagerAdapter _findHearingAidPagerAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Assigned before base.OnCreate so the value is already in place when the base setup
            // runs.
            _showCustomActionBar = ActionBarVisibility.ShowDefaultActionBar;
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.FindHearingAidActivityLayout);
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SetupActionBar();

            var tabLayout = FindViewById<TabLayout>(Resource.Id.tab_layout);
            var viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            _findHearingAidPagerAdapter = new FindHearingAidPagerAdapter(SupportFragmentManager, viewPager, this);

            tabLayout.SetupWithViewPager(viewPager);
            // Opens on the second tab (index 1); false skips the scroll animation.
            viewPager.SetCurrentItem(1, false);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
        }
    }
}
