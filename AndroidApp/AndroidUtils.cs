/*
 * Static helpers and extension methods that the app's screens share for Android chores: building
 * and showing alert dialogs and toasts, checking storage, network and hearing-aid pairing state,
 * reading colors, and opening system or store screens. Most dialog helpers check that the activity
 * is not finishing, build an AlertDialog.Builder on the calling thread and post only the Show to
 * the UI thread, so they can be called from background threads. Hearing-aid queries read the
 * current dispenser from the ConnectionState singleton at call time rather than holding it.
 */
using System;
using System.Text;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Provider;

using evlaLio.Audiology;
using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Common.Android;
using evlaLio.Location;
using evlaLio.Logic;
using evlaLio.Logic.Android;
using ActionBarDrawerToggle = Android.Support.V7.App.ActionBarDrawerToggle;
using DrawerLayout = Android.Support.V4.Widget.DrawerLayout;

using Color = Android.Graphics.Color;
using evlaLio.Location.Android;
using Coachmarks.Core;

using File = Java.IO.File;
using FileNotFoundException = Java.IO.FileNotFoundException;
using Path = System.IO.Path;
using IOException = System.IO.IOException;

namespace AndroidApp
{
    public static class AndroidUtils
    {
        /// <summary>
        /// Opacity of one half, as a float in the 0 to 1 range.
        /// </summary>
        public static readonly float GrayedButtonAlpha = 0.5f;

        /// <summary>
        /// Gives a partly opaque black (ARGB hex, so the leading byte is alpha) for a disabled
        /// state and fully transparent for enabled, so the color can be laid over a control as a
        /// dimming tint.
        /// </summary>
        public static Color GetEnablednessColor(bool isEnabled)
        {
            if (!isEnabled)
            {
                return Color.ParseColor("#4D000000");
            }
            return Color.Transparent;
        }

        public static void ShowPromptWithOneOption(Activity activity, string title, string message, string buttonText, Action callback = null, bool cancelable = false)
        {
            // A dialog shown on a finishing activity has no valid window, so nothing is built or
            // shown in that case and the callback never runs.
            if (!activity.IsFinishing)
            {
                AlertDialog.Builder dlg = new AlertDialog.Builder(activity);
                dlg.SetCancelable(cancelable);
                dlg.SetTitle(title);
                dlg.SetMessage(message);
                // The callback is optional; with a null callback the button just dismisses the
                // dialog.
                dlg.SetPositiveButton(buttonText, delegate
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
                // Only showing the dialog is posted to the UI thread; building it above is safe
                // from any thread.
                activity.RunOnUiThread(() =>
                {
                    dlg.Create().Show();
                });
            }
        }

        /// <summary>
        /// Unlike ShowPromptWithOneOption, this calls Show directly instead of posting to
        /// RunOnUiThread, so the caller must already be on the UI thread; it returns null when the
        /// activity is finishing, so callers must handle a null dialog.
        /// </summary>
        public static AlertDialog ShowAndReturnPromptWithOneOption(Activity activity, string title, string message, string buttonText, Action callback = null, bool cancelable = false)
        {
            if (!activity.IsFinishing)
            {
                AlertDialog.Builder b = new AlertDialog.Builder(activity);
                b.SetCancelable(cancelable);
                b.SetTitle(title);
                b.SetMessage(message);
                b.SetPositiveButton(buttonText, delegate
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });

                AlertDialog d = b.Create();
                d.Show();
                return d;
            }
            return null;
        }

        public static void ShowPromptWithTwoOptions(Activity activity, string title, string message, string yesText, string noText, Action yesResponse = null, Action noResponse = null, bool cancelable = false, IDialogInterfaceOnDismissListener dismissListener = null)
        {
            if (!activity.IsFinishing)
            {
                AlertDialog.Builder dlg = new AlertDialog.Builder(activity);
                dlg.SetCancelable(cancelable);
                // With no title the message is promoted to the title and no body is set, giving a
                // one-line prompt; for example a null title and message "Retry?" shows only
                // "Retry?" as the heading.
                if (!String.IsNullOrEmpty(title))
                {
                    dlg.SetTitle(title);
                    dlg.SetMessage(message);
                }
                else
                {
                    dlg.SetTitle(message);
                }
                dlg.SetPositiveButton(yesText, delegate
                {
                    if (yesResponse != null)
                    {
                        yesResponse();
                    }
                });
                dlg.SetNegativeButton(noText, delegate
                {
                    if (noResponse != null)
                    {
                        noResponse();
                    }
                });
                // The dismiss listener is optional and fires however the dialog closes, including
                // after either button.
                if (dismissListener != null)
                {
                    dlg.SetOnDismissListener(dismissListener);
                }

                activity.RunOnUiThread(() =>
                {
                    dlg.Create().Show();
                });
            }
        }

        public static void ShowPromptWithThreeOptions(Activity activity, string title, string message, string firstText, string secondText, string thirdText, Action firstAction = null, Action secondAction = null, Action thirdAction = null, bool cancelable = false)
        {
            if (!activity.IsFinishing)
            {
                AlertDialog.Builder dlg = new AlertDialog.Builder(activity);
                dlg.SetCancelable(cancelable);
                if (!String.IsNullOrEmpty(title))
                {
                    dlg.SetTitle(title);
                    dlg.SetMessage(message);
                }
                else
                {
                    dlg.SetTitle(message);
                }
                // Actions map to Android's positive, neutral and negative button slots in that
                // order.
                dlg.SetPositiveButton(firstText, delegate
                {
                    if (firstAction != null)
                    {
                        firstAction();
                    }
                });
                dlg.SetNeutralButton(secondText, delegate
                {
                    if (secondAction != null)
                    {
                        secondAction();
                    }
                });
                dlg.SetNegativeButton(thirdText, delegate
                {
                    if (thirdAction != null)
                    {
                        thirdAction();
                    }
                });

                activity.RunOnUiThread(() =>
                {
                    dlg.Create().Show();
                });
            }
        }

