/*
 * Stores typed settings in one private SharedPreferences file named by PREFS_KEY. It also records
 * the first successful initialization of each app version with a marker file. Each setter opens an
 * editor, writes one key and commits synchronously, and each getter returns a fixed default when
 * the key is missing. Trusted device addresses are kept as a string set under one key, replaced as
 * a whole on each save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace evlaLio.Common
{
    public static class PersistentApplicationDefaults
    {
        public const string PREFS_KEY = "com.zenrovio.xfprefs";
        private static readonly string TRUSTEDADDRESSES = "TrustedAddresses";

        public static void SetIntForKey(int value, string key)
        {
            using (var editor = GetSharedPrefsEditor())
            {
                editor.PutInt(key, value);
                editor.Commit();
            }
        }

        /// <summary>
        /// Returns defaultValue when the key is absent.
        /// </summary>
        public static int GetIntForKey(string key, int defaultValue)
        {
            var sharedPreferences = GetSharedPrefs();
            return sharedPreferences.GetInt(key, defaultValue);
        }

        public static void SetLongForKey(long value, string key)
        {
            using (var editor = GetSharedPrefsEditor())
            {
                editor.PutLong(key, value);
                editor.Commit();
            }
        }

        /// <summary>
        /// Returns 0 when the key is absent, so a stored 0 and a missing key look the same;
        /// KeyExist tells them apart.
        /// </summary>
        public static long GetLongForKey(string key)
        {
            var sharedPreferences = GetSharedPrefs();
            return sharedPreferences.GetLong(key, 0);
        }

        public static void SetBoolForKey(bool value, string key)
        {
            using (var editor = GetSharedPrefsEditor())
            {
                editor.PutBoolean(key, value);
                editor.Commit();
            }
        }

        public static bool GetBoolForKey(string key)
        {
            var sharedPreferences = GetSharedPrefs();
            // A missing key reads as false.
            return sharedPreferences.GetBoolean(key, false);
        }

        public static void SetStringForKey(string value, string key)
        {
            using (var editor = GetSharedPrefsEditor())
            {
                editor.PutString(key, value);
                editor.Commit();
            }
        }

        /// <summary>
        /// The parameter is the preference key; a missing key returns an empty string.
        /// </summary>
        public static string GetStringForKey(string value)
        {
            var sharedPreferences = GetSharedPrefs();
            return sharedPreferences.GetString(value, string.Empty);
        }

        public static double GetDoubleForKey(string key)
        {
            var sharedPreferences = GetSharedPrefs();
            // Values are stored as float, so a double comes back with float precision; for
            // example, 0.1 reads back as about 0.100000001. A missing key gives NaN.
            return sharedPreferences.GetFloat(key, float.NaN);
        }

        public static void SetDoubleForKey(double value, string key)
        {
            using (var editor = GetSharedPrefsEditor())
            {
                editor.PutFloat(key, (float)value);
                editor.Commit();
            }
        }

        public static float GetFloatForKey(string key)
        {
            throw new NotImplementedException("not implemented for Android yet.");
        }

        public static void SetFloatForKey(float value, string key)
        {
            throw new NotImplementedException("not implemented for Android yet.");
        }

        public static bool KeyExist(string key)
        {
            var sharedPreferences = GetSharedPrefs();
            return sharedPreferences.Contains(key);
        }

        private static ISharedPreferences GetSharedPrefs()
        {
            var splash = Application.Context;
            return splash.GetSharedPreferences(PREFS_KEY, FileCreationMode.Private);
        }

        private static ISharedPreferencesEditor GetSharedPrefsEditor()
        {
            return GetSharedPrefs().Edit();
        }

        /// <summary>
        /// Reports true while no marker file exists for the current version code, for example after
        /// an install or after an upgrade that raises the version code.
        /// </summary>
        public static bool AppNotInitialized()
        {
            var file = VersionFilePath();
            if (File.Exists(file))
            {
                return false;
            }
            return true;
        }

        public static void SaveInitializationSuccessful()
        {
            var file = VersionFilePath();
            if (File.Exists(file))
            {
                return;
            }

            // Writes the version name into the marker file, one byte per character.
            // AppNotInitialized checks only that the file exists, not what it holds.
            var stream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write);
            var versionNumber = VersionName().ToCharArray();
            foreach (var character in versionNumber)
            {
                stream.WriteByte(Convert.ToByte(character));
            }
            stream.Close();
            stream.Dispose();
        }

        public static void SaveTrustedAddresses(ICollection<string> devicesAddresses)
        {
            if (devicesAddresses == null)
            {
                return;
            }

            var editor = GetSharedPrefsEditor();
            // Replaces any previously saved set; a null argument returns early and leaves the
            // stored set unchanged.
            editor.PutStringSet(TRUSTEDADDRESSES, devicesAddresses);
            editor.Commit();
        }

        private static int VersionCode()
        {
            var context = Application.Context;
            var pInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return pInfo.VersionCode;
        }

        private static string VersionName()
        {
            var context = Application.Context;
            var pInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return pInfo.VersionName;
        }

        private static string VersionFilePath()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The file name is the version code plus ".txt" in the personal folder; for example,
            // version code 42 gives "42.txt".
            return Path.Combine(folder, VersionCode() + ".txt");
        }

        public static bool HasTrustedAddresses()
        {
            return GetSharedPrefs().Contains(TRUSTEDADDRESSES);
        }

        public static bool IsSavedAddress(string deviceAddress)
        {
            if (deviceAddress == null)
            {
                return false;
            }

            // Null when nothing was ever saved, which yields false rather than an exception.
            var savedAddresses = GetSharedPrefs().GetStringSet(TRUSTEDADDRESSES, null);
            if (savedAddresses == null)
            {
                return false;
            }

            return savedAddresses.Contains(deviceAddress);
        }

        public static int GetSavedAddressCount()
        {
            // Counts 0 when no set has been saved.
            return GetSharedPrefs().GetStringSet(TRUSTEDADDRESSES, new List<string>()).Count;
        }

        public static void Clear()
        {
            using (var editor = GetSharedPrefsEditor())
            {
                // Removes every key in this preferences file, including trusted addresses; the
                // version marker file stays.
                editor.Clear().Commit();
            }
        }
    }
}
