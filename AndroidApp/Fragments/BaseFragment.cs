/*
 * Lets a fragment run code once its root view has been laid out, and lets it post actions to the
 * UI thread. On resume it registers for global layout events if `_fragmentRoot` is set. The first
 * layout pass unregisters it and calls the overridable `LayoutReady`.
 */
using System;
using Android.Support.V4.App;
using Android.Views;
using Android.Views.Animations;
using Console = System.Console;
using Debug = System.Diagnostics.Debug;

namespace AndroidApp.Fragments
{
    public class BaseFragment : Fragment, ViewTreeObserver.IOnGlobalLayoutListener
    {
        protected View _fragmentRoot;

        protected void RunOnUi (Action action)
        {
            Activity.RunOnUiThread (action);
        }

        /// <summary>
        /// Skips the action when the fragment has no activity, and ignores an `ArgumentException`
        /// thrown while posting it.
        /// </summary>
        protected void RunOnUiSafe(Action action)
        {
            try
            {
                if (Activity != null)
                {
                    Activity.RunOnUiThread(action);
                }
            }
            catch (ArgumentException){}
        }

        public override void OnResume ()
        {
            base.OnResume ();
            if (_fragmentRoot != null) {
                _fragmentRoot.ViewTreeObserver.AddOnGlobalLayoutListener (this);
            }
        }

        public void OnGlobalLayout ()
        {
            if (_fragmentRoot != null) {
                // Removing the listener first means `LayoutReady` runs once per resume, not on
                // every later layout pass.
                _fragmentRoot.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            }
            LayoutReady ();
        }

        protected virtual void LayoutReady ()
        {

        }
    }
}
