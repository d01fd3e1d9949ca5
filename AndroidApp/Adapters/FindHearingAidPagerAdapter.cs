/*
 * Backs a two-page ViewPager for finding a hearing aid: a map page and a signal strength page,
 * each built once in the constructor with its title, help icon setting and fragment. The
 * constructor installs the adapter on the pager and registers it as the pager's page change
 * listener. Selecting a page updates the activity's help icon and sends an analytics screen event.
 * GetItem and OnPageSelected share one current page index.
 */
using System.Collections.Generic;
using Android.Util;
using Android.Support.V4.App;
using Android.Support.V4.View;
using AndroidApp.Activities;
using Android.Content.Res;
using AndroidApp.Fragments.Settings;

namespace AndroidApp.Adapters
{
    public class FindHearingAidPagerAdapter : FragmentPagerAdapter, ViewPager.IOnPageChangeListener
    {
        private const string TAG = "MainPagerAdapter";

        private readonly ViewPager _viewPager;

        private readonly FindHearingAidActivity _mainActivity;

        private class ViewPagerDataContainer
        {
            public string Title;
            public bool HelpButtonVisible;
            public Fragment DataFragment;
        }

        private readonly List<ViewPagerDataContainer> _pagerViews;

        /// <summary>
        /// These must match the order pages are added in the constructor: map first at 0, search
        /// second at 1.
        /// </summary>
        private readonly int mapIndex = 0;
        private readonly int searchIndex = 1;
        /// <summary>
        /// This is changed only in OnPageSelected and starts at 0, so before any selection the map
        /// page's help setting is used.
        /// </summary>
        private int _currentPage = 0;

        public FindHearingAidPagerAdapter(FragmentManager fm, ViewPager pager, FindHearingAidActivity mainActivity) : base(fm)
        {
            _viewPager = pager;
            _mainActivity = mainActivity;

            Resources r = _mainActivity.Resources;
            _pagerViews = new List<ViewPagerDataContainer>();
            _pagerViews.Add(new ViewPagerDataContainer()
            {
                Title = r.GetString(Resource.String.fragment_title_store_locator),
                HelpButtonVisible = true,
                DataFragment = new FindHearingAidMapFragment()
            });

            _pagerViews.Add(new ViewPagerDataContainer()
            {
                Title = r.GetString(Resource.String.fragment_title_signal_strength),
                HelpButtonVisible = false,
                DataFragment = new FindHearingAidSearchFragment()
            });

            // The adapter is installed only after both pages are in the list, so the pager sees
            // two pages as soon as it reads Count.
            _viewPager.Adapter = this;
            _viewPager.AddOnPageChangeListener(this);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(_pagerViews[position].Title);
        }

        public override int Count
        {
            get { return _pagerViews.Count; }
        }



        /// <summary>
        /// This returns the fragment built in the constructor rather than a new one.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            Log.Debug(TAG, "ViewPager GetFragment");

            // The help icon follows the tracked current page, not the position being requested.
            _mainActivity.SetHelpIconVisibility(_pagerViews[_currentPage].HelpButtonVisible);
                       

            return _pagerViews[position].DataFragment;
        }

        public void OnPageScrollStateChanged(int state)
        {
            Log.Debug(TAG, "MainPagerAdapter: OnPageScrollStateChanged");
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            Log.Debug(TAG, "MainPagerAdapter: OnPageScrolled");
        }

        /// <summary>
        /// Selecting page 1 logs the signal strength screen and page 0 logs the map screen. The
        /// help icon is shown only on the map page.
        /// </summary>
        public void OnPageSelected(int position)
        {
            _currentPage = position;

            _mainActivity.SetHelpIconVisibility(_pagerViews[_currentPage].HelpButtonVisible);

            if (_currentPage == searchIndex)
            {
                evlaLio.Common.Logger.AnalyticsScreenEvent("FMHA_RSSI_Screen");
            }
            else if (_currentPage == mapIndex)
            {
                evlaLio.Common.Logger.AnalyticsScreenEvent("FMHA_Map_Screen");
            }
        }
    }
}
