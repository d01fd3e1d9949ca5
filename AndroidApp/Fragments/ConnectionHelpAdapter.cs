/*
 * Feeds a view pager with connection-help pages. The page count equals the number of names in
 * `ConnectionHelpPageItem`. Each page is a new `ConnectionHelpPageFragment` that receives its
 * position through its arguments bundle, and each title is the string resource at that position in
 * a fixed array.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using AndroidApp.Fragments.Settings.ConnectionHelp;
using Java.Lang;
using String = System.String;

namespace AndroidApp.Fragments
{
    public class ConnectionHelpAdapter : FragmentPagerAdapter
    {

        /// <summary>
        /// Indexed directly by page position, so it must hold at least as many entries as
        /// `ConnectionHelpPageItem` has names.
        /// </summary>
        static readonly int[] _pageTitles = new[]
        {
            Resource.String.points,
            Resource.String.invalid,
            Resource.String.blueToothPairing,
            Resource.String.systemWasReset
        };

        public ConnectionHelpAdapter(FragmentManager fm): base(fm)
        {
        }

        public override int Count
        {
            get { return System.Enum.GetNames(typeof(ConnectionHelpPageItem)).Length; }
        }

        public override Fragment GetItem(int position)
        {
            var fragment = new ConnectionHelpPageFragment();
            var args = new Bundle();
            // A new fragment is built on every call. Its position goes into the arguments bundle,
            // which Android keeps when it recreates the fragment.
            args.PutInt("com.zenrovio.xf.connectionhelppage.pagenum", position);
            fragment.Arguments = args;
            return fragment;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(Android.App.Application.Context.GetString(_pageTitles[position]));
        }
    }
}
