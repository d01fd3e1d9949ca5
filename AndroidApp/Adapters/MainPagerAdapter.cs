/*
 * Drives the main ViewPager, whose first page is always the remote control page, with optional
 * personalize and tinnitus pages added later. Callers hand in page data with
 * AddPersonalizeDataToAdapter or AddTinnitusDataToAdapter and then call AddChangedPages, which
 * appends the pages and notifies the pager. personalizeIndex and tinnitusIndex record where each
 * page sits, with -1 meaning absent. Each page's DataFragment is refreshed whenever the pager
 * instantiates that page, so PersonalizeFrag, TinnitusFrag and ShowRemoteCoachmarks reach the live
 * fragment. Page changes are passed on to IMainPage fragments, the activity's tab and help icon,
 * and analytics.
 */
using System.Collections.Generic;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Widget;
using AndroidApp.Activities;
using AndroidApp.Fragments;
using Java.Lang;

namespace AndroidApp.Adapters
{
    public class MainPagerAdapter : FragmentPagerAdapter, ViewPager.IOnPageChangeListener
    {
        public interface ICurrentMemoryDrawer { LinearLayout GetCurrentMemoryDrawerOpener(); }
        /// <summary>
        /// OnPageSelected tells fragments that implement this when they lose or gain selection;
        /// fragments that don't implement it are skipped.
        /// </summary>
        public interface IMainPage { void OnPageSelected(); void OnPageNotSelected(); }

        private const string Tag = "MainPagerAdapter";

        private readonly ViewPager _viewPager;

        private readonly MainActivity _mainActivity;

        public class ViewPagerDataContainer
        {
            public string Title;
            public bool HelpButtonVisible;
            public Fragment DataFragment;
        }

        private List<ViewPagerDataContainer> _pagerViews;

        /// <summary>
        /// Remote always sits at 0. The other two indexes hold -1 until AddChangedPages places
        /// their pages.
        /// </summary>
        private readonly int remoteIndex = 0;
        private int personalizeIndex = -1;
        private int tinnitusIndex = -1;

        ViewPagerDataContainer _remoteData;
        ViewPagerDataContainer _personalizeData;
        ViewPagerDataContainer _tinnitusData;

        bool _pagesAdded;

        public MainPagerAdapter(FragmentManager fm, ViewPager pager, MainActivity mainActivity) : base(fm)
        {
            _viewPager = pager;
            // There are at most three pages, so a limit of 2 keeps every page's fragment alive
            // whichever page is shown.
            _viewPager.OffscreenPageLimit = 2;

            _mainActivity = mainActivity;

            _pagerViews = new List<ViewPagerDataContainer>();

            // No fragment is set here; GetItem or InstantiateItem fills DataFragment when the
            // pager creates the page.
            _remoteData = new ViewPagerDataContainer()
            {
                Title = _mainActivity.Resources.GetString(Resource.String.fragment_title_remote),
                HelpButtonVisible = true,
            };

            _pagerViews.Add(_remoteData);

            _viewPager.Adapter = this;
            _viewPager.AddOnPageChangeListener(this);
        }

        /// <summary>
        /// This only stores the data; the pager sees no change until AddChangedPages runs.
        /// </summary>
        public void AddTinnitusDataToAdapter(ViewPagerDataContainer tinnitusData)
        {
            _tinnitusData = tinnitusData;
        }

        public void AddPersonalizeDataToAdapter(ViewPagerDataContainer personalizeData)
        {
            _personalizeData = personalizeData;
        }

        /// <summary>
        /// Adds any stored page not yet in the list, notifies the pager and returns true, or
        /// returns false if nothing was added. Personalize is kept before tinnitus. If personalize
        /// arrives after tinnitus, the tinnitus page and its fragment are removed first and then
        /// added back. Example: [remote, tinnitus] with tinnitusIndex 1 becomes [remote],
        /// personalize goes to 1, then the second block puts tinnitus at 2.
        /// </summary>
        public bool AddChangedPages()
        {
            bool changedPages = false;

            if(_personalizeData != null && personalizeIndex == -1)
            {
                if(tinnitusIndex != -1 && _pagerViews[tinnitusIndex] != null)
                {
                    // This uses the tinnitus fragment's own FragmentManager, so that fragment must
                    // already have been instantiated.
                    var fmTransaction = _pagerViews[tinnitusIndex].DataFragment.FragmentManager.BeginTransaction();

                    fmTransaction.Remove(_pagerViews[tinnitusIndex].DataFragment);

                    fmTransaction.Commit();

                    _pagerViews.Remove(_pagerViews[tinnitusIndex]);

                    tinnitusIndex = -1;
                }

                _pagerViews.Add(_personalizeData);

                personalizeIndex = _pagerViews.Count - 1;

                changedPages = true;
            }

            if(_tinnitusData != null && tinnitusIndex == -1)
            {
                _pagerViews.Add(_tinnitusData);

                tinnitusIndex = _pagerViews.Count - 1;

                changedPages = true;
            }

            if(changedPages)
            {
                NotifyDataSetChanged();

                return true;
            }

            return false;
        }

