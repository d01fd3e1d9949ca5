/*
 * Extension helpers that change a view's visibility, its apparent opacity, a button's enabled
 * look, or its RelativeLayout rule. SetVisible tolerates a null view and swallows any exception,
 * while the other helpers use their target directly.
 */
using System;
using System.Linq;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using evlaLio.Data;
using evlaLio.Common;

namespace AndroidApp
{
    public static class AndroidExtensions
    {
        public static void SetInvisibleRemove(this View view)
        {
            view.Visibility = ViewStates.Gone;
        }

        public static void SetInvisibleStay(this View view)
        {
            view.Visibility = ViewStates.Invisible;
        }

        public static void SetVisible(this View view)
        {
            try
            {
                if (view != null)
                {
                    view.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opacity is applied with an AlphaAnimation that starts and ends at the same value.
        /// FillAfter keeps that value after the animation ends, so the view looks faded while its
        /// own Alpha property is left as it was.
        /// </summary>
        public static void SetAlpha(this View view, float alpha)
        {
            if (view != null)
            {
                var alphaAnimation = new AlphaAnimation(alpha, alpha);
                alphaAnimation.FillAfter = true;
                view.StartAnimation(alphaAnimation);
            }
        }

        /// <summary>
        /// Disabled buttons take AndroidUtils.GrayedButtonAlpha so they look greyed; enabled ones
        /// go back to full opacity.
        /// </summary>
        public static void SetButtonState(this Button button, bool isEnabled)
        {
            if (isEnabled)
            {
                button.Alpha = (float)1.0;
                button.Enabled = true;
            }
            else
            {
                button.Alpha = AndroidUtils.GrayedButtonAlpha;
                button.Enabled = false;
            }
        }

        /// <summary>
        /// The view must sit in a RelativeLayout, or the cast fails. With clear set, every rule
        /// index from 0 up to the length of GetRules() is removed before the new rule is added, so
        /// the view ends with only that rule. Reassigning LayoutParameters makes the change take
        /// effect.
        /// </summary>
        public static void SetRelativeLayoutRule(this View layout, LayoutRules rule, bool clear)
        {
            var lp = (RelativeLayout.LayoutParams)layout.LayoutParameters;
            if (clear)
            {
                Enumerable.Range(0, lp.GetRules().Length).ToList().ForEach(remove => lp.RemoveRule((LayoutRules)remove));
            }
            lp.AddRule(rule);
            layout.LayoutParameters = lp;
        }
    }
}
