using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using AndroidApp.Fragments;
using AndroidApp.Views;
using Java.Lang;

namespace AndroidApp.Adapters
{
    /// <summary>
    /// Noise management custom pager view sets up all the pages of the custom pager view using the 
    /// Noise management page's data container to set each view's properties accordingly.
    /// </summary>
    public class NoiseManagementPagerAdapter : PagerAdapter, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// The pages are plain views and not fragments. Each page is found through a view tag that
        /// equals its data title, so titles must be unique.
        /// </summary>
        private readonly CustomViewPager _viewPager;

        private Context _context;

        private List<NoiseManagementViewPagerDataContainer> _viewPagerData;

        /// <summary>
        /// A value of -1 means no page has been selected yet, so there is no page to send to the
        /// background.
        /// </summary>
        private int oldPageNumber = -1;

        private ImageView _imageView;

        private Action<int> _pageCallback;

        private Action<bool> _arrowCallback;

        private Action<bool> _viewPagerCallback;

        private bool _inForeground;

        /// <summary>
        /// Custom page adapter constructor for noise management.
        /// </summary>
        /// <param name="context">Context for the custom pager view.</param>
        /// <param name="data">Data to set all noise management page's properties.</param>
        /// <param name="pager">Custom view pager to set all the views.</param>
        /// <param name="pageCallback">Action callback for telling the parent fragment which page is currently being viewed.</param>
        /// <param name="arrowCallback">Action callback for telling the parent fragment whether or not to show the up/down arrows.</param>
        public NoiseManagementPagerAdapter(Context context, NoiseManagementData data, 
                                           CustomViewPager pager, Action<int> pageCallback, Action<bool> arrowCallback, bool inForeground)
        {
            _pageCallback = pageCallback;

            _arrowCallback = arrowCallback;

            _viewPagerData = data.viewPagerList;

            _context = context;

            _viewPager = pager;

            _viewPager.Adapter = this;

            _inForeground = inForeground;

            // The last page viewed is restored from storage, and the default is the first page.
            int savedPage = evlaLio.Common.PersistentApplicationDefaults.GetIntForKey("com.zenrovio.xF.NoiseManagementPageKey", 0);

            if (savedPage >= Count)
            {
                savedPage = Count - 1;
            }

            _viewPager.CurrentItem = savedPage;

            _viewPager.SetOnPageChangeListener(this);

            // Called by hand because setting CurrentItem does not fire the listener, which is only
            // attached just before this call. This also writes the page number back to
            // storage.
            if (savedPage >= 0)
            {
                OnPageSelected(savedPage);
            }

            // This is assigned after OnPageSelected and before any page is created, so pages get
            // the callback for turning scrolling on and off.
            _viewPagerCallback = new Action<bool>(EnableScrolling);
        }     

        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        { 

        }

        public void OnPageSelected(int position)
        {
            if (_viewPagerData != null)
            {
                if (oldPageNumber != -1)
                {
                    // The page may not be built yet, so a missing tag gives null, which is then
                    // skipped.
                    INoiseManagementPage oldPage = (INoiseManagementPage)_viewPager.FindViewWithTag(_viewPagerData[oldPageNumber].Title);

                    if (oldPage != null)
                    {
                        oldPage.HandlePageInBackground();
                    }
                }

                oldPageNumber = position;

                // The selected page is saved so it can be restored the next time this screen is
                // built.
                evlaLio.Common.PersistentApplicationDefaults.SetIntForKey(position, "com.zenrovio.xF.NoiseManagementPageKey");

                INoiseManagementPage page = (INoiseManagementPage)_viewPager.FindViewWithTag(_viewPagerData[position].Title);

                if (page != null)
                {
                    page.HandleDataUpdated();

                    page.HandlePageInForeground();
                }

                // Both callbacks are called on every selection, and the arrows are hidden each
                // time.
                _pageCallback(position);

                _arrowCallback(false);
            }
        }

        private void EnableScrolling(bool enabled)
        {
            _viewPager.ScrollingEnabled = enabled;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // Each page view is itself the key object the pager holds for that page.
            return view == (INoiseManagementPage)@object;
        }

        public override int Count
        {
            get 
            {
                if (_viewPagerData != null)
                {
                    return _viewPagerData.Count; 
                }

                return 0;
            }
        }

        public override void DestroyItem(View container, int position, Java.Lang.Object objectValue)
        {
            (container as ViewPager).RemoveView((View)objectValue);
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            (container as ViewPager).RemoveView((View)objectValue);
        }

        /// <summary>
        /// Instantiates each of the pages and sets it's properties according to the data.
        /// </summary>
        /// <param name="container">The view group containing all the pages.</param>
        /// <param name="position">The position of the page.</param>
        /// <returns>The instantiated page object.</returns>
        public override Java.Lang.Object InstantiateItem(View container, int position)
        {
            LayoutInflater inflater = _context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;

            // Only page 0 is the directionality page, and every later page is a video page.
            if (position == 0)
            {
                DirectionalityPage layout = (DirectionalityPage)inflater.Inflate(Resource.Layout.view_noise_management_directionality_page, null);

                layout.Instantiate(_viewPagerData[position], _arrowCallback, _viewPagerCallback);

                (container as ViewPager).AddView(layout);

                // A page built while already current gets its data at once, because OnPageSelected
                // may have run before the view existed.
                if (_viewPager.CurrentItem == position)
                {
                    layout.HandleDataUpdated();
                }

                return layout;
            }
            else
            {
                NoiseManagementVideoPage layout = (NoiseManagementVideoPage)inflater.Inflate(Resource.Layout.view_noise_management_video_page, null);

                layout.Instantiate(_viewPagerData[position], _arrowCallback, _viewPagerCallback);

                (container as ViewPager).AddView(layout);

                if (_viewPager.CurrentItem == position)
                {
                    layout.HandleDataUpdated();

                    // Only video pages are brought to the foreground here, and only while the host
                    // is in the foreground.
                    if (_inForeground)
                    {
                        layout.HandlePageInForeground();
                    }
                }

                return layout;
            }
        }

        /// <summary>
        /// Returning PositionNone makes the pager rebuild every page whenever the data set changes.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            return PositionNone;
        }

        public void HandleDataUpdated()
        {
            if (_viewPagerData != null)
            {
                INoiseManagementPage page = (INoiseManagementPage)_viewPager.FindViewWithTag(_viewPagerData[_viewPager.CurrentItem].Title);

                if (page != null)
                {
                    page.HandleDataUpdated();
                }  
            }
        }

        public void HandleBackgrounded()
        {            
            if (_viewPagerData != null)
            {
                INoiseManagementPage page = (INoiseManagementPage)_viewPager.FindViewWithTag(_viewPagerData[_viewPager.CurrentItem].Title);   

                if (page != null)
                {
                    page.HandlePageInBackground();
                } 
            }
        }

        public void HandleForegrounded()
        {
            if (_viewPagerData != null)
            {
                INoiseManagementPage page = (INoiseManagementPage)_viewPager.FindViewWithTag(_viewPagerData[_viewPager.CurrentItem].Title);

                if (page != null)
                {
                    page.HandlePageInForeground();
                }
            }
        }

        /// <summary>
        /// Moving past the last or first page is left to the ViewPager to handle.
        /// </summary>
        public void NavigateToNextPage()
        {
            _viewPager.SetCurrentItem(_viewPager.CurrentItem + 1, true);
        }

        public void NavigateToPreviousPage()
        {
            _viewPager.SetCurrentItem(_viewPager.CurrentItem - 1, true);
        }
    }
}
