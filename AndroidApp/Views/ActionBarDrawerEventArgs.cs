/*
 * Carries a drawer view, its slide offset and its new state as event data, with no logic of its
 * own.
 */
using System;
using Android.Support.V7.App;
using Android.Support.V4.Widget;
using Android.Views;

namespace AndroidApp.Views
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView { get; set; }
        public float SlideOffset { get; set; }
        public int NewState { get; set; }
    }
}