        /// <summary>
        /// Turns the tapped index e.Which back into its string, so the callback gets choices[1]
        /// when the second item is tapped. This helper has no IsFinishing check, unlike the prompt
        /// helpers.
        /// </summary>
        public static void CreateSingleChoiceDialogAction(Activity activity, string title, string[] choices, Action<string> callback)
        {
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle(title);
            builder.SetItems(choices, (o, e) =>
            {
                callback(choices[e.Which]);
            });
            builder.Create();
            activity.RunOnUiThread(() =>
            {
                builder.Show();
            });
        }

        public static bool IsExternalStorageReadAndWritable()
        {
            // Mounted is the only state here that counts as usable; read-only or removed media
            // give false.
            return Android.OS.Environment.MediaMounted == Android.OS.Environment.ExternalStorageState;
        }

        public static bool IsMonoaural()
        {
            // Monaural means exactly one aid is connected and it reports no partner; every other
            // case returns false.
            FittingSide side = ConnectionState.Instance.AidDispenser.ActiveSide;

            // Not Binaural
            if (side == FittingSide.Binaural)
            {
                return false;
            }
            if (side == FittingSide.NoConnectionSelected)
            {
                return false;
            }
            // No aid
            if (ConnectionState.Instance.AidDispenser.GetAid(side) == null)
            {
                return false;
            }
            // OtherID empty or null means the aid on the active side has no partner; for example
            // side Left with an aid whose OtherID is "" gives true.
            return String.IsNullOrEmpty(ConnectionState.Instance.AidDispenser.GetAid(side).OtherID);
        }

        public static void ShowToast(Activity activity, string message)
        {
            activity.RunOnUiThread(() =>
            {
                // Posted to the UI thread so callers on background threads can raise a toast.
                Toast.MakeText(activity, message, ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// Extension on a color resource ID; the resource is read through the application context
        /// and alpha is dropped, keeping only red, green and blue.
        /// </summary>
        public static RGBColor GetColor(this int androidResource)
        {
            Color c = Android.App.Application.Context.Resources.GetColor(androidResource);
            RGBColor rgb = new RGBColor(c.R, c.G, c.B);
            return rgb;
        }

        public static bool IsNetworkAvailable()
        {
            var cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            // Both a current default network and a connected state are required; no active network
            // yields false.
            return cm.ActiveNetworkInfo != null && cm.ActiveNetworkInfo.IsConnected;
        }

        /// <summary>
        /// The left aid wins when both have a manufacturer; a blank or whitespace-only left value
        /// falls through to the right, so left "" and right "X" yields "X".
        /// </summary>
        public static string GetManufacturersName(this IFittingDispenser dispenser)
        {
            if (dispenser == null || (dispenser.LeftAid == null && dispenser.RightAid == null))
            {
                return null;
            }
            if (dispenser.LeftAid != null && !String.IsNullOrWhiteSpace(dispenser.LeftAid.Manufacturer))
            {
                return dispenser.LeftAid.Manufacturer;
            }
            else if (dispenser.RightAid != null && !String.IsNullOrWhiteSpace(dispenser.RightAid.Manufacturer))
            {
                return dispenser.RightAid.Manufacturer;
            }
            return null;
        }

        public static void GoToApplicationSettings(Activity activity)
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
            // The package: scheme with this app's package name points the settings screen at this
            // app's own details page.
            intent.SetData(Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName));
            activity.StartActivity(intent);
        }

        public static void RecycleBitmap(this ImageView imageView)
        {
            if (imageView == null)
            {
                return;
            }
            // Only BitmapDrawable content has a bitmap to dispose; a null view or any other
            // drawable type is left untouched.
            Drawable testDraw = imageView.Drawable;
            if (testDraw != null && testDraw is BitmapDrawable)
            {
                Bitmap testBitmap = ((BitmapDrawable)testDraw).Bitmap;
                testBitmap.Dispose();
            }
        }

        public static void ShowNoLocationEnabledPrompt(Activity activity)
        {
            // The positive button opens the system location source settings; the negative button
            // only closes the prompt.
            ShowPromptWithTwoOptions(activity,
                                     activity.Resources.GetString(Resource.String.NoLocationTitle),
                                     activity.Resources.GetString(Resource.String.NoLocationMessage),
                                     activity.Resources.GetString(Resource.String.Go_to_Settings),
                                     activity.Resources.GetString(Resource.String.Not_Now),
                                     yesResponse: delegate
                                     {
                                         Intent locationSettingsIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                                         activity.StartActivity(locationSettingsIntent);
                                     });
        }

        public static void LaunchPlayStore(Activity activity)
        {
            string appPackageName = activity.PackageName;

            try
            {
                // NewTask is needed because the activity is started from the application context,
                // not from an activity.
                Intent callStorePage = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appPackageName));
                callStorePage.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(callStorePage);
            }
            catch (ActivityNotFoundException)
            {
                // Go to web-browser:
                Intent callStorePage = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + appPackageName));
                callStorePage.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(callStorePage);
            }
        }
    }
}
