/*
 * Shows one page of the connection help sequence, choosing its layout from the page number passed
 * in the fragment's arguments. The number is read in OnCreate and the parent activity is captured
 * in OnAttach. When the layout has a next button, clicking it asks that parent to move to the next
 * page.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace AndroidApp.Fragments.Settings.ConnectionHelp
{
    public class ConnectionHelpPageFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_PAGE = "com.zenrovio.xf.connectionhelppage.pagenum";

        ConnectionHelpPageItem _item;

        Activities.ISwipeableHelpParent _parent;

        Button _next;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Missing arguments and a missing key both give 0, which is cast to
            // ConnectionHelpPageItem.
            _item = (ConnectionHelpPageItem)(Arguments?.GetInt(EXTRA_PAGE, 0) ?? 0);
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);

            // The host activity must implement ISwipeableHelpParent, or this cast throws.
            _parent = (Activities.ISwipeableHelpParent)activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(GetLayoutResourceForItem(), container, false);

            _next = view.FindViewById<Button>(Resource.Id.next);

            // Not every layout has a next button, so the handler is attached only when one is
            // found.
            if (_next != null)
            {
                _next.Click += HandleClick;
            }

            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Unhooks the handler added in OnCreateView, so the button no longer calls into this
            // fragment.
            if (_next != null)
            {
                _next.Click -= HandleClick;

                _next = null;
            }
        }

        void HandleClick(object sender, EventArgs e)
        {
            _parent.NextPage();
        }

        int GetLayoutResourceForItem()
        {
            switch (_item)
            {
                case ConnectionHelpPageItem.AppSettings:

                    return Resource.Layout.view_connection_help_appsettings;

                case ConnectionHelpPageItem.BatteryDoors:

                    return Resource.Layout.view_connection_help_hatchups;

                case ConnectionHelpPageItem.BluetoothSettings:

                    return Resource.Layout.view_connection_help_bluetooth;

                case ConnectionHelpPageItem.Restart:

                    return Resource.Layout.view_connection_help_restart;
            }

            // Any page value without a case, such as an out-of-range number, falls back to the app
            // settings layout.
            return Resource.Layout.view_connection_help_appsettings;
        }
    }
}
