/*
 * Implements IAppInfo from the running Android application: its label resource, the package
 * version name and code, and a language code mapped from the default Java locale.
 */
using System;
using Android.App;
using Android.Content.PM;

namespace evlaLio.Common.Android
{
	public class AppInfo: IAppInfo
	{
		public string Title 
		{
			get
			{
				var labelRes = Application.Context.ApplicationInfo.LabelRes;
				return Application.Context.GetString(labelRes);
			}
		}

		public Version Version
		{
			get
			{
				var versionString = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
				Version version;
				// When the version name does not parse, for example "1.2-beta", TryParse sets
				// version to null and null is returned.
				Version.TryParse(versionString, out version);
				return version;
			}
		}

		public int BuildNumber
		{
			get
			{
				var versionCode = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionCode;
				return versionCode;
			}
		}

		public string LanguageCode
		{
			get
			{
				return LocaleExtensions.ToSitecoreLanguageCode(Java.Util.Locale.Default);
			}
		}
	}
}