        private int CurrentPage { get; set; } = 0;

        /// <summary>
        /// Reporting every item as gone makes NotifyDataSetChanged rebuild each page, so pages
        /// moved by AddChangedPages appear at their new positions.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            return PositionNone;
        }

        public PersonalizeFragment PersonalizeFrag()
        {
            if (personalizeIndex == -1)
            {
                return null;
            }

            return (PersonalizeFragment)_pagerViews[personalizeIndex].DataFragment;
        }

        public TinnitusFragment TinnitusFrag()
        {
            if (tinnitusIndex == -1)
            {
                return null;
            }

            return (TinnitusFragment)_pagerViews[tinnitusIndex].DataFragment;

        }


        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new String(_pagerViews[position].Title);
        }

        public override int Count
        {
            get { return _pagerViews.Count; }
        }

        /// <summary>
        /// The base call may return an existing fragment found under the item id instead of calling
        /// GetItem, so DataFragment is overwritten with what it returns. Any position that is
        /// neither tinnitus nor personalize is cast as the remote control fragment.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(Android.Views.ViewGroup container, int position)
        {
            if (position == tinnitusIndex)
            {
               _pagerViews[position].DataFragment = (TinnitusFragment)base.InstantiateItem(container, position);

                return _pagerViews[position].DataFragment;
            }
            else if(position == personalizeIndex)
            {
                _pagerViews[position].DataFragment = (PersonalizeFragment)base.InstantiateItem(container, position);

                return _pagerViews[position].DataFragment;                
            }

            _pagerViews[position].DataFragment = (RemoteControlFragment)base.InstantiateItem(container, position);

            return _pagerViews[position].DataFragment;
        }
        /// <summary>
        /// The base class calls this only when no fragment exists for the item id. It creates a new
        /// fragment of the type matching the position. The help icon is set from CurrentPage, not
        /// from position.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            _mainActivity.SetHelpIconVisibility(_pagerViews[CurrentPage].HelpButtonVisible);

            if (position == tinnitusIndex)
            {
                _pagerViews[position].DataFragment = new TinnitusFragment();

                return _pagerViews[position].DataFragment;
            }
            else if(position == personalizeIndex)
            {
                _pagerViews[position].DataFragment = new PersonalizeFragment();

                return _pagerViews[position].DataFragment;
            }

            _pagerViews[position].DataFragment = new RemoteControlFragment();

            return _pagerViews[position].DataFragment;                
        }

        /// <summary>
        /// Personalize gets its own id, 3, past the positions of the at most three pages, because it
        /// may take over the position tinnitus used. Without this, the fragment cached under that
        /// position id would be reused. The id stays when tinnitus is added after personalize, so
        /// its fragment is found again.
        /// </summary>
        public override long GetItemId(int position)
        {
            if(position == personalizeIndex)
            {
                return 3;
            }

            return base.GetItemId(position);
        }

        public void OnPageScrollStateChanged(int state) { }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

        /// <summary>
        /// The previous page is told it lost selection before CurrentPage changes, and only then is
        /// the new page told it was selected.
        /// </summary>
        public void OnPageSelected(int position)
        {
            if ((_pagerViews[CurrentPage].DataFragment as IMainPage) != null)
            {
                (_pagerViews[CurrentPage].DataFragment as IMainPage).OnPageNotSelected();
            }

            CurrentPage = position;

            if ((_pagerViews[CurrentPage].DataFragment as IMainPage) != null)
            {
                (_pagerViews[CurrentPage].DataFragment as IMainPage).OnPageSelected();
            }

            _mainActivity.SetCurrentTabPage(position);

            _mainActivity.SetHelpIconVisibility(_pagerViews[CurrentPage].HelpButtonVisible);

            SendAnalyticsEventForCurrentScreen();
        }

        /// <summary>
        /// An index of -1 never equals CurrentPage, so pages that are absent send no event.
        /// </summary>
        public void SendAnalyticsEventForCurrentScreen()
        {            
            if (CurrentPage == remoteIndex)
            {
                evlaLio.Common.Logger.AnalyticsScreenEvent("RemoteControlScreen");
            }
            else if (CurrentPage == personalizeIndex)
            {
                evlaLio.Common.Logger.AnalyticsScreenEvent("PersonalizeScreen");
            }
            else if (CurrentPage == tinnitusIndex)
            {
                evlaLio.Common.Logger.AnalyticsScreenEvent("TinnitusScreen");
            }
        }

        /// <summary>
        /// This acts only when the pager's current item holds the remote control fragment.
        /// </summary>
        public void ShowRemoteCoachmarks()
        {
            if (_pagerViews[_viewPager.CurrentItem].DataFragment as RemoteControlFragment != null)
            {
                (_pagerViews[_viewPager.CurrentItem].DataFragment as RemoteControlFragment).ToggleCoachmarks();
            }
        }
    }
}
