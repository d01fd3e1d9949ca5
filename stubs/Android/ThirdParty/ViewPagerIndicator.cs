// Stands in for the ViewPagerIndicator binding (DK.Ostebaronen.Droid.ViewPagerIndicator): an indicator
// follows its view pager's current page.
using System;
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
	public class UnderlinePageIndicator : Android.Views.View, ViewPager.IOnPageChangeListener
	{
		ViewPager _pager;

		public UnderlinePageIndicator(Context context) : base(context) { }
		public UnderlinePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int CurrentPage { get; private set; }
		public bool Fades { get; set; }
		public int SelectedColor { get; set; }

		public void SetViewPager(ViewPager view)
		{
			_pager = view;
			_pager.AddOnPageChangeListener(this);
			CurrentPage = _pager.CurrentItem;
		}

		public void SetCurrentItem(int item)
		{
			if (_pager == null)
				throw new Java.Lang.IllegalStateException("ViewPager has not been bound.");
			_pager.CurrentItem = item;
			CurrentPage = item;
		}

		/// <summary>
		/// Does nothing here, whereas the library's version redraws the indicator.
		/// </summary>
		public void NotifyDataSetChanged() { }
		public void OnPageScrollStateChanged(int state) { }
		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
		public void OnPageSelected(int position) { CurrentPage = position; }
	}
}
