/*
 * Builds support and feedback email intents whose body carries a device, app and hearing-aid
 * report and whose attachment is the compressed app log. Each public method returns null when
 * external storage is not read-writable. Otherwise it picks a recipient, appends the
 * CreateLogMessage report to a prompt, copies the log into the app's external files directory with
 * CopyLogFile, and attaches it through a FileProvider URI. Aid details come from the live
 * dispenser when a side is connected, and from values persisted in PersistentApplicationDefaults
 * or HearingAidDispenser otherwise.
 */
using System.Text;
using Android.App;
using Android.Support.V4.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.IO;
using evlaLio.Common;
using evlaLio.Logic;
using evlaLio.Location.Android;
using Android.Support.V4.Content;

namespace AndroidApp
{
    public static class AndroidLogUtils
    {
        /// <summary>
        /// Fixed file name under the external files directory; each new copy of the log overwrites
        /// it.
        /// </summary>
        public static readonly string LOGFILEPATH = UIConstants.LogFileName;

        /// <summary>
        /// Gathers screen size, platform, app version and per-side aid data into a plain-text
        /// report with three headed sections. Style, serial and connection lines are written per
        /// side. When all aids are connected, the side named by dispenser.ActiveSide is left out:
        /// Right drops the right lines, Left drops the left ones, and any other value keeps both.
        /// </summary>
        private static string CreateLogMessage(Activity activity, string leftStyle, string rightStyle,
            IFittingDispenser dispenser)
        {
            // The default display's size in pixels is read into a Point; its X and Y are reported
            // as width and height.
            Display display = activity.WindowManager.DefaultDisplay;
            Point size = new Point();
            display.GetSize(size);
            int width = size.X;
            int height = size.Y;

            // The brand uses the left-side persisted manufacturer and falls back to the right-side
            // one only when the left value is null or empty.
            var legacyViFilterManufacturer = PersistentApplicationDefaults.GetStringForKey("LeftMfgInfo");
            var mfgInfo = (string.IsNullOrEmpty(legacyViFilterManufacturer)) ? PersistentApplicationDefaults.GetStringForKey("RightMfgInfo") : legacyViFilterManufacturer;

            var serialNoLeft = HearingAidDispenser.GetPersistedSerialNumber(Side.Left);
            var serialNoRight = HearingAidDispenser.GetPersistedSerialNumber(Side.Right);

            // Firmware version and configuration come from the connected aid on each side, or from
            // persisted defaults when that side has no aid.
            var leftModel = dispenser.LeftAid != null
                ? dispenser.LeftAid.FirmwareVersionString()
                : PersistentApplicationDefaults.GetStringForKey("LeftFirmwareVersion");

            var rightModel = dispenser.RightAid != null
                ? dispenser.RightAid.FirmwareVersionString()
                : PersistentApplicationDefaults.GetStringForKey("RightFirmwareVersion");

            var leftFirmwareConfig = dispenser.LeftAid != null
                ? dispenser.LeftAid.FirmwareConfigString()
                : PersistentApplicationDefaults.GetStringForKey("LeftFirmwareConfig");

            var rightFirmwareConfig = dispenser.RightAid != null
                ? dispenser.RightAid.FirmwareConfigString()
                : PersistentApplicationDefaults.GetStringForKey("LeftFirmwareConfig");

            // Both flags start true so each side is reported unless the all-connected check below
            // clears one.
            bool hadLeftAid = true;
            bool haaRightAid = true;

            if (dispenser.AllAidsConnected)
            {

                switch (dispenser.ActiveSide)
                {
                    case FittingSide.Right:
                        haaRightAid = false;
                        break;
                    case FittingSide.Left:
                        hadLeftAid = false;
                        break;
                    default:
                        break;
                }
            }

            var builder = new StringBuilder();
            builder.AppendLine("===Device Information===");
            builder.AppendLine("Platform: Android");
            builder.AppendLine("Device Model: " + Android.OS.Build.Model);
            builder.AppendLine("Device OS: " + Android.OS.Build.VERSION.Release);
            builder.AppendLine("Device OS Version: " + Android.OS.Build.VERSION.Sdk);
            builder.AppendLine("Device Height: " + height);
            builder.AppendLine("Device Width: " + width);
            builder.AppendLine("Density: " + Application.Context.Resources.DisplayMetrics.Density);


            builder.AppendLine("\n===App Info===");
            builder.AppendLine("App Version: " + activity.PackageManager.GetPackageInfo(activity.PackageName, 0).VersionName);
            builder.AppendLine("App Build Number: " + activity.PackageManager.GetPackageInfo(activity.PackageName, 0).VersionCode);
            builder.AppendLine("Xamarin.Android: " + Mono.Runtime.GetDisplayName());


            builder.AppendLine("\n===HA Info===");
            // The version line shows the right model only when the left configuration is null or
            // empty, and the left model otherwise. For example, a right-only setup with no
            // persisted left configuration reports the right model.
            builder.AppendLine("FW Version: " + (string.IsNullOrEmpty(leftFirmwareConfig)
                ? rightModel
                : leftModel));

            builder.AppendLine("FW Config: " + (string.IsNullOrEmpty(leftFirmwareConfig)
                ? "Unknown"
                : leftFirmwareConfig));

            if (hadLeftAid)
            {
                builder.AppendLine("Left Style: " + (string.IsNullOrEmpty(leftStyle)
                                       ? "Unknown"
                                       : leftStyle));
            }

            if (haaRightAid)
            {
                builder.AppendLine("Right Style: " + (string.IsNullOrEmpty(rightStyle)
                                       ? "Unknown"
                                       : rightStyle));
            }

            builder.AppendLine("Brand: " + mfgInfo);

            if (hadLeftAid)
            {
                builder.AppendLine("Left Serial No.: " + (string.IsNullOrEmpty(serialNoLeft)
                                       ? "Unknown"
                                       : serialNoLeft));
            }

            if (haaRightAid)
            {
                builder.AppendLine("Right Serial No.: " + (string.IsNullOrEmpty(serialNoRight)
                                       ? "Unknown"
                                       : serialNoRight));
            }

            if (hadLeftAid)
            {
                builder.AppendLine("Connection State: " + ((dispenser.LeftAid == null)
                           ? "Disconnected"
                           : "Connected"));
            }

            if (haaRightAid)
            {
                builder.AppendLine("Right Connected State: " + ((dispenser.RightAid == null)
                                       ? "Disconnected"
                                       : "Connected"));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Asks the application's LoggerController for a compressed log path and copies that file
        /// to LOGFILEPATH in the external files directory, replacing any earlier copy. It returns
        /// the destination path. Application.Context must be the GlobalApplication, or the cast
        /// fails.
        /// </summary>
        private static string CopyLogFile()
        {
            string path = ((GlobalApplication)Application.Context).LoggerController.GetCompressedLogs();
            string destination = System.IO.Path.Combine(Application.Context.GetExternalFilesDir(null).ToString(), LOGFILEPATH);
            System.IO.File.Copy(path, destination, true);

            return destination;
        }

        /// <summary>
        /// Returns null without building anything when external storage is unavailable, so callers
        /// must check the result before starting an activity with it.
        /// </summary>
        public static Intent GetSupportEmailIntent(Activity activity, string locale, IBringTheGeoAidsToTheParty aids, IFittingDispenser dispenser)
        {
            if (!AndroidUtils.IsExternalStorageReadAndWritable())
            {
                return null;
            }

            Intent result = new Intent(Intent.ActionSend);
            string contactSent;
            var manufacturer = GetManufacturer(aids);
            // A separate recipient is used only when the lower-cased manufacturer name contains
            // UIConstants.Lanravel and the locale passed in is exactly "pt". Every other case
            // reads the affiliate support address from resources.
            if (!string.IsNullOrEmpty(manufacturer) && manufacturer.ToLower().Contains(UIConstants.Lanravel) && locale == "pt")
            {
                contactSent = "support@brand-partner.example";
            }
            else
            {
                Logger.Debug("locale is " + activity.Resources.Configuration.Locale);
                contactSent = Application.Context.Resources.GetString(Resource.String.affiliatesupportemail);
            }
            result.PutExtra(Intent.ExtraEmail, new string[] { contactSent });
            result.PutExtra(Intent.ExtraSubject, string.Format("{0} Support - Android", Application.Context.Resources.GetString(Resource.String.brand)));
            // The body is the localized prompt, then blank lines for the user's own text, then the
            // report, with each side's style looked up from the dispenser.
            var body = StringProvider.GetString("pleasedescribeissue") + " \n\n\n\n\n" + CreateLogMessage(activity, GetStyleForSide(Side.Left, dispenser), GetStyleForSide(Side.Right, dispenser), dispenser);
            result.PutExtra(Intent.ExtraText, body);
            // Attaching the log writes a file to external storage, which is why storage is checked
            // at the top.
            AddLogToIntent(activity, result);
            // The message/rfc822 type makes Android offer email apps for the send action.
            result.SetType("message/rfc822");
            return result;
        }

        /// <summary>
        /// Skips the attachment if CopyLogFile yields no path. Otherwise it wraps the copy in a
        /// content URI from the "&lt;package&gt;.fileprovider" authority so the receiving app can
        /// read it.
        /// </summary>
        static void AddLogToIntent(Context context, Intent intent)
        {
            string logPath = CopyLogFile();
            if (string.IsNullOrEmpty(logPath))
            {
                return;
            }

            using (var file = new Java.IO.File(logPath))
            {
                intent.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", file));
            }
        }

        /// <summary>
        /// Prefers the left aid's manufacturer, then the right aid's. It uses the persisted
        /// manufacturer when aids is null or neither side is connected.
        /// </summary>
        static string GetManufacturer(IBringTheGeoAidsToTheParty aids)
        {
            if (aids != null)
            {
                HearingAid s = null;
                if (aids.LeftAid != null)
                {
                    s = aids.LeftAid;
                }
                else if (aids.RightAid != null)
                {
                    s = aids.RightAid;
                }
                return s == null ? HearingAidDispenser.GetPersistedMfgInfo() : s.Manufacturer;
            }

            return HearingAidDispenser.GetPersistedMfgInfo();
        }

        /// <summary>
        /// Maps Side onto FittingSide, treating any value other than Left as Right.
        /// </summary>
        static string GetStyleForSide(Side side, IFittingDispenser dispenser)
        {
            return dispenser.GetHearingAidStyle(side == Side.Left ? FittingSide.Left : FittingSide.Right);
        }

        /// <summary>
        /// Follows the same steps as GetSupportEmailIntent but always sends to the affiliate
        /// support address. Its subject has no platform suffix, and its prompt comes from Android
        /// resources instead of StringProvider.
        /// </summary>
        public static Intent GetFeedbackEmailIntent(FragmentActivity activity, string locale, IBringTheGeoAidsToTheParty aids, IFittingDispenser dispenser)
        {
            if (!AndroidUtils.IsExternalStorageReadAndWritable())
            {
                return null;
            }

            Intent result = new Intent(Intent.ActionSend);
            var contact = Application.Context.Resources.GetString(Resource.String.affiliatesupportemail);
            result.PutExtra(Intent.ExtraEmail, new string[] { contact });
            result.PutExtra(Intent.ExtraSubject, string.Format("{0} Support", Application.Context.Resources.GetString(Resource.String.brand)));
            var body = Application.Context.Resources.GetString(Resource.String.emailsupportdescription) + " \n\n\n\n\n" + CreateLogMessage(activity, GetStyleForSide(Side.Left, dispenser), GetStyleForSide(Side.Right, dispenser), dispenser);
            result.PutExtra(Intent.ExtraText, body);
            AddLogToIntent(activity, result);
            result.SetType("message/rfc822");

            return result;
        }
    }
}
